/*
 * Tree-shaped configuration node with a name, a string value and child nodes.
 */
using System.Collections.Generic;

namespace Zalvatia.Core.Common
{
    public interface IConfigItem
    {
        string                  GetName();
        string                  GetValue();
        List<IConfigItem>       GetChildItems();
    }
}
