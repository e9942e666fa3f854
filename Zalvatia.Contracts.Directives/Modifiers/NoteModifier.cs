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

            if (input as Note != null)
            {
                 Note inn = input as Note;
                 output = new Note()
                    {
                        Voice = inn.Voice + VoiceShift,
                        Sound = (inn.Sound.HasValue && SoundChange.HasValue) ? inn.Sound + SoundChange : inn.Sound,
                        Pitch = (inn.Pitch.HasValue && PitchChange.HasValue) ? inn.Pitch + PitchChange : inn.Pitch,
                        Velocity = (inn.Velocity.HasValue && VelocityChange.HasValue) ? inn.Velocity * VelocityChange : inn.Velocity,
                        NoteOnTime = inn.NoteOnTime + NoteOnDelay,
                        NoteOffTime = inn.NoteOffTime + NoteOffDelay
                    };
                 
                 (output as Note).NoteOnControls = new NoteControlList();                 
                 (output as Note).NoteOnControls.AddRange(inn.NoteOnControls);
                 (output as Note).NoteOnControls.AddRange(NoteOnControls);

                 (output as Note).NoteOnSettings = new NoteSettingList();
                 (output as Note).NoteOnSettings.AddRange(inn.NoteOnSettings);
                 (output as Note).NoteOnSettings.AddRange(NoteOnSettings);
            }
            return output;
        }
        #endregion
    }
}
