/*
 * Plain data model of a synth project: a list of plugins, each with a tree of configuration items,
 * and a list of connections whose routes pair a source channel with a target channel.
 * ContentProperty lets XAML markup put child elements straight into Routes and Values.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Zalvatia.Core.Common;

namespace Zalvatia.Core.SynthLib.Model
{
    public class SynthProject
    {
        private List<PluginInfo> _plugins = new List<PluginInfo>();
        public List<PluginInfo> Plugins { get { return _plugins; } }

        private List<Connection> _connections = new List<Connection>();
        public List<Connection> Connections { get { return _connections; } } 

        public string Name { get; set; }
        public string Comment { get; set; }
    }

    public class PluginInfo
    {
        private List<IConfigItem> _configuration = new List<IConfigItem>();
        public List<IConfigItem> Configuration { get { return _configuration; } }

        public int Num { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// MajorOrder fills the upper 16 bits of ProcessOrder and MinorOrder is added below it. For
        /// example, major 2 and minor 3 give 2*65536+3 = 131075, while a negative MinorOrder
        /// subtracts, so major 1 and minor -1 give 65535.
        /// </summary>
        public short MajorOrder { get; set; }
        public short MinorOrder { get; set; }

        //Sorting a list of PluginInfos is done with this value
        public int ProcessOrder { get { return (MajorOrder << 16) + MinorOrder; } }
    }

    [ContentProperty("Routes")]
    public class Connection
    {
        private List<RouteInfo> _routes = new List<RouteInfo>();
        public List<RouteInfo> Routes { get { return _routes; } }

        public string Label { get; set; }
        public int SourceItemNum { get; set; }
        public int TargetItemNum { get; set; }
    }

    public class RouteInfo
    {
        public int SourceChannel { get; set; }
        public int TargetChannel { get; set; }
    }

    [ContentProperty("Values")]
    public class ConfigItem : IConfigItem
    {
        public string Name { get; set; }
        public string Value { get; set; }

        private List<IConfigItem> _values = new List<IConfigItem>();
        public List<IConfigItem> Values { get { return _values; } }

        string IConfigItem.GetName()
        {
            return Name;
        }

        string IConfigItem.GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Values holds nested items, so configuration forms a tree that callers walk through
        /// GetChildItems.
        /// </summary>
        List<IConfigItem> IConfigItem.GetChildItems()
        {
            return Values;
        }
    }
}
