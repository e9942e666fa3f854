/*
 * Waveforms map a phase in cycles, from 0 up to 1, to a value, and oscillators call GetValue once
 * per sample with the advancing phase. The shapes are a table read with linear interpolation, a
 * sine, a triangle and a pulse with adjustable width, and a parabola.
 */
using System;

namespace Zalvatia.Native.PluginBase.Waveforms
{
    public abstract class Waveform
    {
        protected Waveform()
        { }
        
        #region Methods

        public abstract double GetValue(double angle);

        #endregion
    }

    public class DataTableWaveform : Waveform
    {
        #region Constructors

        public DataTableWaveform(double[] data)
        {
            SetData(data);
        }

        #endregion

        #region Fields

        double[] _data;
        int _len;

        #endregion        

        #region Methods

        public void SetData(double[] data)
        {
            _len = data.Length;
            // The extra slot repeats the first value, so interpolating between the last entry and
            // the start of the cycle stays inside the array. An 8-entry table at phase 0.5 reads
            // index 4.
            _data = new double[_len + 1];
            for (int i = 0; i < _len; i++)
            {
                _data[i] = data[i];
            }
            _data[_len] = data[0];            
        }

        public override double GetValue(double angle)
        {
            double realIdx = angle * _len;
            int iBase = (int)realIdx;
            double bVal = _data[iBase];
            double tVal = _data[iBase + 1];
            double frac = realIdx - iBase;

            return frac * tVal + (1.0 - frac) * bVal;
        }

        #endregion
    }

    public class SineWaveform : Waveform
    {
        #region Methods

        public override double GetValue(double pos)
        {
            return Math.Sin(Utilities.TwoPi * pos);
        }
        #endregion
    }

    public class TriangleWaveform : Waveform
    {
        #region Constructors

        public TriangleWaveform()
            : base()
        {
            SetWidth(0.5);
        }

        #endregion

        #region Fields
                
        double _upSlope;
        double _dnSlope;
        double _width = 0.5;

        #endregion

        #region Methods

        public void SetWidth(double width)
        {
            _width = width;
            // With width 0.5 both slopes have magnitude 4: the value rises from -1 at phase 0 to 1
            // at phase 0.5, then falls back to -1 at phase 1.
            _upSlope = 2.0 / width;
            _dnSlope = -2.0 / (1.0 - width);
        }

        public override double GetValue(double pos)
        {
            return (pos < _width) ? (-1.0 + _upSlope * pos) : (1.0 + _dnSlope * (pos - _width));            
        }
        #endregion
    }

    public class PulseWaveform : Waveform
    {
        #region Fields

        double _width = 0.5;
        #endregion

        #region Methods

        public void SetWidth(double width)
        {            
            _width = width;
        }

        public override double GetValue(double pos)
        {
            // The value is -1 before the width and +1 from there on, so width 0.25 gives a low
            // part lasting a quarter cycle.
            return (pos < _width) ? -1.0 : 1.0;            
        }
        #endregion
    }

    public class ParabolicWaveform : Waveform
    {
        #region Methods

        public override double GetValue(double pos)
        {
            // Ranges from -1/12 at phase 0.5 to 1/6 at both ends; subtracting 1/12 makes the
            // average over a cycle zero.
            return (pos - 0.5) * (pos - 0.5) - 1.0 / 12.0;
        }
        #endregion
    }
}
