/*
 * Declares the two plugin roles that the commands act on. Both extend ICommandTarget, so a command
 * receives them as a general target and tests for the role before calling.
 */
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;

namespace Zalvatia.Contracts.PluginTypes
{
    public interface IFilter : IAudioPlugin, ICommandTarget
    {
        void SetDryMix(double mix);
        void SetWetMix(double mix);
    }

    public interface IInstrument : IAudioPlugin, ICommandTarget
    {
        void SetVoiceSetting(int voice, string key, string value);
        void SetVoiceControl(int voice, string key, double value);
        void SendVoiceNoteOn(int voice, double? sound, double? pitch, double? velocity);
        void SendVoiceNoteOff(int voice);
    }
}
