/*
 * Contract for an action applied to a supplied command target.
 */
namespace Zalvatia.Core.Common
{
    public interface ICommand
    {
        void Execute(ICommandTarget target);
    }
}
