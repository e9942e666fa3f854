/*
 * Checks directives and the note modifier by rendering them through a Splicer into a mono DiskSend
 * and measuring peaks or exact samples tick by tick, where a tick is 250 samples. One test instead
 * checks note-control parsing under a culture that writes decimals with a comma.
 */
using System;
using Xunit;
using Zalvatia.Contracts.Directives;

namespace Zalvatia.Tests
{
    public class DirectiveTests
    {
        const int Tick = Song.Tick;

        [Fact]
        public void MetaNote_PlaysItsRunOfNotes()
        {
            var output = Song.RenderSplicer("<Track PluginNum='1'><d:MetaNote TickStart='0' TickEnd='8' Every='2' Length='1' /></Track>");

            // Notes start at ticks 0, 2, 4 and 6 and last one tick; each following tick is silent
            // from two samples in, which allows for the short release.
            for (int tick = 0; tick < 8; tick += 2)
            {
                Assert.True(Song.Peak(output, tick * Tick, (tick + 1) * Tick) > 0.1);
                Assert.Equal(0.0, Song.Peak(output, (tick + 1) * Tick + 2, (tick + 2) * Tick));
            }
        }

        [Fact]
        public void NoteControls_ReadAndWriteADecimalPoint_InACommaDecimalLocale()
        {
            // German formatting uses a comma for decimals, so 0.2 must still parse and print with
            // a point.
            Song.InCulture("de-DE", () =>
            {
                var controls = new NoteControlList("pan=0.2;");

                Assert.Equal(0.2, controls[0].Value);
                Assert.Equal("pan=0.2;", controls.ToString());
            });
        }

        [Fact]
        public void NoteModifier_DelaysTheNote_AndShiftsItsPitch()
        {
            // The note at ticks 0 to 2 moves to ticks 4 to 6 and rises 12 semitones.
            var output = Song.RenderSplicer("<Track PluginNum='1'><Track.Modifiers><m:NoteModifier NoteOnDelay='4' NoteOffDelay='4' PitchChange='12' /></Track.Modifiers>"
                + "<d:Note Pitch='60' NoteOnTime='0' NoteOffTime='2' /></Track>");

            Assert.Equal(0.0, Song.Peak(output, 0, 4 * Tick));
            // an octave up plays the loop at twice its speed
            Song.AssertLoop(output, 4 * Tick + 1, 6 * Tick, 1, i => Song.Mix * Song.Loop[2 * (i - 4 * Tick) % 100]);
            Assert.Equal(0.0, Song.Peak(output, 6 * Tick + 2, output.Length));
        }

        [Fact]
        public void ChangeTempo_Swept_StretchesEachTick()
        {
            var output = Song.RenderSplicer("<Track><d:ChangeTempo Dynamic='True' TickStart='0' TickEnd='4' TempoStart='60' TempoEnd='120' /></Track>");

            // ticks at 60, 75, 90 and 105 bpm, then four at 120 bpm
            double samples = 0;
            foreach (var tempo in new[] { 60, 75, 90, 105, 120, 120, 120, 120 })
            {
                // Each tick lasts 1000 × 60 / (tempo × 4) samples: 250, 200, 166.67, 142.86, then
                // 125 four times, 1259.52 in all, truncated once to 1259 as the engine's
                // fractional carry does.
                samples += Song.Rate * 60.0 / (tempo * 4);
            }
            Assert.Equal((int)samples, output.Length);
        }

        [Fact]
        public void ChangeGains_SweepAndSilenceAChannel()
        {
            // A stereo Splicer feeds a stereo DiskSend; plugin 1's left output gain sweeps from 1
            // to 0 over ticks 4 to 6, and DiskSend's right input gain drops to 0 at tick 4.
            var output = Song.Render(Song.Splicer(1) + Song.DiskSend(9, 2), Song.Connect(1, 0, 9, 0) + Song.Connect(1, 1, 9, 1),
                "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track><Track>"
                + "<d:ChangeOutputGain PluginNum='1' ChannelNum='0' Dynamic='True' TickStart='4' TickEnd='6' GainStart='1' GainEnd='0' />"
                + "<d:ChangeInputGain PluginNum='9' ChannelNum='1' Tick='4' Gain='0' /></Track>");
            var left = Song.Channel(output, 0);
            var right = Song.Channel(output, 1);

            // Tick 3 comes before both changes, so it gives the unchanged level on each channel.
            double full = Song.Peak(left, 3 * Tick, 4 * Tick);
            Assert.Equal(full, Song.Peak(right, 3 * Tick, 4 * Tick));
            Assert.InRange(Song.Peak(left, 5 * Tick, 6 * Tick), 0.24 * full, 0.26 * full); // half the gain, squared
            Assert.Equal(0.0, Song.Peak(left, 6 * Tick, 8 * Tick));
            Assert.Equal(0.0, Song.Peak(right, 4 * Tick, 8 * Tick));
        }

        [Fact]
        public void PluginSettingAndControls_SetThePluginsProperties()
        {
            var distortion = Song.Plugin(2, "Filters.Distortion", 2, 0, Song.Config("WetMix", "0"), Song.Config("DryMix", "1"));
            var output = Song.Render(Song.Splicer(1) + distortion + Song.DiskSend(9, 1), Song.Connect(1, 0, 2, 0) + Song.Connect(2, 0, 9, 0),
                "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track><Track PluginNum='2'>"
                + "<d:PluginSetting Tick='0' Key='Power' Value='0.5' />"
                + "<d:PluginControl Tick='4' Key='WetMix' Value='1' />"
                + "<d:PluginControl Dynamic='True' TickStart='4' TickEnd='6' Key='DryMix' ValueStart='1' ValueEnd='0' /></Track>");

            // Power is 0.5 from tick 0, the wet mix jumps to 1 at tick 4, and the dry mix sweeps
            // from 1 to 0 over ticks 4 to 6, holding 0.5 through all of tick 5.
            Song.AssertLoop(output, 1, output.Length, 1, i =>
            {
                int tick = i / Tick;
                double wet = tick < 4 ? 0.0 : 1.0;
                double dry = tick < 5 ? 1.0 : tick == 5 ? 0.5 : 0.0;
                double x = Song.Mix * Song.Loop[i % 100];
                return wet * Math.Sign(x) * Math.Sqrt(Math.Abs(x)) + dry * x;
            });
        }
    }
}
