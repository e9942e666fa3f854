/*
 * Holds a copy of sample data with the first value repeated at the end, so that GetValue(double)
 * can interpolate linearly across the wrap. For example, position 2.25 gives 0.75 of element 2
 * plus 0.25 of element 3. Load must be called before any read, and its input must not be empty.
 */
namespace Zalvatia.Native.PluginBase
{
    public class SampleBuffer
    {
        #region Constructors

        public SampleBuffer() 
        { }
        
        #endregion

        #region Methods

        public double GetLength()
        {
            return _length;
        }

        public void Load(double[] input)
        {
            _length = input.Length;
            _data = new double[_length + 1];
            for (int i = 0; i < _length; i++)
            {
                _data[i] = input[i];
            }
            _data[_length] = input[0];            
        }

        public double GetValue(int pos)
        {
            return _data[pos];
        }

        public double GetValue(double realPos)
        {
            int iBase = (int)realPos;
            double bVal = _data[iBase];
            double tVal = _data[iBase + 1];
            double frac = realPos - iBase;

            return frac * tVal + (1.0 - frac) * bVal;
        }

        #endregion

        #region Fields

        protected int _length;
        protected double[] _data;
        #endregion
    }
}
