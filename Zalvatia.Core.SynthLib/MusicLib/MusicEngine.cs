/*
 * Plays a music project through a synth engine, and Load must run before Render. Load reads the
 * project, rewrites each track's directives through that track's modifiers, and loads the synth
 * file that the project names from the music file's folder. Render walks the beat range tick by
 * tick: every directive gets each tick and a target, then the synth processes as many samples as
 * that tick lasts at the current tempo. Directives can change that tempo mid-render through
 * SetTempo. As the synth's host, the engine forwards log messages and supplies the output folder
 * and the current tempo.
 */
using System.Diagnostics;
using System.IO;
using System.Xaml;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib.Model;
using Zalvatia.Core.SynthLib;

namespace Zalvatia.Core.MusicLib
{
    public interface IDirective
    {
        void Execute(ICommandTarget target, int tick);
    }

    public interface IModifier
    {
        IDirective Modify(IDirective input);
    }

    public interface IMusicEngine : ICommandTarget
    {
        void Load(FileInfo musicFile);
        void Render();
        void Render(int startBeat, int endBeat);
        void SetTempo(double tempo);
    }

    public interface IMusicEngineHost
    {
        bool ShouldContinue();
        void LogProgress(int progress, int total);
        void LogMessage(IMusicEngine source, TraceLevel severity, string message);
    }

    public class MusicEngine : IMusicEngine, ISynthEngineHost
    {
        private IMusicEngineHost _host;
        private int _sampleRate = 48000;

        private FileInfo _musicFile = null;
        private MusicProject _project = null;
        private ISynthEngine _synth = null;
        private double _tempo;

        public MusicEngine(IMusicEngineHost host, int sampleRate)
        {
            _host = host;
            _sampleRate = sampleRate;
        }

        public void Load(FileInfo musicFile)
        {
            _musicFile = musicFile;
            // Only types in MusicProject's namespace, or types that implement IDirective or
            // IModifier, may be created; any other element makes XamlLoader throw.
            _project = XamlLoader.Load(musicFile.FullName, t => t.Namespace == typeof(MusicProject).Namespace
                || typeof(IDirective).IsAssignableFrom(t) || typeof(IModifier).IsAssignableFrom(t)) as MusicProject;
            _tempo = _project.Tempo;

            // Each directive of a track passes through the track's modifiers in order
            foreach (var track in _project.Tracks)
            {
                foreach (var modifier in track.Modifiers)
                {
                    // With modifiers A then B, each directive ends up as B.Modify(A.Modify(d)),
                    // replaced in place in the list.
                    for (int i = 0; i < track.Directives.Count; i++)
                    {
                        track.Directives[i] = modifier.Modify(track.Directives[i]);
                    }
                }
            }

            _synth = new SynthEngine(this, _sampleRate);
            _synth.Load(new FileInfo(Path.Combine(musicFile.DirectoryName, _project.SynthFile)));
        }

        public void Render()
        {
            Render(0, _project.Beats);
        }

        public void Render(int startBeat, int endBeat)
        {
            double samples = 0.0;

            // Each render starts at the project's tempo, not where the last one left it
            _tempo = _project.Tempo;
            _synth.Open();
            // ShouldContinue is asked only before each beat, so a stop takes effect at a beat
            // boundary and a beat once started is finished.
            for (int beat = startBeat; beat < endBeat && _host.ShouldContinue(); beat++)
            {
                for (int i = 0; i < _project.TicksPerBeat; i++)
                {
                    // Ticks count from the project's start, so Render(1, 3) with 4 ticks per beat
                    // passes ticks 4 to 11, just as a full render would.
                    int tick = beat * _project.TicksPerBeat + i;
                    foreach (var track in _project.Tracks)
                    {
                        foreach (var directive in track.Directives)
                        {
                            if (track.PluginNum.HasValue)
                            {
                                directive.Execute(_synth.GetPlugin(track.PluginNum.Value), tick);
                            }
                            else
                            {
                                // A directive on a track with no plugin is offered both the engine
                                // and the synth in turn, so it can act on either one.
                                directive.Execute(this, tick);
                                directive.Execute(_synth, tick);
                            }
                        }
                    }

                    // Carry the fraction of a sample on so that the length does not drift
                    samples += _sampleRate * 60.0 / (_tempo * _project.TicksPerBeat);
                    // At 1000 samples per second, 105 bpm and 4 ticks per beat, a tick is 142.857
                    // samples: 142 are processed and 0.857 carries into the next tick.
                    int count = (int)samples;
                    samples -= count;
                    _synth.Process(count);
                }
                // Progress counts beats within this range, so Render(1, 3) logs 1 of 2, then 2 of
                // 2.
                _host.LogProgress(beat - startBeat + 1, endBeat - startBeat);
            }
            _synth.Close();
        }

        public void SetTempo(double tempo)
        {
            _tempo = tempo;
        }

        public void LogMessage(ISynthEngine source, TraceLevel severity, string message)
        {
            _host.LogMessage(this, severity, message);
        }

        public DirectoryInfo GetOutputPath()
        {
            return _musicFile.Directory;
        }

        public double GetTempo()
        {
            return _tempo;
        }
    }
}
