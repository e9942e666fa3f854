namespace Zalvatia.Core.PluginLib
{
    /// <summary>
    /// This interface is implemented by plugins that provide buffers to be shared with
    /// adjacent plugins in processing chain
    /// </summary>
    public interface IAudioBuffer
    {
        /// <summary>
        /// Adjacent plugins in the chain share this buffer, one writing and the next reading.
        /// </summary>
        void Write(double[] data, int count);
        double[] Read(int count);

    }
}
