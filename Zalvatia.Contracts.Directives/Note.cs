/*
 * Plays a single note on a voice. At NoteOnTime it sends a note-on, then one voice-setting command
 * for each NoteOnSettings entry and one voice-control command for each NoteOnControls entry; at
 * NoteOffTime it sends a note-off. The two list types can be built from text such as
 * "name=value;name=value;" and written back in the same form. Their type converters let
 * string-based property conversion produce them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib.Commands;
using Zalvatia.Core.MusicLib;
using Zalvatia.Contracts.PluginTypes.Commands;
using System.ComponentModel;
using System.Globalization;

namespace Zalvatia.Contracts.Directives
{
    public class Note : IDirective
    {
        private bool _inited = false;
        private SendVoiceNoteOn  _noteOn;
        private SendVoiceNoteOff _noteOff;
        private SetVoiceControl _voiceCtl;
        private SetVoiceSetting _voiceStg;

        public Int32 NoteOnTime { get; set; }
        public Int32 NoteOffTime { get; set; }

        public Int32 Voice { get; set; }
        public Double? Sound { get; set; }
        public Double? Pitch { get; set; }
        public Double? Velocity { get; set; }

        public NoteSettingList NoteOnSettings { get; set; }
        public NoteControlList NoteOnControls { get; set; }

        public Note()
        {
            NoteOnSettings = new NoteSettingList();
            NoteOnControls = new NoteControlList();                
        }
        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            // Commands are created on the first call from the current Voice, Sound, Pitch and
            // Velocity, so changing those afterwards does not alter what is sent.
            if (!_inited)
            {
                _noteOn    = new SendVoiceNoteOn() { Voice = this.Voice, Pitch = this.Pitch, Sound = this.Sound, Velocity = this.Velocity };
                _noteOff   = new SendVoiceNoteOff() { Voice = this.Voice };
                _voiceStg  = new SetVoiceSetting() { Voice = this.Voice };
                _voiceCtl  = new SetVoiceControl() { Voice = this.Voice };

                _inited = true;
            }

            if (tick == NoteOnTime)
            {
                (_noteOn as ICommand).Execute(target);

                // perform note settings

                foreach (NoteSetting s in this.NoteOnSettings)
                {
                    // One setting command is reused, with its key and value overwritten before
                    // each send, so the settings go out one at a time in list order.
                    _voiceStg.Key   = s.Name;
                    _voiceStg.Value = s.Value;
                    (_voiceStg as ICommand).Execute(target);
                }

                // perform note controls

                foreach (NoteControl c in this.NoteOnControls)
                {
                    _voiceCtl.Key   = c.Name;
                    _voiceCtl.Value = c.Value;
                    (_voiceCtl as ICommand).Execute(target);
                }
 
            }
            // This is checked separately from the note-on test. When NoteOnTime equals
            // NoteOffTime, the note-on, settings and controls are sent first and the note-off
            // follows on the same tick.
            if (tick == NoteOffTime)
            {
                (_noteOff as ICommand).Execute(target);
            }
        }
    }

    /// <summary>
    /// Separators shared by the parsing and formatting of both list types: ';' between entries and
    /// '=' between a name and its value.
    /// </summary>
    internal static class ListChars
    {
        public static Char         SplitChar = ';';
        public static Char         EqualChar = '=';
        public static Char[]  SplitChars     = new Char[] { SplitChar };
        public static Char[]  EqualChars     = new Char[] { EqualChar };
    }

    public struct NoteControl
    {
        public String Name  { get; set; }
        public Double Value { get; set; }
    }

    public struct NoteSetting
    {
        public String Name { get; set; }
        public String Value { get; set; }
    }

    [TypeConverter(typeof(NoteControlListConverter))]
    public class NoteControlList : List<NoteControl>
    {
        public NoteControlList()
        {
        }
        public NoteControlList(String input)
        {
            // Empty entries are dropped, so the trailing ';' written by ToString and doubled
            // separators do no harm. For example, "cutoff=0.5;res=2" yields two controls.
            String[] parts = input.Split(ListChars.SplitChars, StringSplitOptions.RemoveEmptyEntries);
            String[] pair;

            foreach (String part in parts)
            {
                pair = part.Split(ListChars.EqualChars);
                // Values are parsed with the invariant culture, so the decimal point is always
                // '.', which matches what ToString writes.
                this.Add(new NoteControl() { Name = pair[0], Value = Double.Parse(pair[1], CultureInfo.InvariantCulture) }); 
            }
        }
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (NoteControl c in this)
            {
                // Every entry, including the last, is followed by ';', as in "cutoff=0.5;". An
                // empty list gives an empty string, which parses back to an empty list.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", c.Name, ListChars.EqualChar, c.Value, ListChars.SplitChar);
            }
            return sb.ToString();
        }
    }
    [TypeConverter(typeof(NoteSettingListConverter))]
    public class NoteSettingList : List<NoteSetting>
    {
        public NoteSettingList()
        {
        }
        public NoteSettingList(String input)
        {
            String[] parts = input.Split(ListChars.SplitChars, StringSplitOptions.RemoveEmptyEntries);
            String[] pair;

            foreach (String part in parts)
            {
                pair = part.Split(ListChars.EqualChars);
                // Setting values are kept as text and are not parsed.
                this.Add(new NoteSetting() { Name = pair[0], Value = pair[1] });
            }
        }
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (NoteSetting s in this)
            {
                sb.AppendFormat("{0}{1}{2}{3}", s.Name, ListChars.EqualChar, s.Value, ListChars.SplitChar);
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Lets TypeDescriptor-based code turn a string into a NoteControlList. Only string sources are
    /// accepted.
    /// </summary>
    public class NoteControlListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(String);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object o = null;
            // A value that is not a string yields null instead of a list.
            if (value.GetType() == typeof(String))
            {
                o = new NoteControlList((String)value);
            }
                return o;
        }
    }
    /// <summary>
    /// Performs the same string conversion for NoteSettingList.
    /// </summary>
    public class NoteSettingListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(String);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object o = null;
            if (value.GetType() == typeof(String))
            {
                o = new NoteSettingList((String)value);
            }
            return o;
        }
    }
}
