using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Zalvatia.Core.Common;

namespace Zalvatia.Core.PluginLib
{
    /// <summary>
    /// Services the host offers back to plugins: logging, output directory and tempo.
    /// </summary>
    public interface IAudioPluginHost
    {
        /// <summary>
        /// The source argument lets the host tell which plugin logged.
        /// </summary>
        void LogMessage(IAudioPlugin source, TraceLevel severity, string message);
        DirectoryInfo GetOutputPath();
        double GetTempo();
    }

    /// <summary>
    /// Being a command target lets SetPluginSetting and SetPluginControl commands reach the plugin.
    /// </summary>
    public interface IAudioPlugin : ICommandTarget
    {
        void Configure(List<IConfigItem> configuration);

        //  Interface methods to allow external setting of a generic key/value pair
        //  and to allow external setting of plugin controls (on a key/value basis)
        void SetPluginSetting(string key, string value);
        void SetPluginControl(string key, double value);

        // -- Buffer Assignment --
        //      The plugin executive is responsible for creating the buffers assigned to each
        //      plugin based on the config information.  After that the plugin will be initialized
        //      providing the buffers to the plugin before Open is called and after all the plugins
        //      have been established.
        //
        //      This will be useful for plugins that have high order delay needs such as convolutions,
        //      pitch shifting or delays with long delta.  The plugin will be able to access the samples
        //      at any offset within the hard limit of the plugin.
        void AssignOutputBuffer(int channelNum, IAudioBuffer buffer);
        void AssignInputBuffer(int channelNum, IAudioBuffer buffer);

        /// <summary>
        /// Expected order is Configure, buffer assignment, Open, Process calls, then Close.
        /// </summary>
        void Open();
        void Process(int count);
        void Close();
    }
}
