/*
 * Tests the native plugins one at a time by rendering short songs through Song's helpers. The
 * cases cover Toner's notes, part kinds, envelope and config reading; the Splicer's loop playback
 * and pan; Distortion, Delay and DiskSend's clipping. They also cover plugin ordering,
 * SetPropertyValue's string conversion and the filter mix commands.
 */
using System;
using Xunit;
using Zalvatia.Contracts.PluginTypes.Commands;
using Zalvatia.Core.Common;
using Zalvatia.Native.Plugins.Filters;

namespace Zalvatia.Tests
{
    public class PluginTests
    {
        const int Tick = Song.Tick;

        /// <summary>
        /// Builds a PartConfigs list with one part of the given oscillator type, waveform type and
        /// amplitude; the waveform parameters are fixed.
        /// </summary>
        static string Part(string oscType, string waveformType, string amp)
        {
            return "<ConfigItem Name='PartConfigs'><ConfigItem Name='Part'>" + Song.Config("OscType", oscType)
                + "<ConfigItem Name='WaveformArgs'>" + Song.Config("Type", waveformType) + Song.Config("Params", "256,2.0,0.0,0.0,0.0") + "</ConfigItem>"
                + Song.Config("Amp", amp) + "</ConfigItem></ConfigItem>";
        }

        static short[] RenderToner(string tracks, params string[] config)
        {
            // Toner is plugin 1, feeding a mono DiskSend 9 over the default two-beat project of
            // 2000 samples.
            return Song.Render(Song.Plugin(1, "Instruments.Toner", 1, 0, config) + Song.DiskSend(9, 1), Song.Connect(1, 0, 9, 0), tracks);
        }

        [Fact]
        public void Toner_NoteSoundsFromItsOnTickUntilItsRelease()
        {
            // The attack is 0.001 s and the release 0.01 s; at 1000 samples per second the release
            // lasts about 10 samples, so 20 samples after note-off at tick 4 the output is silent.
            var output = RenderToner("<Track PluginNum='1'><d:Note NoteOnTime='2' NoteOffTime='4' /></Track>",
                Song.Config("AttackTime", "0.001"), Song.Config("ReleaseTime", "0.01"));

            Assert.Equal(0.0, Song.Peak(output, 0, 2 * Tick));
            Assert.True(Song.Peak(output, 2 * Tick, 4 * Tick) > 0.1);
            Assert.Equal(0.0, Song.Peak(output, 4 * Tick + 20, output.Length));
        }

        [Theory]
        [InlineData("Waveform", "Basic", "0.5")]
        [InlineData("Waveform", "Noise", "0.5")]
        [InlineData("Noise", "Basic", "0.5")]
        [InlineData("Noise", "Basic", "0")]
        [InlineData("Waveform", "Basic", "0")]
        public void Toner_EachPartKindRenders_AsItsConfigSays(string oscType, string waveformType, string amp)
        {
            var output = RenderToner("<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track>", Part(oscType, waveformType, amp));

            // An amplitude of 0 must give silence for each oscillator and waveform kind, and any
            // other amplitude must give audible output.
            Assert.Equal(amp != "0", Song.Peak(output, 0, output.Length) > 0.01);
        }

        [Fact]
        public void Toner_AttackAndReleaseTimesComeFromConfig()
        {
            // One second is 4 ticks at 60 bpm, so the attack fills the note's 4 ticks and the
            // release fills the 4 ticks after note-off.
            var output = RenderToner("<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='4' /></Track>",
                Song.Config("AttackTime", "1.0"), Song.Config("ReleaseTime", "1.0"), Part("Waveform", "Basic", "0.25"));

            // the level rises over the first second and falls over the next, the output following its square
            Assert.True(Song.Peak(output, 0, Tick) < 0.1 * Song.Peak(output, 3 * Tick, 4 * Tick));
            Assert.True(Song.Peak(output, 7 * Tick, 8 * Tick) < 0.1 * Song.Peak(output, 4 * Tick, 5 * Tick));
            // The release has not quite finished in the last tick.
            Assert.True(Song.Peak(output, 7 * Tick, 8 * Tick) > 0.0);
        }

        [Fact]
        public void Toner_ReadsItsConfigAlike_InACommaDecimalLocale()
        {
            short[] output = null;
            // Under de-DE the config's 0.25 must still be read as a quarter.
            Song.InCulture("de-DE", () => output = RenderToner("<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track>", Part("Waveform", "Basic", "0.25")));

            // the part's peak is a quarter of the Basic waveform's, which is near 1.6
            Assert.InRange(Song.Peak(output, 0, output.Length), 0.3, 0.5);
        }

        /// <summary>
        /// One enum property and one double property for SetPropertyValue to convert strings into.
        /// </summary>
        class Target
        {
            public DayOfWeek Day { get; set; }
            public double Level { get; set; }
        }

        [Fact]
        public void SetPropertyValue_ConvertsTheConfigsStrings_AndRefusesWhatItCannotRead()
        {
            var target = new Target();

            Song.InCulture("de-DE", () =>
            {
                Assert.True(target.SetPropertyValue("Day", "Friday"));
                Assert.True(target.SetPropertyValue("Level", "0.5"));
                // An unreadable value returns false and leaves Level at 0.5.
                Assert.False(target.SetPropertyValue("Level", "loud"));
            });

            Assert.Equal(DayOfWeek.Friday, target.Day);
            Assert.Equal(0.5, target.Level);
        }

