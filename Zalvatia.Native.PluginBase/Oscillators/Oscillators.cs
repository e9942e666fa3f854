/*
 * Oscillators that produce one value per call to Sample, advancing by a fixed time step each time.
 * Amplitude is the product of its base and modulation values, distortion is their sum and
 * frequency their product. Each setter recomputes the cached result, so Sample does no combining.
 * WaveformOscillator steps a phase through a Waveform, and NoiseOscillator holds random values for
 * half a period. Distortion is a sign-preserving power, applied once either distortion setter has
 * been called.
 */
using System;
using Zalvatia.Native.PluginBase.Waveforms;

namespace Zalvatia.Native.PluginBase.Oscillators
{
    public abstract class Oscillator
    {
        protected Oscillator(double dt)
        {
            _dt = dt;
        }

        protected double _dt = 2.08333333333333E-05;

        public abstract void SetFrequency(double val);
        public abstract void ModulateFrequency(double val);

        #region Amplitude

        protected double _ampBase = 1.0;
        public void SetAmplitude(double val)
        {
            _ampBase = val;
            _amplitude = _ampBase * _ampMod;
        }
        protected double _ampMod = 1.0;
        public void ModulateAmplitude(double val)
        {
            _ampMod = val;
            _amplitude = _ampBase * _ampMod;
        }
        #endregion

        #region Distortion

        protected double _distBase = 1.0;
        /// <summary>
        /// With the default modulation of 0, a base of 1.0 gives exponent 1, which leaves values
        /// unchanged.
        /// </summary>
        public void SetDistortion(double val)
        {
            _distBase = val;
            _distortion = _distBase + _distMod;
            _applyDist = true;
        }
        protected double _distMod;
        public void ModulateDistortion(double val)
        {
            _distMod = val;
            _distortion = _distBase + _distMod;
            _applyDist = true;
        }
        
        #endregion

        #region Frequency
        protected double _freqBase = 100.0;

        protected double _freqMod = 1.0;       
        #endregion

        #region Def values

        protected double _amplitude = 1.0;
        protected double _distortion = 1.0;
        protected bool _applyDist = false;

        #endregion

        public abstract double Sample();
    }

    public class WaveformOscillator : Oscillator
    {
        #region Constructors

        /// <summary>
        /// Angle is a phase in cycles and only its fractional part is kept. updateFreq replaces the
        /// field's initial step with one computed from the default frequency 100 and modulation 1.
        /// </summary>
        public WaveformOscillator(double dt, Waveform waveform, double angle)
            : base(dt)
        {
            _waveform = waveform;
            _angle = angle % 1.0;
            updateFreq();
        }
        #endregion

        #region Fields

        private Waveform _waveform;
        private double _angle;
        private double _freqxdt = 0.00208333333333333;

        #endregion

        #region Methods

        public override void SetFrequency(double val)
        {
            _freqBase = val;
            updateFreq();
        }

        public override void ModulateFrequency(double val)
        {
            _freqMod = val;
            updateFreq();
        }

        private void updateFreq()
        {
            // Phase step in cycles per sample: 100 Hz with modulation 1 and dt 0.001 gives 0.1,
            // which is one cycle every 10 samples.
            _freqxdt = _freqBase * _freqMod * _dt;
        }

        public override double Sample()
        {
            double val = _amplitude * _waveform.GetValue(_angle);
            // Optimization: Condition prevents unnecessary computation
            //               of distortion when no distortion is being applied.
            if (_applyDist)
            {
                // The power keeps the sign: -0.5 with exponent 2 becomes -0.25, and 0.5 becomes
                // 0.25.
                val = (val < 0.0) ? -Math.Pow(-val, _distortion) : Math.Pow(val, _distortion);
            }
            _angle += _freqxdt;
            if (_angle >= 1.0)
            {
                // Using modulo rather than subtracting 1 keeps the phase in range even when one
                // step is larger than a full cycle.
                _angle %= 1.0;
            }

            return val;
        }

        #endregion
    }

    public class NoiseOscillator : Oscillator
    {
        #region Constructors

        /// <summary>
        /// time is the starting offset into the first hold period. The hold stays at its initial
        /// 0.01 seconds until a frequency setter runs, because the constructor does not call
        /// updatePeriod.
        /// </summary>
        public NoiseOscillator(double dt, int? seed, double time)
            : base(dt)
        {
            _random = (seed.HasValue) ? new Random(seed.Value) : new Random();
            _time = time;
        }

        #endregion

        #region Fields
        
        private Random _random;
        private double _time;
        private double _lastVal;
        private double _halfPeriod = 0.01;

        #endregion

        #region Methods        

        public override void SetFrequency(double val)
        {
            _freqBase = val;
            updatePeriod();
        }

        public override void ModulateFrequency(double val)
        {
            _freqMod = val;
            updatePeriod();
        }

        private void updatePeriod()
        {
            // For example, 100 Hz with modulation 1 gives a hold of 0.005 seconds.
            _halfPeriod = 0.5 / (_freqBase * _freqMod);
        }

        public override double Sample()
        {
            // Sample-and-hold: with a hold of 0.005 and dt 0.001, a new random value in [-1, 1) is
            // drawn on every fifth call. If dt exceeds the hold, the loop draws several values and
            // keeps only the last. Until the first draw, the output is 0.
            while (_time >= _halfPeriod)
            {
                _time -= _halfPeriod;
                _lastVal = 2.0 * _random.NextDouble() - 1.0;
                // Optimization: Condition prevents unnecessary computation
                //               of distortion when no distortion is being applied.
                //               Distortion cannot occur when remaining time is greater 
                //               than 1 audio sample.
                if (_applyDist && _time < _halfPeriod) 
                {
                    _lastVal = (_lastVal < 0.0) ? -Math.Pow(-_lastVal, _distortion) : Math.Pow(_lastVal, _distortion);
                }
            }
            _time += _dt;

            return _amplitude * _lastVal;
        }
        #endregion
    }
}
