/*
 * Command carrying a numeric control key and value that it forwards to the target's
 * SetPluginControl, ignoring targets that are not audio plugins.
 */
using Zalvatia.Core.Common;

namespace Zalvatia.Core.PluginLib.Commands
{
    public class SetPluginControl : ICommand
    {
        public string Key { get; set; }
        public double Value { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            if (target is IAudioPlugin)
            {
                (target as IAudioPlugin).SetPluginControl(this.Key, this.Value);
            }
        }
    }
}
