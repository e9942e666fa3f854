/*
 * Exercises MusicEngine end to end on a four-beat project at 60 bpm with 4 ticks per beat and a
 * change to 120 bpm at tick 8, the start of beat 2. The output goes to a mono DiskSend, so the
 * output length in samples measures rendered time. Other tests check that loading refuses a type
 * outside a project's allowed set, using Probe, and run Zalvatia.exe under mono to check its
 * usage, error and rendering output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zalvatia.Core.MusicLib;

namespace Zalvatia.Tests
{
    /// <summary>
    /// A type that no project may hold; it counts its instances
    /// </summary>
    public class Probe
    {
        /// <summary>
        /// Static, so it counts Probes made from either constructor anywhere in the test process.
        /// </summary>
        public static int Created;

        public Probe()
        {
            Created++;
        }

        public Probe(object host, int sampleRate)
        {
            Created++;
        }
    }

    public class MusicEngineTests
    {
        /// <summary>
        /// Plugin 1 holds one note from tick 0 to 15, and the second track switches to 120 bpm at
        /// tick 8.
        /// </summary>
        const string Tracks = "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='15' /></Track><Track><d:ChangeTempo Tick='8' Tempo='120' /></Track>";

        static string Write()
        {
            return Song.WriteFiles(Song.Splicer(1) + Song.DiskSend(9, 1), Song.Connect(1, 0, 9, 0), Tracks, "Tempo='60' TicksPerBeat='4' Beats='4'");
        }

        static MusicEngine Load(string dir, Host host)
        {
            var engine = new MusicEngine(host, Song.Rate);
            engine.Load(new FileInfo(Path.Combine(dir, "song.xaml")));
            return engine;
        }

        [Fact]
        public void Render_WritesEveryBeatAtItsTempo_AndLogsProgress()
        {
            var host = new Host();
            string dir = Write();

            Load(dir, host).Render();

            // two beats at 60 bpm, then two at 120 bpm
            Assert.Equal(2 * Song.Rate + Song.Rate, Song.ReadOutput(dir).Length);
            // One progress entry per beat, counting from 1.
            Assert.Equal(new[] { "1 of 4", "2 of 4", "3 of 4", "4 of 4" }, host.Progress);
        }

        [Fact]
        public void Render_Again_StartsAtTheProjectsTempo()
        {
            string dir = Write();
            var engine = Load(dir, new Host());

            engine.Render();
            // Only beat 0 is rendered, at 60 bpm again, so it takes 1000 samples rather than the
            // 500 it would take at the 120 bpm left by the first render; the output file then
            // holds this render alone.
            engine.Render(0, 1);

            Assert.Equal(Song.Rate, Song.ReadOutput(dir).Length);
        }

        [Fact]
        public void Render_BeatRange_RendersOnlyThoseBeats()
        {
            var host = new Host();
            string dir = Write();

            Load(dir, host).Render(1, 3);

            // Beat 1 at 60 bpm is 1000 samples and beat 2 at 120 bpm is 500, because the change at
            // tick 8 still falls inside the range.
            Assert.Equal(Song.Rate + Song.Rate / 2, Song.ReadOutput(dir).Length);
            Assert.Equal(new[] { "1 of 2", "2 of 2" }, host.Progress);
        }

        [Fact]
        public void Render_StopsWhenHostSaysSo()
        {
            // The host stops once one progress entry is logged, so only beat 0 renders.
            var host = new Host { StopAfter = 1 };
            string dir = Write();

            Load(dir, host).Render();

            Assert.Equal(Song.Rate, Song.ReadOutput(dir).Length);
            Assert.Equal(new[] { "1 of 4" }, host.Progress);
        }

        [Fact]
        public void Load_CreatesOnlyTheTypesThatAProjectHolds()
        {
            // Probe is named both as a plugin type in the synth file and as an element inside a
            // track.
            string dir = Song.WriteFiles("<PluginInfo Num='1' TypeName='Zalvatia.Tests.Probe, Zalvatia.Tests' />", "",
                "<Track xmlns:t='clr-namespace:Zalvatia.Tests;assembly=Zalvatia.Tests'><t:Probe /></Track>");
            var engine = new MusicEngine(new Host(), Song.Rate);

            Assert.ThrowsAny<Exception>(() => engine.Load(new FileInfo(Path.Combine(dir, "song.xaml"))));
            // With the element removed the load succeeds, and Probe.Created shows that no Probe
            // was built in either attempt.
            File.WriteAllText(Path.Combine(dir, "song.xaml"), File.ReadAllText(Path.Combine(dir, "song.xaml")).Replace("<t:Probe />", ""));
            engine.Load(new FileInfo(Path.Combine(dir, "song.xaml")));

            Assert.Equal(0, Probe.Created);
        }

        static string Run(string arguments)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zalvatia.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(info))
            {
                // Closing stdin at once gives the process end of input; stdout is read to the end
                // before waiting for exit, so a full pipe cannot block the child.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void Exe_PrintsUsage_RendersTheExample_AndReportsErrors()
        {
            Assert.Contains("Zalvatia.exe \"filename.xaml\"", Run(""));
            Assert.StartsWith("ERROR : ", Run("\"/nowhere/song.xaml\""));

            var examples = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the first folder that holds examples/song.xaml.
            while (!File.Exists(Path.Combine(examples.FullName, "examples", "song.xaml")))
            {
                examples = examples.Parent;
            }
            string dir = Song.WriteFiles("", "", "");
            foreach (var name in new[] { "song.xaml", "synth.xaml" })
            {
                File.Copy(Path.Combine(examples.FullName, "examples", name), Path.Combine(dir, name), true);
            }
            string song = "\"" + Path.Combine(dir, "song.xaml") + "\"";

            string output = Run(song);
            Assert.Contains("8 of 8", output);
            Assert.Contains("Rendering time", output);
            // stereo, 16 bits: four beats at 120 bpm, then four at 90 bpm, at 48000 samples per second
            Assert.Equal((2.0 + 4 * 60.0 / 90.0) * 48000 * 2, Song.ReadOutput(dir).Length, 0);

            output = Run(song + " -rate=8000 -start=2 -end=4");
            Assert.Contains("2 of 2", output);
            // Beats 2 and 3 at 120 bpm take one second: 8000 frames of two channels.
            Assert.Equal(1.0 * 8000 * 2, Song.ReadOutput(dir).Length);
        }
    }
}
