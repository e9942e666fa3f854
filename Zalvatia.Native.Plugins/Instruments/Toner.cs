/*
 * Additive oscillator instrument. Each voice builds one oscillator per configured part, in two
 * parallel sets whose summed outputs form the left and right channels. Each part reads its
 * oscillator type, waveform, detune and amplitude from a config item, or falls back to a default
 * waveform. On each Sample call the voice sums the parts, applies distortion and a velocity-scaled
 * squared level, and then steps a linear attack/release envelope. PartConfigs must be set before
 * CreateVoice, which passes it to each new voice.
 */
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;
using Zalvatia.Native.PluginBase;
using Zalvatia.Native.PluginBase.Oscillators;
using Zalvatia.Native.PluginBase.Waveforms;
using System.Collections.Generic;
using System.Globalization;

namespace Zalvatia.Native.Plugins.Instruments
{
    public class Toner : Instrument<Toner.TonerVoice>
    {
        public List<IConfigItem> PartConfigs { get; set; }

        public Toner(IAudioPluginHost host, int sampleRate)
            : base(host, sampleRate, 10)
        {
        }

        public override TonerVoice CreateVoice()
        {
            return new TonerVoice(_sampleTime, 1.0 / AttackTime, 1.0 / ReleaseTime, Distortion, PartConfigs);
        }

        public class TonerVoice : Voice
        {
            int _numParts;

            double _level;
            /// <summary>
            /// The first index selects the output channel and the second the part; both sets are
            /// built from the same configs.
            /// </summary>
            TonerVoicePart[/*seq*/][/*part*/] _parts = new TonerVoicePart[2][];
            double[] _sample = new double[2];

            internal TonerVoice(double dt, double attRate, double relRate, double dist, List<IConfigItem> partConfigs)
                : base(dt, attRate, relRate, dist)
            {
                // A missing or empty config list still yields one default part per channel, so
                // Sample always has at least one oscillator.
                if (partConfigs != null && partConfigs.Count > 0)
                {
                    _numParts = partConfigs.Count;
                    _parts[0] = new TonerVoicePart[_numParts];
                    _parts[1] = new TonerVoicePart[_numParts];
                    for (int p = 0; p < _numParts; p++)
                    {
                        _parts[0][p] = new TonerVoicePart(dt, partConfigs[p]);
                        // Separate instances with their own random value from Utilities.Random, so
                        // the two channels can differ even with identical configs.
                        _parts[1][p] = new TonerVoicePart(dt, partConfigs[p]);
                    }
                }
                else
                {
                    _numParts = 1;
                    _parts[0] = new TonerVoicePart[1];
                    _parts[1] = new TonerVoicePart[1];
                    _parts[0][0] = new TonerVoicePart(dt, null);
                    _parts[1][0] = new TonerVoicePart(dt, null);
                }
            }

            public override void NoteOn(double sound, double pitch, double velocity)
            {
                base.NoteOn(sound, pitch, velocity);

                for (int p = 0; p < _numParts; p++)
                {
                    // Both channel sets get the same frequency, which the base NoteOn leaves in
                    // _freqOrd.
                    _parts[0][p].NoteOn(_freqOrd);
                    _parts[1][p].NoteOn(_freqOrd);
                }
            }

            public override void NoteOff()
            {
                base.NoteOff();
                for (int p = 0; p < _numParts; p++)
                {
                    _parts[0][p].NoteOff();
                    _parts[1][p].NoteOff();
                }
            }

            public override double[] Sample()
            {
                double sample0 = 0;
                double sample1 = 0;
                // Parts are summed without scaling, so several parts at amplitude 1 can exceed the
                // range of one.
                for (int p = 0; p < _numParts; p++)
                {
                    sample0 += _parts[0][p].Sample();
                    sample1 += _parts[1][p].Sample();
                }

                if (_dist != 1.0)
                {
                    // The same sign-preserving power shaping as the Distortion filter, skipped
                    // when the exponent is 1, where it would change nothing.
                    sample0 = sample0 < 0 ? -System.Math.Pow(-sample0, _dist) : System.Math.Pow(sample0, _dist);
                    sample1 = sample1 < 0 ? -System.Math.Pow(-sample1, _dist) : System.Math.Pow(sample1, _dist);
                }
                // The level is squared before this step's envelope update, as in the Splicer
                // voice.
                sample0 *= _velocity * _level * _level;
                sample1 *= _velocity * _level * _level;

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
                    // Unlike the Splicer voice, the oscillators keep running after release reaches
                    // zero; only the level holds them silent.
                    _level -= _dt * _relRate;
                    if (_level < 0.0)
                    {
                        _level = 0.0;
                        _releasing = false;
                    }
                }

