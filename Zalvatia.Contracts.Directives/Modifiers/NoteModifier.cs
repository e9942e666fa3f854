/*
 * Turns a Note into a shifted or scaled copy and passes any other directive through untouched. The
 * new note takes the input's voice, timing and values, adjusted by the modifier's offsets. It also
 * combines the input's and the modifier's note-on settings and controls.
 */
using System;
using System.Collections.Generic;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.SynthLib.Commands;
using Zalvatia.Contracts.Directives;

namespace Zalvatia.Contracts.Modifiers
{
    public class NoteModifier : IModifier
    {
        #region IModifier Members

        public Int32 VoiceShift { get; set; }
        /// <summary>
        /// A null change leaves the value as it is. A change is only applied when the input note
        /// also has a value, so a note without a pitch stays without one.
        /// </summary>
        public Double? SoundChange { get; set; }
        public Double? PitchChange { get; set; }
        public Double? VelocityChange { get; set; }
        public Int32 NoteOnDelay { get; set; }
        public Int32 NoteOffDelay { get; set; }
        public NoteSettingList NoteOnSettings { get; set; }
        public NoteControlList NoteOnControls { get; set; }

        public NoteModifier()
        {
            NoteOnSettings = new NoteSettingList();
            NoteOnControls = new NoteControlList();
        }

        IDirective IModifier.Modify(IDirective input)
        {
            IDirective output = input;

            // A directive that is not a Note is returned as the same instance.
            if (input as Note != null)
            {
                 Note inputNote = input as Note;
                 // A new Note is built instead of editing the input, so the input keeps its own
                 // values and lists. Velocity is multiplied, not added: 0.8 with VelocityChange
                 // 0.5 gives 0.4. In the combined lists the input's entries come first, and Note
                 // runs them in list order, so a modifier entry with the same name is sent after
                 // the note's own.
                 output = new Note()
                    {
                        Voice = inputNote.Voice + VoiceShift,
                        Sound = (inputNote.Sound.HasValue && SoundChange.HasValue) ? inputNote.Sound + SoundChange : inputNote.Sound,
                        Pitch = (inputNote.Pitch.HasValue && PitchChange.HasValue) ? inputNote.Pitch + PitchChange : inputNote.Pitch,
                        Velocity = (inputNote.Velocity.HasValue && VelocityChange.HasValue) ? inputNote.Velocity * VelocityChange : inputNote.Velocity,
                        NoteOnTime = inputNote.NoteOnTime + NoteOnDelay,
                        NoteOffTime = inputNote.NoteOffTime + NoteOffDelay
                    };
                 
                 (output as Note).NoteOnControls = new NoteControlList();                 
                 (output as Note).NoteOnControls.AddRange(inputNote.NoteOnControls);
                 (output as Note).NoteOnControls.AddRange(NoteOnControls);

                 (output as Note).NoteOnSettings = new NoteSettingList();
                 (output as Note).NoteOnSettings.AddRange(inputNote.NoteOnSettings);
                 (output as Note).NoteOnSettings.AddRange(NoteOnSettings);
            }
            return output;
        }
        #endregion
    }
}
