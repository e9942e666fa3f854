/*
 * Sets a plugin control identified by Key. It does this either once, when the tick equals Tick, or
 * in Dynamic mode on each tick from TickStart through TickEnd, with the value interpolated
 * linearly from ValueStart to ValueEnd. The key, the slope and the fixed value are captured on the
 * first Execute call, and one command object is reused for every send.
 */
using System;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.PluginLib.Commands;
using Zalvatia.Contracts.PluginTypes;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class PluginControl : IDirective
    {
        private bool _inited = false;
        private double _deltaPerTick;
        private SetPluginControl _setPluginControl = new SetPluginControl();

        public Boolean Dynamic { get; set; }
        public String Key {get; set; }

        public Int32 Tick { get; set; }
        public Int32 TickStart { get; set; }
        public Int32 TickEnd { get; set; }
        public Double Value { get; set; }
        public Double ValueStart { get; set; }
        public Double ValueEnd { get; set; }

        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            if (!_inited)
            {
                _setPluginControl.Key = Key;

                if (Dynamic)
                {
                    // The integer tick span is widened to double for the division. ValueStart 0
                    // and ValueEnd 127 over ticks 0 to 254 give 0.5 per tick.
                    _deltaPerTick = (ValueEnd - ValueStart) / (TickEnd - TickStart);
                }
                else
                {
                    _setPluginControl.Value = Value;
                }

                _inited = true;
            }
            if (Dynamic)
            {
                if (tick >= TickStart && tick <= TickEnd)
                {
                    // At tick 100 of that range the value sent is 50. Ticks outside the range send
                    // nothing.
                    _setPluginControl.Value = ValueStart + _deltaPerTick * (tick - TickStart);
                    (_setPluginControl as ICommand).Execute(target);
                }
            }
            else
            {
                if (tick == Tick)
                {
                    //
                    // only execute command if tick param is equal to local tick value.
                    //

                    (_setPluginControl as ICommand).Execute(target);
                }
            }
        }
    }
}
