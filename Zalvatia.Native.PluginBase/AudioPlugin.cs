/*
 * Base types for plugins that make sound: polyphonic instruments built from per-note voices,
 * filters with dry and wet mix levels, and a map from channel numbers to buffers that both share.
 * An instrument creates a voice for a slot the first time that slot gets a note-on, and later
 * note, setting and control messages for that slot go to the same voice. Each Process call sums
 * every created voice, sample by sample, into left and right scratch arrays and writes them to
 * output channels 0 and 1. A channel with no assigned buffer resolves to a shared buffer that
 * ignores writes.
 */
using System;
using System.Collections.Generic;
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;
using Zalvatia.Contracts.PluginTypes;

namespace Zalvatia.Native.PluginBase
{
    /// <summary>
    /// Per-note synthesis state. NoteOn turns the pitch into a frequency and sets the attack flag,
    /// and NoteOff swaps it for the release flag; subclasses read these fields in Sample to build
    /// each frame.
    /// </summary>
    public abstract class Voice
    {
        #region Fields

        protected double _sound;
        protected double _pitch;
        protected double _freqOrd;
        protected double _freqAng;
        protected double _velocity;

        protected bool _attacking;
        protected bool _releasing;

        #endregion

        #region Properties

        protected double _dt = 2.08333333333333E-05;
        protected double _attRate = 10.0;
        protected double _relRate = 1.0;
        protected double _dist = 1.0;
               
        #endregion       

        #region Constructors

        protected Voice(double dt, double attRate, double relRate, double dist)
        {
            _dt = dt;
            _attRate = attRate;
            _relRate = relRate;
            _dist = dist;            
        }

        #endregion

        #region Methods
        /// <summary>
        /// Each call returns one output frame. Instrument.Process reads elements 0 and 1 as left
        /// and right, so an implementation must return at least two values.
        /// </summary>
        public abstract double[] Sample();

        public virtual void NoteOn(double sound, double pitch, double velocity)
        {
            _sound = sound;
            _pitch = pitch;
            // Pitch is in semitones and 45 gives 110 Hz. Pitch 57 gives 110 * 2^1 = 220 Hz, and
            // the default pitch 60 used by Instrument gives about 261.6 Hz.
            _freqOrd = 110.0 * Math.Pow(2.0, (_pitch - 45) / 12.0);
            _freqAng = Utilities.TwoPi * _freqOrd;
            _velocity = velocity;

            _attacking = true;
            _releasing = false;
        }

        public virtual void NoteOff()
        {
            _attacking = false;
            _releasing = true;
        }

        public virtual void NoteSetting(string name, string value)
        { }

        public virtual void NoteControl(string name, double value)
        { }

        #endregion
    }

    public abstract class AudioPlugin : AudioPluginBase, IAudioPlugin
    {
        protected AudioPlugin(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate)
        { }
        
        #region Fields

        /// <summary>
        /// Buffers keyed by channel number; assigning a channel again replaces its earlier buffer.
        /// </summary>
        private Dictionary<int, IAudioBuffer> _outputBuffers = new Dictionary<int, IAudioBuffer>();
        private Dictionary<int, IAudioBuffer> _inputBuffers = new Dictionary<int, IAudioBuffer>();

        /// <summary>
        /// One instance is shared by every plugin and returned for any unassigned channel, so
        /// buffer lookups never yield null.
        /// </summary>
        private static NullBuffer NullBuffer = new NullBuffer();
        #endregion

        /// <summary>
        /// Items whose name matches no property are skipped. A non-empty scalar value takes
        /// precedence over child items. If an item has neither, or the property setter reports
        /// failure, the item goes to the protected Configure overload instead.
        /// </summary>
        public override void Configure(List<IConfigItem> configuration)
        {
            foreach (var item in configuration)
            {
                string itemName = item.GetName();
                if (this.HasProperty(itemName))
                {
                    bool valueSet = false;                    
                    var childItems = item.GetChildItems();
                    var scalarValue = item.GetValue();
                    if (!string.IsNullOrEmpty(scalarValue))
                    {
                        valueSet = this.SetPropertyValue(itemName, scalarValue);
                    }
                    else if (childItems != null && childItems.Count > 0)
                    {
                        valueSet = this.SetPropertyValue(itemName, childItems);
                    }
                    if (!valueSet)
                    {
                        // if value not set, give derived classes a chance to handle it
                        this.Configure(item);
                    }
                }
            }
        }

        protected virtual void Configure(IConfigItem item)
        { }

        public override void SetPluginSetting(string key, string value)
        {
            this.SetPropertyValue(key, value);
        }

        public override void SetPluginControl(string key, double value)
        {
            this.SetPropertyValue(key, value);
        }
        
        public IAudioBuffer GetOutputBuffer(int channelNum)
        {
            if (!_outputBuffers.ContainsKey(channelNum))
            {
                return NullBuffer;
            }
            return _outputBuffers[channelNum];         
        }
        public IAudioBuffer GetInputBuffer(int channelNum)
        {
            if (!_inputBuffers.ContainsKey(channelNum))
            {
                return NullBuffer;
            }
            return _inputBuffers[channelNum];
        }
        public void AssignOutputBuffer(int channelNum, IAudioBuffer buffer)
        {
            _outputBuffers[channelNum] = buffer;
        }
        public void AssignInputBuffer(int channelNum, IAudioBuffer buffer)
        {
            _inputBuffers[channelNum] = buffer;
        }
    }

    public abstract class Filter : AudioPlugin, IFilter
    {
        protected Filter(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate)
        { }
        
