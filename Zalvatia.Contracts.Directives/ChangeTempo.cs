/*
 * Sends a tempo command to the target, either once when the tick equals Tick or, with Dynamic set,
 * on each tick from TickStart to TickEnd inclusive. In the Dynamic case the tempo ramps linearly
 * from TempoStart to TempoEnd. The slope or the fixed tempo is computed on the first Execute call
 * and kept for all later calls.
 */
using System;
using Zalvatia.Core.Common;
using Zalvatia.Core.MusicLib;
using Zalvatia.Core.MusicLib.Commands;
using Zalvatia.Contracts.PluginTypes;
using Zalvatia.Contracts.PluginTypes.Commands;

namespace Zalvatia.Contracts.Directives
{
    public class ChangeTempo : IDirective
    {
        private bool _inited = false;
        private double _bpmPerTick;
        private SetTempo _setTempo = new SetTempo();

        public Boolean Dynamic { get; set; }

        public Int32 Tick { get; set; }

        public Int32 TickStart { get; set; }
        public Int32 TickEnd { get; set; }
        public Double Tempo { get; set; }
        public Double TempoStart { get; set; }
        public Double TempoEnd { get; set; }

        void IDirective.Execute(ICommandTarget target, Int32 tick)
        {
            if (!_inited)
            {
                if (Dynamic)
                {
                    _bpmPerTick = (TempoEnd - TempoStart) / (TickEnd - TickStart);
                }
                else
                {
                    _setTempo.Tempo = Tempo;
                }

                _inited = true;
            }

            if (Dynamic)
            {
                if (tick >= TickStart && tick <= TickEnd)
                {
                    // TempoStart 120 and TempoEnd 60 over ticks 0 to 480 give a slope of -0.125,
                    // so tick 240 sends 90. Ticks outside the range send nothing.
                    _setTempo.Tempo = TempoStart + _bpmPerTick * (tick - TickStart);
                    (_setTempo as ICommand).Execute(target);
                }
            }
            else
            {
                if (tick == Tick)
                {
                    (_setTempo as ICommand).Execute(target);
                }
            }
        }
    }
}
