/*
 * Command carrying a string setting key and value that it forwards to the target's
 * SetPluginSetting, ignoring targets that are not audio plugins.
 */
using Zalvatia.Core.Common;

namespace Zalvatia.Core.PluginLib.Commands
{
    public class SetPluginSetting : ICommand
    {
        public string Key { get; set; }
        public string Value { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IAudioPlugin)
            {
                (target as IAudioPlugin).SetPluginSetting(this.Key, this.Value);
            }
        }
    }
}
