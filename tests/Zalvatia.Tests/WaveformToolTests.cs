/*
 * Drives the waveform tool's main form through its control names and checks the values its number
 * fields end up with. The two helpers find a field or button on the form by name, and every test
 * shows the form before clicking anything. The tests cover a preset setting four fields, a field
 * wrapping values back into its range, gang buttons making one field follow another, and a preset
 * ignoring an active gang.
 */
using System.Windows.Forms;
using Xunit;
using Zalvatia.Native.WaveformTool;

namespace Zalvatia.Tests
{
    public class WaveformToolTests
    {
        /// <summary>
        /// The string indexer searches only the form's own control collection, not controls nested
        /// inside other containers.
        /// </summary>
        static NumericUpDown Field(Form form, string name)
        {
            return (NumericUpDown)form.Controls[name];
        }

        static void Click(Form form, string name)
        {
            ((Button)form.Controls[name]).PerformClick();
        }

        [Fact]
        public void Square_SetsItsFields_AndPhaseWrapsIntoRange()
        {
            using (var form = new MainForm())
            {
                // Clicks need the form shown first, because PerformClick raises the Click event
                // only when the button can be selected.
                form.Show();

                Click(form, "buttonSquare");
                Assert.Equal(new[] { 1.0M, 0.0M, 0.25M, 0.0M },
                    new[] { Field(form, "numDecay").Value, Field(form, "numPhasePer").Value, Field(form, "numCombFreq").Value, Field(form, "numCombPhase").Value });

                // The expected 0.5 is 2.5 with its two whole turns dropped.
                Field(form, "numPhasePer").Value = 2.5M;
                Assert.Equal(0.5M, Field(form, "numPhasePer").Value);
            }
        }

        [Fact]
        public void GangButton_MakesAChangeOfOneFieldMoveAnother()
        {
            using (var form = new MainForm())
            {
                form.Show();
                // One click turns the gang on and sets its label to "x 1".
                Click(form, "buttonCombPhase");
                Assert.Equal("x 1", form.Controls["buttonCombPhase"].Text);

                // The test expects the comb phase to move by the same 0.125 while the comb
                // frequency reads 0.25.
                Field(form, "numPhasePer").Value += 0.125M;

                Assert.Equal(0.125M, Field(form, "numCombPhase").Value);
                Assert.Equal(0.25M, Field(form, "numCombFreq").Value);
            }
        }

        [Fact]
        public void GangShift_PastTheFieldsRange_Wraps()
        {
            using (var form = new MainForm())
            {
                form.Show();
                // Three clicks set a threefold gang.
                for (int i = 0; i < 3; i++)
                {
                    Click(form, "buttonCombPhase");
                }

                Field(form, "numPhasePer").Value = 20.25M;

                // three times the change, less the whole turns that the field wraps off
                Assert.Equal(0.25M, Field(form, "numPhasePer").Value);
                Assert.Equal(0.75M, Field(form, "numCombPhase").Value);
            }
        }

        [Fact]
        public void Preset_WithAGangSet_SetsItsFieldsAlone()
        {
            using (var form = new MainForm())
            {
                form.Show();
                // The comb phase is set to 0.5 before the gang goes on.
                Field(form, "numCombPhase").Value = 0.5M;
                Click(form, "buttonPhasePer");

                Click(form, "buttonTri");

                // The expected comb phase of 0.0 shows the preset replaced the 0.5 and no ganged
                // change was added on top.
                Assert.Equal(new[] { 2.0M, 0.25M, 0.25M, 0.0M },
                    new[] { Field(form, "numDecay").Value, Field(form, "numPhasePer").Value, Field(form, "numCombFreq").Value, Field(form, "numCombPhase").Value });
            }
        }
    }
}
