/*
 * Sends a single plugin setting, a text key and value, when Execute is called with a tick equal to
 * Tick. Other ticks do nothing.
 */
using System;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.PluginLib;
using Zalvatia.Core.PluginLib.Commands;
using Zalvatia.Contracts.PluginTypes;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class PluginSetting : IDirective
    {
        private SetPluginSetting _setPluginSetting = new SetPluginSetting();
        private bool             _inited = false;

        public Int32 Tick { get; set; }
        public String Key { get; set; }
        public String Value { get; set; }

        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            // Key and Value are copied into the command only on the first call, so later changes
            // to them are not sent.
            if (!_inited)
            {
                _setPluginSetting.Key = Key;
                _setPluginSetting.Value = Value;
                _inited = true;
            }

            if (tick == Tick)
            {
                (_setPluginSetting as ICommand).Execute(target);
            }
        }
    }
}
