using Zalvatia.Core.Common;

namespace Zalvatia.Core.MusicLib.Commands
{
    public class SetTempo : ICommand
    {
        /// <summary>
        /// The new tempo in beats per minute
        /// </summary>
        public double Tempo { get; set; }

        void ICommand.Execute(ICommandTarget target)
        {
            // Any other target is ignored, so sending this to a synth or a plugin has no effect.
            if (target is IMusicEngine)
            {
                (target as IMusicEngine).SetTempo(Tempo);
            }
        }
    }
}
