/*
 * Shared test helpers. String builders produce plugin, config and connection XAML, and WriteFiles
 * lays out a synth file, a music file and a 100-sample loop in a fresh temp folder. Render runs
 * MusicEngine on those files and reads back output.raw. Sample helpers split channels, measure
 * peaks and compare output against expected values, while Host records progress and can stop a
 * render after a set number of beats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using Zalvatia.Core.MusicLib;

namespace Zalvatia.Tests
{
    class Host : IMusicEngineHost
    {
        public List<string> Progress = new List<string>();
        /// <summary>
        /// int.MaxValue means never stop.
        /// </summary>
        public int StopAfter = int.MaxValue;

        public bool ShouldContinue()
        {
            // MusicEngine asks this before each beat, so StopAfter = 1 lets exactly one beat
            // render.
            return Progress.Count < StopAfter;
        }

        public void LogProgress(int progress, int total)
        {
            Progress.Add(progress + " of " + total);
        }

        public void LogMessage(IMusicEngine source, TraceLevel severity, string message)
        {
        }
    }

    /// <summary>
    /// Writes a synth file, a music file and a 16-bit loop into a new folder, renders them
    /// through MusicEngine and reads back what DiskSend wrote.
    /// </summary>
    static class Song
    {
        public const int Rate = 1000;
        public const int Tick = 250; // samples per tick at the default 60 bpm and 4 ticks per beat
        public const string Project = "Tempo='60' TicksPerBeat='4' Beats='2'";
        public static readonly double[] Loop = new double[100];
        public static readonly double Mix = Math.Sqrt(0.5); // Splicer's level on each channel at the default pan

        static Song()
        {
            for (int i = 0; i < Loop.Length; i++)
            {
                // Values run from −50 × 328 / 32768 ≈ −0.5005 at index 0 up to 49 × 328 / 32768 ≈
                // 0.4905 at index 99.
                Loop[i] = (i - 50) * 328 / 32768.0; // exact in 16 bits
            }
        }

        public static string Config(string name, string value)
        {
            return string.Format("<ConfigItem Name='{0}' Value='{1}' />", name, value);
        }

        public static string Plugin(int num, string type, int majorOrder, int minorOrder, params string[] config)
        {
            return string.Format("<PluginInfo Num='{0}' TypeName='Zalvatia.Native.Plugins.{1}, Zalvatia.Native.Plugins' MajorOrder='{2}' MinorOrder='{3}'><PluginInfo.Configuration>{4}</PluginInfo.Configuration></PluginInfo>",
                num, type, majorOrder, minorOrder, string.Join("", config));
        }

        public static string Splicer(int num, params string[] config)
        {
            // The Splicer's major order is its number, and {dir} is filled in with the loop folder
            // by WriteFiles. Its 0.0001 s attack and release last a tenth of a sample at Rate, so
            // notes start and stop within a sample or two.
            return Plugin(num, "Instruments.Splicer", num, 0, Config("LoopDir", "{dir}"), "<ConfigItem Name='LoopList'><ConfigItem Value='loop.raw' /></ConfigItem>",
                Config("LoopSampleRate", Rate.ToString()), Config("LoopLength", Loop.Length.ToString()), Config("AttackTime", "0.0001"), Config("ReleaseTime", "0.0001"), string.Join("", config));
        }

        public static string DiskSend(int num, int channels)
        {
            // The major order is the number too, so DiskSend 9 sorts after plugins 1 and 2.
            return Plugin(num, "Sends.DiskSend", num, 0, Config("ChannelCount", channels.ToString()));
        }

        public static string Connect(int source, int sourceChannel, int target, int targetChannel)
        {
            return string.Format("<Connection SourceItemNum='{0}' TargetItemNum='{1}'><RouteInfo SourceChannel='{2}' TargetChannel='{3}' /></Connection>",
                source, target, sourceChannel, targetChannel);
        }

        public static string WriteFiles(string plugins, string connections, string tracks, string project = Project)
        {
            // A new GUID-named folder per call keeps the files of each test apart.
            string dir = Path.Combine(Path.GetTempPath(), "zalvatia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            var loop = new byte[2 * Loop.Length];
            for (int i = 0; i < Loop.Length; i++)
            {
                // Multiplying by 32768 gives back (i − 50) × 328 exactly, a value from −16400 to
                // 16072 that fits a short.
                BitConverter.GetBytes((short)(Loop[i] * 32768)).CopyTo(loop, 2 * i);
            }
            File.WriteAllBytes(Path.Combine(dir, "loop.raw"), loop);

            File.WriteAllText(Path.Combine(dir, "synth.xaml"),
                "<SynthProject xmlns='clr-namespace:Zalvatia.Core.SynthLib.Model;assembly=Zalvatia.Core.SynthLib'><SynthProject.Plugins>"
                + plugins.Replace("{dir}", dir) + "</SynthProject.Plugins><SynthProject.Connections>" + connections + "</SynthProject.Connections></SynthProject>");
            // Declares the d and m prefixes that track strings use; SynthFile is a bare name,
            // which MusicEngine resolves against this folder.
            File.WriteAllText(Path.Combine(dir, "song.xaml"),
                "<MusicProject xmlns='clr-namespace:Zalvatia.Core.MusicLib.Model;assembly=Zalvatia.Core.SynthLib'"
                + " xmlns:d='clr-namespace:Zalvatia.Contracts.Directives;assembly=Zalvatia.Contracts.Directives'"
                + " xmlns:m='clr-namespace:Zalvatia.Contracts.Modifiers;assembly=Zalvatia.Contracts.Directives'"
                + " SynthFile='synth.xaml' " + project + ">" + tracks + "</MusicProject>");
            return dir;
        }

        public static short[] ReadOutput(string dir)
        {
            var bytes = File.ReadAllBytes(Path.Combine(dir, "output.raw"));
            var samples = new short[bytes.Length / 2];
            // Reinterprets pairs of bytes as 16-bit samples in the machine's byte order.
            Buffer.BlockCopy(bytes, 0, samples, 0, bytes.Length);
            return samples;
        }

        /// <summary>
        /// Renders the whole music file as Zalvatia.exe does and returns DiskSend's samples
        /// </summary>
        public static short[] Render(string plugins, string connections, string tracks, string project = Project)
        {
            string dir = WriteFiles(plugins, connections, tracks, project);
            // Loaded and rendered through the IMusicEngine interface, over all of the project's
            // beats.
            IMusicEngine engine = new MusicEngine(new Host(), Rate);
            engine.Load(new FileInfo(Path.Combine(dir, "song.xaml")));
            engine.Render();
            return ReadOutput(dir);
        }

        /// <summary>
        /// A Splicer (1) into a mono DiskSend (9), playing the given tracks
        /// </summary>
        public static short[] RenderSplicer(string tracks, string project = Project)
        {
            return Render(Splicer(1) + DiskSend(9, 1), Connect(1, 0, 9, 0), tracks, project);
        }

        public static short[] Channel(short[] stereo, int channel)
        {
            var samples = new short[stereo.Length / 2];
            for (int i = 0; i < samples.Length; i++)
            {
                // In interleaved frames, channel 0 sits at even indices and channel 1 at odd ones.
                samples[i] = stereo[2 * i + channel];
            }
            return samples;
        }

        public static short Expected(double value)
        {
            // Clamps to [−1, 1], scales by 32767.5 and truncates toward zero: 1.0 gives 32767,
            // −1.0 gives −32767 and 0.5 gives 16383.
            return (short)(32767.5 * Math.Max(-1.0, Math.Min(1.0, value)));
        }

        /// <summary>
        /// Asserts that samples start to end (of every stride) are the expected values, to the last bit
        /// </summary>
        public static void AssertLoop(short[] output, int start, int end, int stride, Func<int, double> expected)
        {
            for (int i = start; i < end; i++)
            {
                // A difference of one step either way is allowed for rounding; with stride 2 this
                // checks channel 0 of interleaved stereo.
                Assert.InRange(output[stride * i] - Expected(expected(i)), -1, 1);
            }
        }

        /// <summary>
        /// Runs the action with the named culture as the thread's culture, as on a machine of that locale
        /// </summary>
        public static void InCulture(string name, Action action)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                // Restored even when the action's assertion throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        public static double Peak(short[] samples, int from, int to)
        {
            int peak = 0;
            for (int i = from; i < to; i++)
            {
                // Widening to int first matters, because Math.Abs of short.MinValue throws
                // OverflowException.
                peak = Math.Max(peak, Math.Abs((int)samples[i]));
            }
            // Scaled so that 32767 reads as 1.0; an empty range gives 0.
            return peak / 32767.0;
        }
    }
}
