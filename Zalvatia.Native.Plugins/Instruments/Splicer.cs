/*
 * Sample-loop instrument. Configure collects the loop file names, Open loads each file into a
 * shared SplicerBufferArray, and CreateVoice hands that array to every voice. A note's sound value
 * selects the loop and its start point, and its pitch sets the playback speed. Per-note controls
 * set pan and a repeat region. Each voice returns a stereo frame per Sample call, shaped by
 * distortion and a linear attack/release level. The LoopList and loop properties must be set
 * before Open and CreateVoice, which both read them.
 */
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;
using Zalvatia.Native.PluginBase;
using System.IO;

namespace Zalvatia.Native.Plugins.Instruments
{
    public class Splicer : Instrument<Splicer.SplicerVoice>
    {
        /// <summary>
        /// Shared by all voices, which only read from it after Open has loaded it.
        /// </summary>
        SplicerBufferArray _buffers = new SplicerBufferArray();

        public Splicer(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate, 10)
        {
            this.LoopChannel = 0;
            this.LoopChannelCount = 1;
            this.LoopSkipBytes = 0;
            this.NormalPitch = 60;
            this.DefaultPan = 0.5;
        }

        public string LoopDir { get; set; }

        public string[] LoopList { get; set; }

        public int LoopSampleRate { get; set; }

        public int LoopChannel { get; set; }

        public int LoopChannelCount { get; set; }

        public int LoopSkipBytes { get; set; }

        public int LoopLength { get; set; }

        public double NormalPitch { get; set; }

        public double DefaultPan { get; set; }

        protected override void Configure(IConfigItem item)
        {
            if (item.GetName() == "LoopList")
            {
                var loopItems = item.GetChildItems();
                // One loop name per child item, in config order; that order is the loop number
                // used by NoteOn.
                this.LoopList = new string[loopItems.Count];
                for (int i = 0; i < loopItems.Count; i++)
                {
                    this.LoopList[i] = loopItems[i].GetValue();
                }
            }
        }

        public override void Open()
        {
            _buffers.Load(this.LoopDir, this.LoopList, this.LoopChannel, this.LoopChannelCount, this.LoopSkipBytes, this.LoopLength);
        }

        public override SplicerVoice CreateVoice()
        {
            // The loop-to-engine rate ratio keeps playback at the right speed, e.g. a 22050 Hz
            // loop in a 44100 Hz engine gives 0.5, so each output sample advances half a loop
            // sample.
            return new SplicerVoice(_sampleTime, 1.0 / AttackTime, 1.0 / ReleaseTime, Distortion, _buffers, this.LoopList.Length, (double)this.LoopSampleRate / _sampleRate, this.NormalPitch,
                this.DefaultPan);
        }

        public class SplicerVoice : Voice
        {
            SplicerBufferArray _buffers;
            int _loopCount;

            int _loopNum;
            double _loopPos;
            bool _rptSet;
            double _rptFrom;
            double _rptTo;
            double _rptFromIdx;
            double _rptToIdx;

            double _index;
            double _level;

            double _ratio = 1.0;
            double _normalPitch = 60.0;
            double _initPan = 0.5;
            double _speed = 1.0;
            double _pan = 0.5;
            double _mix0 = System.Math.Sqrt(0.5);
            double _mix1 = System.Math.Sqrt(0.5);

            double[] _sample = new double[2];

            internal SplicerVoice(double dt, double attRate, double relRate, double dist, SplicerBufferArray buffers, int loopCount, double ratio, double normalPitch, double initialPan)
                : base(dt, attRate, relRate, dist)
            {
                _buffers = buffers;
                _loopCount = loopCount;
                _ratio = ratio;
                _normalPitch = normalPitch;
                _initPan = initialPan;
            }

            public override void NoteOn(double sound, double pitch, double velocity)
            {
                base.NoteOn(sound, pitch, velocity);

                // The integer part of sound picks the loop, wrapped by the loop count, and the
                // fraction is the start point as a fraction of the loop, e.g. 5.25 with 4 loops
                // plays loop 1 from a quarter of the way in.
                _loopNum = (int)sound % _loopCount;
                _loopPos = sound % 1.0;
                _rptSet = false;
                // Pan resets to the instrument default on each note, with constant-power gains: at
                // 0.5 both are about 0.707, and the squares always sum to 1.
                _mix0 = System.Math.Sqrt(1.0 - _initPan);
                _mix1 = System.Math.Sqrt(_initPan);
                // Equal-tempered transposition relative to NormalPitch, e.g. pitch 72 against 60
                // with ratio 1 gives speed 2, playing twice as fast.
                _speed = _ratio * System.Math.Pow(2.0, (pitch - _normalPitch) / 12.0);
                _index = 0;
            }

