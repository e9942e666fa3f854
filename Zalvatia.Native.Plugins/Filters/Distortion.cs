/*
 * Sign-preserving power waveshaper: each sample is offset by Zero, its magnitude raised to Power
 * with the sign kept, shifted back, then mixed wet/dry.
 */
using Zalvatia.Core.PluginLib;
using Zalvatia.Native.PluginBase;

namespace Zalvatia.Native.Plugins.Filters
{
    public class Distortion : Filter
    {
        private double _zero = 0.0;
        private double _power = 0.9;

        public Distortion(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate)
        {
        }

        public double Zero { get { return _zero; } set { _zero = value; } }

        public double Power { get { return _power; } set { _power = value; } }

        public override void Open()
        {
        }

        public override void Process(int count)
        {
            var bufferIn = GetInputBuffer(0).Read(count);
        
            for (var i = 0; i < count; i++)
            {
                var sampleIn = bufferIn[i];
                var sampleOut = sampleIn;

                sampleOut -= _zero;
                // A Power below 1 lifts small magnitudes, e.g. 0.25 becomes about 0.287 at 0.9.
                // Splitting on the sign keeps Math.Pow off negative bases, which give NaN for
                // fractional powers.
                sampleOut = sampleOut < 0 ? -System.Math.Pow(-sampleOut, _power) : System.Math.Pow(sampleOut, _power);
                sampleOut += _zero;

                bufferIn[i] = _wetMix * sampleOut + _dryMix * sampleIn;
            }

            GetOutputBuffer(0).Write(bufferIn, count);
        }

        public override void Close()
        {
        }
    }
}
