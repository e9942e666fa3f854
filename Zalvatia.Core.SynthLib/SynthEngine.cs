using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xaml;
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;
using Zalvatia.Core.SynthLib.Commands;
using Zalvatia.Core.SynthLib.Model;

namespace Zalvatia.Core.SynthLib
{
    public interface ISynthEngine : ICommandTarget
    {
        void Load(FileInfo projectFile);
        void Load(SynthProject project);
        IAudioPlugin GetPlugin(int pluginNum);
        void Open();
        void Process(int count);
        void Close();
        void SetInputGain(int pluginNum, int channel, double gain);
        void SetOutputGain(int pluginNum, int channel, double gain);
    }

    public interface ISynthEngineHost
    {
        void LogMessage(ISynthEngine source, TraceLevel severity, string message);
        DirectoryInfo GetOutputPath();
        double GetTempo();
    }

    public class SynthEngine : ISynthEngine, IAudioPluginHost
    {
        /// <summary>
        /// The list keeps plugins in process order, and the dictionary finds them by Num.
        /// </summary>
        private List<PluginProxy> _itemList = new List<PluginProxy>();
        private Dictionary<int, PluginProxy> _itemDic = new Dictionary<int, PluginProxy>();

        private ISynthEngineHost _host;
        private int _sampleRate = 48000;

        private SynthProject _project = null;
  
        public SynthEngine(ISynthEngineHost host, int sampleRate)
        {
            _host = host;
            _sampleRate = sampleRate;
        }

        public void Load(FileInfo projectFile)
        {
            object o = XamlLoader.Load(projectFile.FullName, t => t.Namespace == typeof(SynthProject).Namespace);
            if (o is SynthProject)
                Load(o as SynthProject);
        }

        public void Load(SynthProject project)
        {
            _project = project;

            // Sort array by ascending process order
            _project.Plugins.Sort((x, y) => { return x.ProcessOrder - y.ProcessOrder; });

            // Plugins are created and later processed in this sorted order. List.Sort is not
            // stable, so plugins with equal ProcessOrder have no fixed order.
            foreach (var item in _project.Plugins)
            {
                // Type.GetType needs an assembly-qualified name for types outside this assembly
                // and mscorlib. Unknown or non-plugin types are skipped without a message. The
                // type also needs an (IAudioPluginHost, int) constructor, or CreateInstance
                // throws.
                Type t = Type.GetType(item.TypeName);
                if (t != null && typeof(IAudioPlugin).IsAssignableFrom(t))
                {
                    // If we give Plugin a reference to us, then it can use us to send commands and messages
                    IAudioPlugin p = Activator.CreateInstance(t, this, _sampleRate) as IAudioPlugin;
                    if (p != null)
                    {
                        p.Configure(item.Configuration);

                            var proxy = new PluginProxy
                            {
                                Type = t,
                                Instance = p
                            };
                        // A repeated Num replaces the earlier entry here, but both plugins stay in
                        // the list and are still opened and processed.
                        _itemDic[item.Num] = proxy;
                        _itemList.Add(proxy);
                    }
                }
            }

            foreach (var item in _project.Connections)
            {
                PluginProxy sourcePlugin;
                PluginProxy targetPlugin;
                // A connection that names a missing plugin makes no routes.
                _itemDic.TryGetValue(item.SourceItemNum, out sourcePlugin);
                _itemDic.TryGetValue(item.TargetItemNum, out targetPlugin);
                foreach (var route in item.Routes)
                {
                    if (sourcePlugin != null && targetPlugin != null)
                    {
                        PluginProxy.Connect(sourcePlugin, route.SourceChannel, targetPlugin, route.TargetChannel);
                    }
                }
            }
        }

        public IAudioPlugin GetPlugin(int pluginNum)
        {
            // Throws KeyNotFoundException for an unknown number.
            return _itemDic[pluginNum].Instance;
        }

        public void Open()
        {
            foreach (var proxy in _itemList)
            {
                proxy.Instance.Open();
            }
        }

        public void Process(int count)
        {
            // Zero inputs to all the plugins
            foreach (var proxy in _itemList)
            {
                // All inputs are cleared before any plugin runs in this block. The plugins then
                // run in ascending ProcessOrder.
                proxy.ZeroInputs(count);
            }

            // Process all the plugins
            foreach (var proxy in _itemList)
            {
                proxy.Instance.Process(count);
            }

            // Keep the outputs clean so that nobody gets a bad ear drum
            foreach (var proxy in _itemList)
            {
                proxy.ZeroOutputs(count);
            }
        }

        public void Close()
        {
            foreach (var proxy in _itemList)
            {
                proxy.Instance.Close();
            }
        }

        public void SetInputGain(int pluginNum, int channel, double gain)
        {
            _itemDic[pluginNum].SetInputGain(channel, gain);
        }

        public void SetOutputGain(int pluginNum, int channel, double gain)
        {
            _itemDic[pluginNum].SetOutputGain(channel, gain);
        }

        /// <summary>
        /// Provides the plugins with a way to route log messages to somewhere we can see them
        /// </summary>
        /// <param name="source"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        public void LogMessage(IAudioPlugin source, TraceLevel severity, string message)
        {
            // Messages are reported as coming from this engine; the source plugin is not passed
            // on.
            if(_host != null)
                _host.LogMessage(this, severity, message);
        }
        public DirectoryInfo GetOutputPath()
        {
            return _host.GetOutputPath();
        }

        public double GetTempo()
        {
            return _host.GetTempo();
        }
    }
}
