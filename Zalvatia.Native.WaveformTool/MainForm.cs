/*
 * Builds a waveform from five numeric fields and draws it as a row of short horizontal segments.
 * Every rebuild goes through handleValuesChanged, which folds the three phase-like fields into
 * [-1, 1], saves them as snapshots, asks Utilities.BuildFourierBasicWaveform for samples and
 * invalidates the picture box so its Paint handler draws _waveData. The gang buttons link the
 * three phase-like fields, so a change to one shifts the others by their multiplier times the
 * change. While _ignore is set, most ValueChanged handlers return at once, so code that writes
 * several fields causes a single rebuild.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Zalvatia.Native.PluginBase;

namespace Zalvatia.Native.WaveformTool {
    /// <summary>
    /// Main window of the waveform tool.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picWaveform;
        private System.Windows.Forms.NumericUpDown numSize;
        private System.Windows.Forms.NumericUpDown numDecay;
        private System.Windows.Forms.NumericUpDown numPhasePer;
        private System.Windows.Forms.NumericUpDown numCombPhase;
        private System.Windows.Forms.NumericUpDown numCombFreq;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonSquare;
        private System.Windows.Forms.Button buttonSaw;
        private System.Windows.Forms.Button buttonTri;
        private System.Windows.Forms.Button buttonPara;
        private System.Windows.Forms.Button buttonPhasePer;
        private System.Windows.Forms.Button buttonCombFreq;
        private System.Windows.Forms.Button buttonCombPhase;
        private System.Windows.Forms.Button buttonRandom;

        /// <summary>
        /// Set while code writes field values, so the decay and three phase-like handlers return
        /// early instead of recursing or applying gang shifts a second time.
        /// </summary>
        private bool _ignore = false;

        /// <summary>
        /// Snapshots of the values used in the last rebuild; the phase-like handlers measure a
        /// change against these. For example, going from a snapshot of 0.200 to 0.201 gives a delta
        /// of 0.001.
        /// </summary>
        private decimal _phasePer = 0.0M;
        private decimal _combFreq = 0.0M;
        private decimal _combPhase = 0.0M;

        private double[] _waveData = null;

        private Random _random = new Random();

        /// <summary>
        /// Gang multipliers, each in -3..3; 0 leaves that field unlinked.
        /// </summary>
        private int _ppGang = 0;
        private int _cfGang = 0;
        private int _cpGang = 0;

        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The Value assignments in InitializeComponent come before the handlers are attached,
            // so this call builds the first waveform from the designer defaults (size 250, decay
            // 1, comb 0.25).
            handleValuesChanged();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picWaveform = new System.Windows.Forms.PictureBox();
            this.numSize = new System.Windows.Forms.NumericUpDown();
            this.numDecay = new System.Windows.Forms.NumericUpDown();
            this.numPhasePer = new System.Windows.Forms.NumericUpDown();
            this.numCombPhase = new System.Windows.Forms.NumericUpDown();
            this.numCombFreq = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonSquare = new System.Windows.Forms.Button();
            this.buttonSaw = new System.Windows.Forms.Button();
            this.buttonTri = new System.Windows.Forms.Button();
            this.buttonPara = new System.Windows.Forms.Button();
            this.buttonPhasePer = new System.Windows.Forms.Button();
            this.buttonCombFreq = new System.Windows.Forms.Button();
            this.buttonCombPhase = new System.Windows.Forms.Button();
            this.buttonRandom = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picWaveform)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhasePer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCombPhase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCombFreq)).BeginInit();
            this.SuspendLayout();
            // 
            // picWaveform
            // 
            this.picWaveform.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(100)))));
            this.picWaveform.Location = new System.Drawing.Point(192, 48);
            this.picWaveform.Name = "picWaveform";
            this.picWaveform.Size = new System.Drawing.Size(424, 240);
            this.picWaveform.TabIndex = 1;
            this.picWaveform.TabStop = false;
            this.picWaveform.Paint += new System.Windows.Forms.PaintEventHandler(this.picWaveform_Paint);
            // 
            // numSize
            // 
            this.numSize.Location = new System.Drawing.Point(24, 48);
            this.numSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numSize.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numSize.Name = "numSize";
            this.numSize.Size = new System.Drawing.Size(104, 20);
            this.numSize.TabIndex = 2;
            this.numSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numSize.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.numSize.ValueChanged += new System.EventHandler(this.numSize_ValueChanged);
            // 
            // numDecay
            // 
            this.numDecay.DecimalPlaces = 3;
            this.numDecay.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numDecay.Location = new System.Drawing.Point(24, 104);
            this.numDecay.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numDecay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDecay.Name = "numDecay";
            this.numDecay.Size = new System.Drawing.Size(104, 20);
            this.numDecay.TabIndex = 3;
            this.numDecay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numDecay.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDecay.ValueChanged += new System.EventHandler(this.numDecay_ValueChanged);
            // 
            // numPhasePer
            // 
            this.numPhasePer.DecimalPlaces = 3;
            this.numPhasePer.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numPhasePer.Location = new System.Drawing.Point(24, 160);
            this.numPhasePer.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numPhasePer.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.numPhasePer.Name = "numPhasePer";
            this.numPhasePer.Size = new System.Drawing.Size(104, 20);
            this.numPhasePer.TabIndex = 4;
            this.numPhasePer.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numPhasePer.ValueChanged += new System.EventHandler(this.numPhasePer_ValueChanged);
            // 
            // numCombPhase
            // 
            this.numCombPhase.DecimalPlaces = 3;
            this.numCombPhase.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numCombPhase.Location = new System.Drawing.Point(24, 272);
            this.numCombPhase.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numCombPhase.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.numCombPhase.Name = "numCombPhase";
            this.numCombPhase.Size = new System.Drawing.Size(104, 20);
            this.numCombPhase.TabIndex = 6;
            this.numCombPhase.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numCombPhase.ValueChanged += new System.EventHandler(this.numCombPhase_ValueChanged);
            // 
            // numCombFreq
            // 
            this.numCombFreq.DecimalPlaces = 3;
            this.numCombFreq.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numCombFreq.Location = new System.Drawing.Point(24, 216);
            this.numCombFreq.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numCombFreq.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.numCombFreq.Name = "numCombFreq";
            this.numCombFreq.Size = new System.Drawing.Size(104, 20);
            this.numCombFreq.TabIndex = 5;
            this.numCombFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numCombFreq.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            this.numCombFreq.ValueChanged += new System.EventHandler(this.numCombFreq_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Waveform Size:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Decay Rate:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 136);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(160, 16);
            this.label3.TabIndex = 9;
            this.label3.Text = "Phase Change / Partial:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 192);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(160, 16);
            this.label4.TabIndex = 10;
            this.label4.Text = "Comb Cycles / Partial:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(24, 248);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(160, 16);
            this.label5.TabIndex = 11;
            this.label5.Text = "Comb Phase:";
            // 
            // buttonSquare
            // 
            this.buttonSquare.Location = new System.Drawing.Point(280, 16);
            this.buttonSquare.Name = "buttonSquare";
            this.buttonSquare.Size = new System.Drawing.Size(72, 24);
            this.buttonSquare.TabIndex = 15;
            this.buttonSquare.Text = "Square";
            this.buttonSquare.UseVisualStyleBackColor = true;
            this.buttonSquare.Click += new System.EventHandler(this.buttonSquare_Click);
            // 
            // buttonSaw
            // 
            this.buttonSaw.Location = new System.Drawing.Point(192, 16);
            this.buttonSaw.Name = "buttonSaw";
            this.buttonSaw.Size = new System.Drawing.Size(72, 24);
            this.buttonSaw.TabIndex = 16;
            this.buttonSaw.Text = "Saw";
            this.buttonSaw.UseVisualStyleBackColor = true;
            this.buttonSaw.Click += new System.EventHandler(this.buttonSaw_Click);
            // 
            // buttonTri
            // 
            this.buttonTri.Location = new System.Drawing.Point(456, 16);
            this.buttonTri.Name = "buttonTri";
            this.buttonTri.Size = new System.Drawing.Size(72, 24);
            this.buttonTri.TabIndex = 17;
            this.buttonTri.Text = "Triangle";
            this.buttonTri.UseVisualStyleBackColor = true;
            this.buttonTri.Click += new System.EventHandler(this.buttonTri_Click);
            // 
            // buttonPara
            // 
            this.buttonPara.Location = new System.Drawing.Point(368, 16);
            this.buttonPara.Name = "buttonPara";
            this.buttonPara.Size = new System.Drawing.Size(72, 24);
            this.buttonPara.TabIndex = 18;
            this.buttonPara.Text = "Parabolic";
            this.buttonPara.UseVisualStyleBackColor = true;
            this.buttonPara.Click += new System.EventHandler(this.buttonPara_Click);
            // 
            // buttonPhasePer
            // 
            this.buttonPhasePer.Location = new System.Drawing.Point(136, 160);
            this.buttonPhasePer.Name = "buttonPhasePer";
            this.buttonPhasePer.Size = new System.Drawing.Size(48, 20);
            this.buttonPhasePer.TabIndex = 19;
            this.buttonPhasePer.UseVisualStyleBackColor = true;
            this.buttonPhasePer.Click += new System.EventHandler(this.buttonPhasePer_Click);
            // 
            // buttonCombFreq
            // 
            this.buttonCombFreq.Location = new System.Drawing.Point(136, 216);
            this.buttonCombFreq.Name = "buttonCombFreq";
            this.buttonCombFreq.Size = new System.Drawing.Size(48, 20);
            this.buttonCombFreq.TabIndex = 20;
            this.buttonCombFreq.UseVisualStyleBackColor = true;
            this.buttonCombFreq.Click += new System.EventHandler(this.buttonCombFreq_Click);
            // 
            // buttonCombPhase
            // 
            this.buttonCombPhase.Location = new System.Drawing.Point(136, 272);
            this.buttonCombPhase.Name = "buttonCombPhase";
            this.buttonCombPhase.Size = new System.Drawing.Size(48, 20);
            this.buttonCombPhase.TabIndex = 21;
            this.buttonCombPhase.UseVisualStyleBackColor = true;
            this.buttonCombPhase.Click += new System.EventHandler(this.buttonCombPhase_Click);
            // 
            // buttonRandom
            // 
            this.buttonRandom.Location = new System.Drawing.Point(544, 16);
            this.buttonRandom.Name = "buttonRandom";
            this.buttonRandom.Size = new System.Drawing.Size(72, 24);
            this.buttonRandom.TabIndex = 22;
            this.buttonRandom.Text = "Random";
            this.buttonRandom.UseVisualStyleBackColor = true;
            this.buttonRandom.Click += new System.EventHandler(this.buttonRandom_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 312);
            this.Controls.Add(this.buttonRandom);
            this.Controls.Add(this.buttonCombPhase);
            this.Controls.Add(this.buttonCombFreq);
            this.Controls.Add(this.buttonPhasePer);
            this.Controls.Add(this.buttonPara);
            this.Controls.Add(this.buttonTri);
            this.Controls.Add(this.buttonSaw);
            this.Controls.Add(this.buttonSquare);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numCombPhase);
            this.Controls.Add(this.numCombFreq);
            this.Controls.Add(this.numPhasePer);
            this.Controls.Add(this.numDecay);
            this.Controls.Add(this.numSize);
            this.Controls.Add(this.picWaveform);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Basic Waveform Tool";
            ((System.ComponentModel.ISupportInitialize)(this.picWaveform)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhasePer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCombPhase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCombFreq)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void handleValuesChanged()
        {
            // Each loop writes a control value, which raises ValueChanged; _ignore keeps those
            // events from starting another rebuild. The bounds are inclusive, so 1.3 becomes 0.3,
            // -1.25 becomes -0.25, and exactly 1.0 stays.
            _ignore = true;
            while (numPhasePer.Value > 1.0M)
            {
                numPhasePer.Value -= 1.0M;
            }
            while (numPhasePer.Value < -1.0M)
            {
                numPhasePer.Value += 1.0M;
            }
            while (numCombFreq.Value > 1.0M)
            {
                numCombFreq.Value -= 1.0M;
            }
            while (numCombFreq.Value < -1.0M)
            {
                numCombFreq.Value += 1.0M;
            }
            while (numCombPhase.Value > 1.0M)
            {
                numCombPhase.Value -= 1.0M;
            }
            while (numCombPhase.Value < -1.0M)
            {
                numCombPhase.Value += 1.0M;
            }
            _ignore = false;

            // The snapshots are taken after wrapping, so the next delta is measured from the
            // wrapped value rather than the typed one.
            _phasePer = numPhasePer.Value;
            _combFreq = numCombFreq.Value;
            _combPhase = numCombPhase.Value;

            int wfLen = (int)numSize.Value;
            double decay = (double)numDecay.Value;
            double phasePer = (double)_phasePer;
            double combFreq = (double)_combFreq;
            double combPhase = (double)_combPhase;

            this._waveData = Utilities.BuildFourierBasicWaveform(wfLen, decay, phasePer, combFreq, combPhase);

            picWaveform.Invalidate();
        }

        private void gangButtonClick(Button button, ref int gangValue)
        {
            // Cycles the multiplier 0, 1, 2, 3, -3, -2, -1 and back to 0; for example (3 + 4) % 7
            // - 3 = -3. The button shows blank at 0, otherwise "x n".
            gangValue = (gangValue + 4) % 7 - 3;
            button.Text = (gangValue == 0) ? " " : "x " + gangValue.ToString();
        }

        private void shiftValue(NumericUpDown num, decimal shift)
        {
            // Decimal % keeps the sign of the dividend. With a range of ±50, 50.7 + 0.5 = 51.2 is
            // stored as 0.2, and -51.2 as -0.2.
            decimal value = num.Value + shift;
            // Past the field's range, drop the whole turns that handleValuesChanged would wrap off
            num.Value = (value > num.Maximum || value < num.Minimum) ? value % 1.0M : value;
        }

        private void picWaveform_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Until a waveform has been built there is nothing to draw, and the box shows only its
            // background.
            if (_waveData != null)
            {
                Graphics g = e.Graphics;

                g.SmoothingMode = SmoothingMode.AntiAlias;

                System.Drawing.Pen p = new System.Drawing.Pen(Color.LimeGreen, 2);

                int wfLen = _waveData.Length;
                float wWidth, wHeight, hCenter, hScale;
                float pxPerDataPoint;
                int i;
                float x0, x1, y;

                wWidth = g.VisibleClipBounds.Width;
                wHeight = g.VisibleClipBounds.Height;
                hCenter = wHeight / 2.0f;
                // Positive samples go downward because GDI+ y grows downward. In a 240 px high box
                // the center is 120 and the scale is 60, so a sample of 1.0 lands at y 180 and
                // -1.0 at y 60.
                hScale = wHeight * (50.0f / 200.0f);
                // Each sample gets an equal slice of the width, for example 424 / 250 ≈ 1.696 px.
                // Adjacent segments are not joined by vertical lines.
                pxPerDataPoint = wWidth / wfLen;

                for (i = 0; i < wfLen; i++)
                {
                    x0 = i * pxPerDataPoint;
                    x1 = x0 + pxPerDataPoint;
                    y = hCenter + hScale * (float)_waveData[i];

                    g.DrawLine(p, x0, y, x1, y);
                }
            }
        }

        private void numSize_ValueChanged(object sender, System.EventArgs e)
        {
            // This is the one handler that does not check _ignore, and no code writes numSize.
            handleValuesChanged();
        }

        private void numDecay_ValueChanged(object sender, System.EventArgs e)
        {
            if (_ignore) return;

            handleValuesChanged();
        }

        private void numPhasePer_ValueChanged(object sender, System.EventArgs e)
        {
            if (_ignore) return;

            _ignore = true;
            // With _cfGang 2 and a delta of 0.001, numCombFreq moves by 0.002. The shifts run
            // under _ignore so the linked fields do not gang back. handleValuesChanged then wraps
            // all three fields and rebuilds once.
            decimal dv = numPhasePer.Value - _phasePer;
            shiftValue(this.numCombPhase, _cpGang * dv);
            shiftValue(this.numCombFreq, _cfGang * dv);
            _ignore = false;

            handleValuesChanged();
        }

        private void numCombFreq_ValueChanged(object sender, System.EventArgs e)
        {
            if (_ignore) return;

            _ignore = true;
            // This follows the same scheme as the phase handler, with comb frequency as the source
            // field.
            decimal dv = numCombFreq.Value - _combFreq;
            shiftValue(this.numPhasePer, _ppGang * dv);
            shiftValue(this.numCombPhase, _cpGang * dv);
            _ignore = false;

            handleValuesChanged();
        }

        private void numCombPhase_ValueChanged(object sender, System.EventArgs e)
        {
            if (_ignore) return;

            _ignore = true;
            // This follows the same scheme, with comb phase as the source field.
            decimal dv = numCombPhase.Value - _combPhase;
            shiftValue(this.numPhasePer, _ppGang * dv);
            shiftValue(this.numCombFreq, _cfGang * dv);
            _ignore = false;

            handleValuesChanged();
        }

        private void buttonSquare_Click(object sender, System.EventArgs e)
        {
            // The presets write under _ignore, so neither gang shifts nor intermediate rebuilds
            // happen; the single rebuild afterward also refreshes the snapshots.
            _ignore = true;
            numDecay.Value = 1.00M;
            numPhasePer.Value = 0.0M;
            numCombFreq.Value = 0.25M;
            numCombPhase.Value = 0.0M;
            _ignore = false;
            handleValuesChanged();
        }

        private void buttonSaw_Click(object sender, System.EventArgs e)
        {
            _ignore = true;
            numDecay.Value = 1.00M;
            numPhasePer.Value = 0.25M;
            numCombFreq.Value = 0.0M;
            numCombPhase.Value = 0.0M;
            _ignore = false;
            handleValuesChanged();
        }

        private void buttonTri_Click(object sender, System.EventArgs e)
        {
            _ignore = true;
            numDecay.Value = 2.00M;
            numPhasePer.Value = 0.25M;
            numCombFreq.Value = 0.25M;
            numCombPhase.Value = 0.0M;
            _ignore = false;
            handleValuesChanged();
        }

        private void buttonPara_Click(object sender, System.EventArgs e)
        {
            _ignore = true;
            numDecay.Value = 2.00M;
            numPhasePer.Value = 0.0M;
            numCombFreq.Value = 0.0M;
            numCombPhase.Value = 0.0M;
            _ignore = false;
            handleValuesChanged();
        }

        private void buttonRandom_Click(object sender, System.EventArgs e)
        {
            _ignore = true;
            // NextDouble is in [0, 1), so decay falls in [1, 2) and the other three fields in [0,
            // 1), all inside the wrap bounds.
            numDecay.Value = (decimal)(1.0 + _random.NextDouble());
            numPhasePer.Value = (decimal)(1.0 * _random.NextDouble());
            numCombFreq.Value = (decimal)(1.0 * _random.NextDouble());
            numCombPhase.Value = (decimal)(1.0 * _random.NextDouble());
            _ignore = false;
            handleValuesChanged();
        }

        private void buttonPhasePer_Click(object sender, System.EventArgs e)
        {
            // This only changes the multiplier; it does not rebuild the waveform until one of the
            // linked fields next changes.
            gangButtonClick(buttonPhasePer, ref _ppGang);
        }

        private void buttonCombFreq_Click(object sender, System.EventArgs e)
        {
            gangButtonClick(buttonCombFreq, ref _cfGang);
        }

        private void buttonCombPhase_Click(object sender, System.EventArgs e)
        {
            gangButtonClick(buttonCombPhase, ref _cpGang);
        }
    }
}
