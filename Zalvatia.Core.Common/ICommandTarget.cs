/*
 * Marker interface for anything a command or directive can act on.
 */
namespace Zalvatia.Core.Common
{
    public interface ICommandTarget
    {
    }
}
