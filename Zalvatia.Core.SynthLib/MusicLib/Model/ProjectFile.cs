/*
 * Object model built from a music file: a MusicProject holds timing, the synth file's name and its
 * tracks, and each Track holds directives, the modifiers that MusicEngine.Load applies to them,
 * and an optional plugin number.
 */
using System.Collections.Generic;
using System.Windows.Markup;

namespace Zalvatia.Core.MusicLib.Model
{
    [ContentProperty("Tracks")]
    public class MusicProject
    {
        private List<Track> _tracks = new List<Track>();
        public List<Track> Tracks { get { return _tracks; } }

        public double Tempo { get; set; }
        public int TicksPerBeat { get; set; }
        public int Beats { get; set; }
        public string SynthFile { get; set; }
    }

    [ContentProperty("Directives")]
    public class Track
    {
        private List<IDirective> _directives = new List<IDirective>();
        public List<IDirective> Directives { get { return _directives; } }

        private List<IModifier> _modifiers = new List<IModifier>();
        public List<IModifier> Modifiers { get { return _modifiers; } }

        /// <summary>
        /// When null, MusicEngine runs each of the track's directives against both itself and the
        /// synth.
        /// </summary>
        public int? PluginNum { get; set; }
    }
}
