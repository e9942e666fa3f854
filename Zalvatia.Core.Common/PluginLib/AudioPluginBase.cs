/*
 * Abstract base for audio plugins that keeps the host and sample rate and leaves Open, Process and
 * Close to subclasses, while the configuration and key/value hooks do nothing unless overridden.
 */
using System.Collections.Generic;
using Zalvatia.Core.Common;

namespace Zalvatia.Core.PluginLib
{
    public abstract class AudioPluginBase
    {   
        protected AudioPluginBase(IAudioPluginHost host, int sampleRate)
        {
            _host = host;
            _sampleRate = sampleRate;
            // Sample period in seconds, for example 48000 gives about 20.8 microseconds, and a
            // zero rate gives infinity rather than an exception.
            _sampleTime = 1.0 / sampleRate;
        }

        public virtual void Configure(List<IConfigItem> configuration)
        {
        }

        public virtual void SetPluginSetting(string key, string value)
        {
        }

        public virtual void SetPluginControl(string key, double value)
        {
        }

        protected IAudioPluginHost _host = null;

        public abstract void Open();
        public abstract void Process(int count);
        public abstract void Close();

        protected int _sampleRate = 48000;
        protected double _sampleTime = (1.0 / 48000);

    }
}
