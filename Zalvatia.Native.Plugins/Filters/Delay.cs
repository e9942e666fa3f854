/*
 * Feedback delay line. Open sizes a circular buffer from the delay time. Each Process block then
 * reads an interpolated tap a fixed distance behind the write position, writes input plus that tap
 * back into the buffer, and outputs a wet/dry mix. The delay setters only change _delayTime, so
 * Open must run after them for the new delay to take effect.
 */
using Zalvatia.Core.PluginLib;
using Zalvatia.Native.PluginBase;

namespace Zalvatia.Native.Plugins.Filters
{
    public class Delay : Filter
    {
        double _secsPerBeat = .5;
        double _delayInBeats = .75;
        double _delayInSecs = 0;
        double _delayTime = 0.5;
        double _feedback = .5;

        double _delaySamps;
        int _delayBufferSize;
        double[] _delayBuffer;
        int _inPos;
        double _outPos;

        public Delay(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate)
        {
            // Seconds per beat from the host tempo at construction, e.g. 120 gives 0.5; later
            // tempo changes are not read.
            _secsPerBeat = 60.0 / host.GetTempo();
        }

        public double DelayInBeats { get { return _delayInBeats; } set { _delayInBeats = value; recalcDelayTime(); } }

        public double DelayInSeconds { get { return _delayInSecs; } set { _delayInSecs = value; recalcDelayTime(); } }

        public double Feedback { get { return _feedback; } set { _feedback = value; } }

        public override void Open()
        {
            _delaySamps = _sampleRate * _delayTime;
            // At 44100 Hz and 0.5 s, _delaySamps is 22050 and the buffer holds 27562 entries; 8192
            // is the floor for short delays.
            _delayBufferSize = System.Math.Max((int)(1.25 * _delaySamps), 8192);
            _delayBuffer = new double[_delayBufferSize];
            // The write position starts mid-buffer, and the read position sits _delaySamps behind
            // it, e.g. 13781 - 22050 wraps to 19293.
            _inPos = _delayBufferSize / 2;
            updateOutPos();
        }

        public override void Process(int count)
        {
            double[] bufferIn = GetInputBuffer(0).Read(count);

            for (int i = 0; i < count; i++)
            {
                // The tap is already multiplied by _feedback, so the wet signal on output is
                // scaled by it too.
                var sampleDelayed = _feedback * readBufferVal(i); // tap
                var sampleInput = bufferIn[i] + sampleDelayed; // sum with feedback

                bufferIn[i] = _wetMix * sampleDelayed + _dryMix * bufferIn[i];

                int delayPos = _inPos + i;
                if (delayPos >= _delayBufferSize)
                {
                    delayPos %= _delayBufferSize;
                }
                _delayBuffer[delayPos] = sampleInput;
            }

            _inPos = (_inPos + count) % _delayBufferSize;
            updateOutPos();

            GetOutputBuffer(0).Write(bufferIn, count);
        }

        public override void Close()
        {
        }

        private void recalcDelayTime()
        {
            // Beats and seconds add, e.g. 0.75 beats at 0.5 s per beat plus 0.1 s gives 0.475 s.
            _delayTime = _secsPerBeat * _delayInBeats + _delayInSecs;
        }

        private void updateOutPos()
        {
            _outPos = _inPos - _delaySamps;
            while (_outPos < 0)
            {
                _outPos += _delayBufferSize;
            }
        }

        private double readBufferVal(int i)
        {
            var pos = _outPos + i;
            var posInt0 = (int)pos;
            var posInt1 = posInt0 + 1;
            var posFrac = pos - posInt0;

            while (posInt0 >= _delayBufferSize) { posInt0 -= _delayBufferSize; }
            while (posInt1 >= _delayBufferSize) { posInt1 -= _delayBufferSize; }

            var valInt0 = _delayBuffer[posInt0];
            var valInt1 = _delayBuffer[posInt1];

            // Linear interpolation between neighbours, e.g. position 10.25 gives 0.75 of entry 10
            // plus 0.25 of entry 11; entry 0 follows the last entry.
            return posFrac * valInt1 + (1.0 - posFrac) * valInt0;
        }
    }
}
