/*
 * Generates a run of evenly spaced notes across a tick range and plays them as the caller advances
 * the tick. The first Execute call builds the whole schedule, a map from each tick to the voice
 * note-on and note-off commands due then. Sound, pitch and velocity are interpolated linearly over
 * the range. Each later call only looks up and runs the commands for its own tick.
 */
using System;
using System.Collections.Generic;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class MetaNote : IDirective
    {
        private Boolean _inited = false;
        /// <summary>
        /// Keyed by tick. Each list holds commands in the order they were added, which is also the
        /// order in which they run.
        /// </summary>
        private Dictionary<Int32, List<ICommand>> _commands = new Dictionary<Int32, List<ICommand>>();

        public Int32 Every { get; set; }
        public Int32 Length { get; set; }
        public Int32 Voices { get; set; }
        public Int32 TickStart { get; set; }
        public Int32 TickEnd { get; set; }
        public Double SoundFrom { get; set; }
        public Double SoundTo { get; set; }
        public Double PitchFrom { get; set; }
        public Double PitchTo { get; set; }
        public Double VelocityFrom { get; set; }
        public Double VelocityTo { get; set; }
        
        /// <summary>
        /// The defaults give one-tick notes on every tick, alternating between two voices, at a
        /// constant pitch of 60 and velocity of 1.
        /// </summary>
        public MetaNote()
        {
            // set defaults

            Every = 1;
            Length = 1;
            Voices = 2;
            SoundFrom = 0.0;
            SoundTo = 0.0;
            PitchFrom = 60.0;
            PitchTo = 60.0;
            VelocityFrom = 1.0;
            VelocityTo = 1.0;
        }
        #region IDirective Members

        void IDirective.Execute(ICommandTarget target, int tick)
        {
            if (!_inited)
            {
                Int32 duration = TickEnd - TickStart;

                Double deltasound = (SoundTo - SoundFrom) / duration;
                Double deltapitch = (PitchTo - PitchFrom) / duration;
                Double deltavelocity = (VelocityTo - VelocityFrom) / duration;

                // Integer division drops any remainder, so TickStart 0, TickEnd 10 and Every 3
                // give three notes, at ticks 0, 3 and 6, and none at 9.
                Int32 numnotes = duration / Every;

                for (int i = 0; i < numnotes; i++)
                {
                    // Voices are used in turn: with Voices 2 the notes go to voices 0, 1, 0, 1 and
                    // so on.
                    Int32 voice = i % Voices;
                    Int32 time  = i * Every;
                    Int32 noteon  = TickStart + time;
                    Int32 noteoff = noteon + Length;

                    // Values are based on the offset from TickStart. PitchFrom 60 and PitchTo 70
                    // over 10 ticks give 1 per tick, so notes at ticks 0, 3 and 6 get pitches 60,
                    // 63 and 66.
                    Double sound = SoundFrom + deltasound * time;
                    Double pitch = PitchFrom + deltapitch * time;
                    Double velocity = VelocityFrom + deltavelocity * time;

                    ICommand cmdNoteOn  = new SendVoiceNoteOn() { Voice = voice, Sound = sound, Pitch = pitch, Velocity = velocity };
                    ICommand cmdNoteOff = new SendVoiceNoteOff() { Voice = voice };
                 
                    if (!_commands.ContainsKey(noteon))
                    {
                        _commands[noteon] = new List<ICommand>();
                    }
                    _commands[noteon].Add(cmdNoteOn);

                    // When Length equals Every, a note's note-off lands on the tick of the next
                    // note's note-on. It is added first, so it runs before that note-on.
                    if (!_commands.ContainsKey(noteoff))
                    {
                        _commands[noteoff] = new List<ICommand>();
                    }
                    _commands[noteoff].Add(cmdNoteOff);
                }

                _inited = true;
            }

            if (_commands.ContainsKey(tick))
            {
                foreach (var cmd in _commands[tick])
                {
                    cmd.Execute(target);
                }
            }
         }

        #endregion
    }
}
