/*
 * Holds one channel of samples and passes them on: Write scales and stores the input, then calls
 * Mix on each connected buffer. Mix scales by that buffer's own gain and adds the result, so each
 * sample passes through two gains and goes only one hop.
 */
using System.Collections.Generic;
using Zalvatia.Core.PluginLib;

namespace Zalvatia.Core.SynthLib
{
    class AudioBuffer : IAudioBuffer
    {
        private double _gain = 1.0;
        private double[] _data = new double[0];
        private List<AudioBuffer> _targets = new List<AudioBuffer>();

        public void Connect(AudioBuffer target)
        {
            _targets.Add(target);
        }

        public void SetGain(double gain)
        {
            // The gain is stored squared, so 0.5 becomes 0.25 and -2 becomes 4.
            _gain = gain * gain;
        }

        public void Zero(int count)
        {
            // The array grows only when count exceeds it and never shrinks, so Read can return
            // more than count samples.
            if (count > _data.Length)
                _data = new double[count];
            for (int n = 0; n < count; n++)
            {
                _data[n] = 0.0;
            }
        }

        public void Write(double[] data, int count)
        {
            if (count > _data.Length)
                _data = new double[count];
            for (int n = 0; n < count; n++)
            {
                _data[n] = _gain * data[n];
            }
            foreach (var target in _targets)
            {
                target.Mix(_data, count);
            }
        }

        /// <summary>
        /// Mixes new data with existing data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        public void Mix(double[] data, int count)
        {
            // Mix neither resizes nor clears, so this buffer must already hold at least count
            // zeroed samples before sources mix into it.
            for (int n = 0; n < count; n++)
            {
                _data[n] += _gain * data[n];
            }
        }

        public double[] Read(int count)
        {
            return _data;
        }
    }
}