                _sample[0] = sample0;
                _sample[1] = sample1;
                // The same array is returned on every call, so callers must read it before the
                // next call.
                return _sample;
            }

            private class TonerVoicePart
            {
                Oscillator _oscillator;

                public TonerVoicePart(double dt, IConfigItem config)
                {
                    string oscDetune = "1.0";
                    string oscAmp = "1.0";
                    string oscType = "Waveform";
                    string waveformType = "Basic";
                    // The default Params list has five comma-separated values: an integer followed
                    // by four doubles for BuildFourierBasicWaveform.
                    string waveformArgs = "256,2.0,0.0,0.0,0.0";

                    if (config != null)
                    {
                        // Only the child names OscType, WaveformArgs, Detune and Amp are read;
                        // other children are ignored, and a name seen twice keeps the later value.
                        foreach (var childItem in config.GetChildItems())
                        {
                            var childName = childItem.GetName();
                            if (childName == "OscType")
                            {
                                oscType = childItem.GetValue();
                            }
                            else if (childName == "WaveformArgs")
                            {
                                foreach (var childChildItem in childItem.GetChildItems())
                                {
                                    var childChildName = childChildItem.GetName();
                                    if (childChildName == "Type")
                                    {
                                        waveformType = childChildItem.GetValue();
                                    }
                                    else if (childChildName == "Params")
                                    {
                                        waveformArgs = childChildItem.GetValue();
                                    }
                                }
                            }
                            else if (childName == "Detune")
                            {
                                oscDetune = childItem.GetValue();
                            }
                            else if (childName == "Amp")
                            {
                                oscAmp = childItem.GetValue();
                            }
                        }
                    }

                    if (oscType == "Waveform")
                    {
                        // Params is split on commas and parsed with the invariant culture, so
                        // decimals must use a dot whatever the machine locale.
                        string[] waveformArgVals = waveformArgs.Split(',');
                        double[] waveformSamples = null;
                        if (waveformType == "Basic")
                        {
                            waveformSamples = Utilities.BuildFourierBasicWaveform(int.Parse(waveformArgVals[0]), double.Parse(waveformArgVals[1], CultureInfo.InvariantCulture), double.Parse(waveformArgVals[2], CultureInfo.InvariantCulture), double.Parse(waveformArgVals[3], CultureInfo.InvariantCulture), double.Parse(waveformArgVals[4], CultureInfo.InvariantCulture));
                        }
                        else if (waveformType == "Noise")
                        {
                            // For the Noise waveform only the first parameter is used.
                            waveformSamples = Utilities.BuildFourierNoiseWaveform(int.Parse(waveformArgVals[0]), null);
                        }
                        Waveform waveform = new DataTableWaveform(waveformSamples);
                        // The waveform table is wrapped in an oscillator stepping at dt, with a
                        // random value from Utilities.Random as its third argument.
                        _oscillator = new WaveformOscillator(dt, waveform, Utilities.Random.NextDouble());
                    }
                    else if (oscType == "Noise")
                    {
                        _oscillator = new NoiseOscillator(dt, null, Utilities.Random.NextDouble());
                    }

                    // Detune and Amp default to 1.0 and are applied once here, before any NoteOn
                    // sets the frequency.
                    _oscillator.ModulateFrequency(double.Parse(oscDetune, CultureInfo.InvariantCulture));
                    _oscillator.ModulateAmplitude(double.Parse(oscAmp, CultureInfo.InvariantCulture));
                }

                public void NoteOn(double freq)
                {
                    _oscillator.SetFrequency(freq);
                }

                public void NoteOff()
                {
                }

                public double Sample()
                {
                    return _oscillator.Sample();
                }
            }
        }
    }
}
