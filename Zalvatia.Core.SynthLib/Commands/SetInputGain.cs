using Zalvatia.Core.Common;

namespace Zalvatia.Core.SynthLib.Commands
{
    /// <summary>
    /// Command that sends an input gain to one plugin channel of the synth engine.
    /// </summary>
    public class SetInputGain : ICommand
    {
        /// <summary>
        /// Plugin Number the gain will be applied to
        /// </summary>
        public int PluginNum { get; set; }

        /// <summary>
        /// Channel Number that will receive the gain
        /// </summary>
        public int ChannelNum { get; set; }

        /// <summary>
        /// The amount of gain to apply
        /// </summary>
        public double Gain { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            // Does nothing when the target is not an ISynthEngine.
            if (target is ISynthEngine)
            {
                (target as ISynthEngine).SetInputGain(PluginNum, ChannelNum, Gain);
            }
        }
    }
}