        #region Fields

        /// <summary>
        /// Both mixes start at the same level. The DryMix/WetMix properties and the Set methods
        /// write the same fields, so either path can be used.
        /// </summary>
        protected double _dryMix = 0.707;
        protected double _wetMix = 0.707;

        #endregion

        #region Properties

        public double DryMix
        {
            get { return _dryMix; }
            set { _dryMix = value; }
        }
        public double WetMix
        {
            get { return _wetMix; }
            set { _wetMix = value; }
        }

        #endregion

        #region Methods

        public void SetDryMix(double mix)
        {
            _dryMix = mix;
        }
        public void SetWetMix(double mix)
        {
            _wetMix = mix;
        }

        #endregion
    }

    /// <summary>
    /// T is the voice type. voiceCount fixes the number of slots, and CreateVoice supplies a new
    /// voice whenever an empty slot first gets a note-on.
    /// </summary>
    public abstract class Instrument<T> : AudioPlugin, IInstrument where T : Voice
    {
        #region Constructors

        protected Instrument(IAudioPluginHost host, int sampleRate, int voiceCount)
            : base(host, sampleRate)
        {
            // The scratch arrays start at _buffLen (100) samples and are replaced only when
            // Process asks for more.
            _buffs[0] = new double[_buffLen];
            _buffs[1] = new double[_buffLen];

            _vc = voiceCount;
            _voiceList = new List<T>();
            _voiceArray = new T[_vc];

            AttackTime = 0.125;
            ReleaseTime = 0.5;
            Distortion = 1.0;
        }

        #endregion

        #region Fields

        /// <summary>
        /// _voiceArray maps a slot number to its voice for routing messages, while _voiceList holds
        /// the same voices in creation order for iteration in Process. Voices are added to both and
        /// never removed here.
        /// </summary>
        protected T[] _voiceArray;
        protected List<T> _voiceList;

        public abstract T CreateVoice();
        #endregion

        #region Properties

        protected int _buffLen = 100;
        protected double[][] _buffs = new double[2][];
        protected int _vc = 1;

        #endregion       
 
        #region Properties
        public double AttackTime
        {
            get;
            set;
        }
        public double ReleaseTime
        {
            get;
            set;
        }
        public double Distortion
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public void SendVoiceNoteOn(int voiceNum, double? sound, double? pitch, double? velocity)
        {
            if (voiceNum >= 0 && voiceNum < _vc)
            {
                if (_voiceArray[voiceNum] == null)
                {
                    _voiceArray[voiceNum] = CreateVoice();
                    _voiceList.Add(_voiceArray[voiceNum]);
                }
                // Missing arguments default to sound 0, pitch 60 and velocity 1.
                _voiceArray[voiceNum].NoteOn(sound ?? 0.0, pitch ?? 60.0, velocity ?? 1.0);
            }
        }
        public void SendVoiceNoteOff(int voiceNum)
        {
            // Messages to a slot that never got a note-on are dropped, because no voice exists for
            // it yet.
            if (voiceNum >= 0 && voiceNum < _vc && _voiceArray[voiceNum] != null)
            {
                _voiceArray[voiceNum].NoteOff();
            }
        }
        public void SetVoiceSetting(int voiceNum, string key, string value)
        {
            if (voiceNum >= 0 && voiceNum < _vc && _voiceArray[voiceNum] != null)
            {
                _voiceArray[voiceNum].NoteSetting(key, value);
            }
        }
        public void SetVoiceControl(int voiceNum, string key, double value)
        {
            if (voiceNum >= 0 && voiceNum < _vc && _voiceArray[voiceNum] != null)
            {
                _voiceArray[voiceNum].NoteControl(key, value);
            }
        }

        public override void Open()
        { }        

        public override void Process(int count)
        {
            // The arrays only grow. A request for 256 samples after 100 replaces both with
            // 256-element arrays, and later smaller requests reuse them; only the first count
            // entries are written.
            if (count > _buffLen)
            {
                _buffs[0] = new double[count];
                _buffs[1] = new double[count];

                _buffLen = count;
            }           

            double[] s = null;
            for (int i = 0; i < count; i++)
            {
                double leftSound = 0.0;
                double rightSound = 0.0;

                // Every voice ever created is sampled, whether it is attacking, releasing or
                // neither. With no voices, both sides of the frame are 0.
                for (int v = 0, vl = _voiceList.Count; v < vl; v++)
                {
                    var voice = _voiceList[v];
                    s = voice.Sample();
                    leftSound += s[0];
                    rightSound += s[1];
                }

                _buffs[0][i] = leftSound;
                _buffs[1][i] = rightSound;
            }

            // Channel 0 gets the left mix and channel 1 the right. If either channel is
            // unassigned, the NullBuffer drops that data.
            GetOutputBuffer(0).Write(_buffs[0], count);
            GetOutputBuffer(1).Write(_buffs[1], count);
        }

        public override void Close()
        { }

        #endregion
    }

    /// <summary>
    /// Ignores Write and SetGain. Read hands back one internal array that grows when a larger count
    /// is asked for, so its length can exceed count and every caller shares the same array.
    /// </summary>
    public class NullBuffer : IAudioBuffer
    {
        public void SetGain(double gain)
        {

        }

        public void Write(double[] data, int count)
        {

        }

        public double[] Read(int count)
        {
            if (count > _data.Length)
            {
                _data = new double[count];
            }

            return _data;
        }

        #region Fields

        private double[] _data = new double[0];

        #endregion
    }
}