            public override void NoteControl(string name, double value)
            {
                if (string.Compare(name, "pan", true) == 0)
                {
                    _pan = value;
                    _mix0 = System.Math.Sqrt(1.0 - _pan);
                    _mix1 = System.Math.Sqrt(_pan);
                }
                else if (string.Compare(name, "rptFrom", true) == 0)
                {
                    _rptSet = true;
                    _rptFrom = value;
                    // Repeat bounds come as loop fractions and are stored as index offsets from
                    // the note's start, e.g. length 1000, start 0.25, rptFrom 0.5 gives 250. Both
                    // use _loopNum and _loopPos, so they must follow NoteOn.
                    _rptFromIdx = (_rptFrom - _loopPos) * _buffers.GetLength(_loopNum);
                }
                else if (string.Compare(name, "rptTo", true) == 0)
                {
                    // Either bound turns repeating on; the bound not yet sent keeps its previous
                    // value.
                    _rptSet = true;
                    _rptTo = value;
                    _rptToIdx = (_rptTo - _loopPos) * _buffers.GetLength(_loopNum);
                }
            }

            public override void NoteOff()
            {
                base.NoteOff();
            }

            public override double[] Sample()
            {
                double sample = _buffers.Sample(_loopNum, _loopPos, _index);

                if (_dist != 1.0)
                {
                    sample = sample < 0 ? -System.Math.Pow(-sample, _dist) : System.Math.Pow(sample, _dist);
                }
                // The level is squared and applied before this step's envelope update, which gives
                // a curved fade from a linear ramp.
                sample *= _velocity * _level * _level;

                if (_attacking)
                {
                    _level += _dt * _attRate;
                    if (_level > 1.0)
                    {
                        _level = 1.0;
                        _attacking = false;
                    }
                }
                else if (_releasing)
                {
                    _level -= _dt * _relRate;
                    if (_level < 0.0)
                    {
                        _level = 0.0;
                        _releasing = false;
                        // Once release ends, the read position stops advancing, so the voice holds
                        // on silence.
                        _speed = 0;
                    }
                }

                _index += _speed;
                if (_rptSet)
                {
                    // Jumps back by the region's width, e.g. with bounds 250 and 500, index 500.5
                    // becomes 250.5.
                    if (_index >= _rptToIdx)
                    {
                        _index -= _rptToIdx - _rptFromIdx;
                    }
                }

                _sample[0] = _mix0 * sample;
                _sample[1] = _mix1 * sample;
                // The same array is returned on every call, so callers must read it before the
                // next call.
                return _sample;
            }
        }
    }

    class SplicerBufferArray
    {
        SplicerBuffer[] _buffers;
        int _count;

        public void Load(string dir, string[] files, int chan, int chanCount, int skipBytes, int length)
        {
            // Files load in list order, each with the same channel, skip and length settings.
            _count = files.Length;
            _buffers = new SplicerBuffer[_count];
            for (int i = 0; i < _count; i++)
            {
                var path = Path.Combine(dir, files[i]);
                var buffer = new SplicerBuffer();

                buffer.LoadSample(new FileInfo(path), chan, chanCount, skipBytes, length);
                _buffers[i] = buffer;
            }
        }

        public double GetLength(int loop)
        {
            return _buffers[loop].GetLength();
        }

        public double Sample(int loop, double start, double index)
        {
            return _buffers[loop].Sample(start, index);
        }
    }

    class SplicerBuffer : SampleBuffer
    {
        public void LoadSample(FileInfo fileinfo, int chan, int chanCount, int skipBytes, int length)
        {
            var floatSamples = Utilities.LoadSample(fileinfo, chan, chanCount, skipBytes, length);
            Load(floatSamples);
        }

        public double Sample(double start, double index)
        {
            // The start fraction becomes an absolute position, and positions past the end wrap,
            // e.g. length 1000, start 0.75, index 400 reads position 150.
            var pos = start * _length + index;
            if (pos >= _length) { pos %= _length; }

            return GetValue(pos);
        }
    }
}
