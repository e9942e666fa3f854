/*
 * Sends an input-gain command for one plugin channel, either once at a single tick or on every
 * tick across a range. In the range case the gain moves linearly from GainStart to GainEnd. The
 * caller invokes Execute tick by tick, and one SetInputGain command, created with the directive,
 * is reused for every send.
 */
using System;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.SynthLib.Commands;
using Zalvatia.Contracts.PluginTypes;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class ChangeInputGain: IDirective
    {
        private bool _inited = false;
        private SetInputGain _setInputGain = new SetInputGain();
        private double _gainPerTick;

        public Boolean Dynamic { get; set; }
        public Int32 PluginNum { get; set; }
        public Int32 ChannelNum { get; set; }

        public Int32 Tick { get; set; }
        public Int32 TickStart { get; set; }
        public Int32 TickEnd { get; set; }
        public Double Gain { get; set; }
        public Double GainStart { get; set; }
        public Double GainEnd { get; set; }

        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            // The plugin number, channel number and the slope (or the fixed gain) are captured on
            // the first call, so later changes to those properties are ignored.
            if (!_inited)
            {
                _setInputGain.PluginNum = PluginNum;
                _setInputGain.ChannelNum = ChannelNum;

                if (Dynamic)
                {
                    _gainPerTick = (GainEnd - GainStart) / (TickEnd - TickStart);
                }
                else
                {
                    _setInputGain.Gain = Gain;
                }

                _inited = true;
            }

            if (Dynamic)
            {
                if (tick >= TickStart && tick <= TickEnd)
                {
                    // Both ends of the range are inclusive. For example, GainStart 0, GainEnd 1,
                    // TickStart 100 and TickEnd 200 give 0.01 per tick, so tick 150 sends 0.5 and
                    // tick 200 sends 1.0.
                    _setInputGain.Gain = GainStart + _gainPerTick * (tick - TickStart);
                    (_setInputGain as ICommand).Execute(target);
                }
            }
            else
            {
                if (tick == Tick)
                {
                    (_setInputGain as ICommand).Execute(target);
                }
            }
        }
    }
}
