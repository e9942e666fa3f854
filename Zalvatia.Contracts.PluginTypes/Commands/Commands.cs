/*
 * Defines commands that carry plugin parameters as properties and apply them when executed against
 * a target. Each Execute checks whether the target implements IInstrument or IFilter and forwards
 * the stored values to the matching method. Any other target leaves the command without effect and
 * raises no error.
 */
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib.Commands;

namespace Zalvatia.Contracts.PluginTypes.Commands
{
    public class SetVoiceSetting : SetPluginSetting, ICommand
    {
        public int Voice { get; set; }

        /// <summary>
        /// Implemented explicitly, so Execute is reachable only through an ICommand reference, not
        /// through a SetVoiceSetting variable; Key and Value come from SetPluginSetting.
        /// </summary>
        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IInstrument) (target as IInstrument).SetVoiceSetting(Voice, Key, Value);
        }
    }

    public class SetVoiceControl : SetPluginControl, ICommand
    {
        public int Voice { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IInstrument) (target as IInstrument).SetVoiceControl(Voice, Key, Value);
        }
    }

    public class SendVoiceNoteOff : ICommand
    {
        public int Voice { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IInstrument) (target as IInstrument).SendVoiceNoteOff(Voice);
        }
    }

    public class SetFilterDryMix : ICommand
    {
        public double DryMix { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IFilter) (target as IFilter).SetDryMix(DryMix);
        }
    }

    public class SendVoiceNoteOn : ICommand
    {
        public int Voice { get; set; }
        /// <summary>
        /// Sound, Pitch and Velocity are nullable and are passed on unchanged, null included, to
        /// SendVoiceNoteOn.
        /// </summary>
        public double? Sound { get; set; }
        public double? Pitch { get; set; }
        public double? Velocity { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IInstrument) (target as IInstrument).SendVoiceNoteOn(Voice, Sound, Pitch, Velocity);
        }
    }

    public class SetFilterWetMix : ICommand
    {
        public double WetMix { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IFilter) (target as IFilter).SetWetMix(WetMix);
        }
    }
}
