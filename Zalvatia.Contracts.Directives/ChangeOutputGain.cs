/*
 * Works like the input-gain directive but for output gain. On each Execute call it sends a
 * SetOutputGain command when the tick equals Tick. In Dynamic mode it instead sends one on every
 * tick from TickStart through TickEnd, with the gain stepped linearly between GainStart and
 * GainEnd. One command instance is reused for every send.
 */
using System;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.SynthLib.Commands;
using Zalvatia.Contracts.PluginTypes;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class ChangeOutputGain : IDirective
    {
        private bool _inited = false;
        private double _gainPerTick;
        private SetOutputGain _setOutputGain = new SetOutputGain();

        public Boolean Dynamic { get; set; }
        public Int32   PluginNum { get; set; }
        public Int32   ChannelNum { get; set; }
             
        public Int32 Tick { get; set; }
        public Int32 TickStart { get; set; }
        public Int32 TickEnd { get; set; }
        public Double Gain { get; set; }
        public Double GainStart { get; set; }
        public Double GainEnd { get; set; }

        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            // Setup runs only once. In static mode the command's gain is set here and never
            // rewritten, so changes to Gain after the first call are not sent.
            if (!_inited)
            {
                _setOutputGain.PluginNum = PluginNum;
                _setOutputGain.ChannelNum = ChannelNum;

                if (Dynamic)
                {
                    _gainPerTick = (GainEnd - GainStart) / (TickEnd - TickStart);
                }
                else
                {
                    _setOutputGain.Gain = Gain;
                }

                _inited = true;
            }
            if (Dynamic)
            {
                if (tick >= TickStart && tick <= TickEnd)
                {
                    // The gain grows from GainStart by the slope for each elapsed tick. For
                    // example, GainStart 1.0 and GainEnd 0.0 over ticks 0 to 10 give -0.1 per
                    // tick, so tick 3 sends 0.7.
                    _setOutputGain.Gain = GainStart + _gainPerTick * (tick - TickStart);
                    (_setOutputGain as ICommand).Execute(target);
                }
            }
            else
            {
                // Only an exact match sends, so a caller that skips this tick never applies the
                // gain.
                if (tick == Tick)
                {
                    (_setOutputGain as ICommand).Execute(target);
                }
            }
        }
    }
}