        [Fact]
        public void SynthProject_ProcessesPluginsInMajorThenMinorOrder()
        {
            // The plugins are listed out of order; sorted by major then minor order they run as
            // Toner (1, 0), Distortion (1, 1), then DiskSend (2, 0).
            var plugins = Song.Plugin(9, "Sends.DiskSend", 2, 0) + Song.Plugin(2, "Filters.Distortion", 1, 1) + Song.Plugin(1, "Instruments.Toner", 1, 0);

            var output = Song.Render(plugins, Song.Connect(1, 0, 2, 0) + Song.Connect(2, 0, 9, 0), "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track>");

            Assert.True(Song.Peak(output, 0, output.Length) > 0.1);
        }

        [Fact]
        public void Splicer_PlaysTheLoopAtItsSpeed_AndPanMovesIt()
        {
            // Voice 0 plays ticks 0 to 4 at the default pan; voice 1 plays ticks 4 to 8 with
            // pan=1.
            var output = Song.Render(Song.Splicer(1) + Song.DiskSend(9, 2), Song.Connect(1, 0, 9, 0) + Song.Connect(1, 1, 9, 1),
                "<Track PluginNum='1'><d:Note Voice='0' NoteOnTime='0' NoteOffTime='4' /><d:Note Voice='1' NoteOnTime='4' NoteOffTime='8' NoteOnControls='pan=1;' /></Track>");

            // Two interleaved channels of 8 ticks of 250 samples each.
            Assert.Equal(2 * 8 * Tick, output.Length);
            var left = Song.Channel(output, 0);
            var right = Song.Channel(output, 1);
            Song.AssertLoop(left, 1, 4 * Tick, 1, i => Song.Mix * Song.Loop[i % 100]);
            Song.AssertLoop(right, 1, 4 * Tick, 1, i => Song.Mix * Song.Loop[i % 100]);
            Assert.Equal(0.0, Song.Peak(left, 4 * Tick + 2, 8 * Tick));
            // With pan=1 the right channel gets the loop at full level, restarting from its first
            // sample at tick 4, while the left channel goes silent.
            Song.AssertLoop(right, 4 * Tick + 2, 8 * Tick, 1, i => Song.Loop[(i - 4 * Tick) % 100]);
        }

        [Fact]
        public void Distortion_RaisesTheSignalToItsPower()
        {
            var output = Song.Render(Song.Splicer(1) + Song.Plugin(2, "Filters.Distortion", 2, 0, Song.Config("Power", "0.5"), Song.Config("WetMix", "1"), Song.Config("DryMix", "0")) + Song.DiskSend(9, 1),
                Song.Connect(1, 0, 2, 0) + Song.Connect(2, 0, 9, 0), "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' /></Track>");

            // With Power 0.5 and only the wet path, each output sample is the square root of the
            // mixed level's magnitude, keeping its sign.
            Song.AssertLoop(output, 1, output.Length, 1, i => Math.Sign(Song.Loop[i % 100]) * Math.Sqrt(Song.Mix * Math.Abs(Song.Loop[i % 100])));
        }

        [Fact]
        public void Delay_EchoArrivesDelayInBeatsLaterAtTheSongsTempo()
        {
            var delay = Song.Plugin(2, "Filters.Delay", 2, 0, Song.Config("DelayInBeats", "0.5"), Song.Config("Feedback", "1"), Song.Config("WetMix", "1"), Song.Config("DryMix", "0"));

            // At 120 bpm a tick is 125 samples, so the note covers samples 0 to 124.
            var output = Song.Render(Song.Splicer(1) + delay + Song.DiskSend(9, 1), Song.Connect(1, 0, 2, 0) + Song.Connect(2, 0, 9, 0),
                "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='1' /></Track>", "Tempo='120' TicksPerBeat='4' Beats='2'");

            // half a beat at 120 bpm is 250 samples at 1000 per second
            Assert.Equal(0.0, Song.Peak(output, 0, 251));
            // The echo repeats the note's samples 250 samples later, checked over the 124 samples
            // after the first.
            Song.AssertLoop(output, 251, 375, 1, i => Song.Mix * Song.Loop[(i - 250) % 100]);
        }

        [Fact]
        public void DiskSend_WritesStereo_ClippedToFullScale()
        {
            var output = Song.Render(Song.Splicer(1) + Song.DiskSend(9, 2), Song.Connect(1, 0, 9, 0) + Song.Connect(1, 1, 9, 1),
                "<Track PluginNum='1'><d:Note NoteOnTime='0' NoteOffTime='8' Velocity='4' /></Track>");

            Assert.Equal(2 * 8 * Tick, output.Length);
            // Stride 2 reads the left channel; Velocity 4 makes each expected value four times the
            // normal level, which Expected clips to full scale.
            Song.AssertLoop(output, 1, 8 * Tick, 2, i => 4 * Song.Mix * Song.Loop[i % 100]);
            // Frame 99 holds loop sample 99, 49 × 328 / 32768 ≈ 0.49, which times 4 × 0.707 gives
            // ≈ 1.39 and clips to 32767; frame 100 holds loop sample 0, about −1.42, which clips
            // to −32767.
            Assert.Equal(32767, output[2 * 99]);
            Assert.Equal(-32767, output[2 * 100]);
        }

        [Fact]
        public void FilterCommands_SetTheFiltersMix()
        {
            // Built directly with no host; each command's Execute is called through ICommand, with
            // the filter as the target.
            var filter = new Distortion(null, Song.Rate);

            (new SetFilterDryMix { DryMix = 0.25 } as ICommand).Execute(filter);
            (new SetFilterWetMix { WetMix = 0.5 } as ICommand).Execute(filter);

            Assert.Equal(0.25, filter.DryMix);
            Assert.Equal(0.5, filter.WetMix);
        }
    }
}
