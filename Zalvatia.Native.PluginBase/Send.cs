/*
 * Base for send plugins; SetGain stores the square of its argument, so 0.5 becomes 0.25.
 */
using Zalvatia.Core.PluginLib;

namespace Zalvatia.Native.PluginBase
{
    public abstract class Send : AudioPlugin
    {
        protected Send(IAudioPluginHost host, int sampleRate) : base(host, sampleRate) { }

        protected double _gain = 1.0;

        public void SetGain(double gain)
        {
            _gain = gain * gain;
        }
    }
}
