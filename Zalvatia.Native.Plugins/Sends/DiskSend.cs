/*
 * Records a send's input to a raw file of 16-bit samples with no header. Open creates the output
 * folder if needed and opens the file; each Process block clips the gained input to [-1, 1],
 * converts it to shorts and writes them, interleaving two inputs when ChannelCount is not 1; Close
 * releases the file.
 */
using Zalvatia.Core.PluginLib;
using Zalvatia.Native.PluginBase;
using System.IO;

namespace Zalvatia.Native.Plugins.Sends
{
    public class DiskSend : Send
    {
        FileStream _stream;

        public DiskSend(IAudioPluginHost host, int sampleRate) 
            : base(host, sampleRate)
        {
            this.FilenameBase = "output";
            this.FilenameExt = "raw";
            this.ChannelCount = 1;
        }

        public string FilenameBase { get; set; }

        public string FilenameExt { get; set; }

        private int _channelCount = 1;
        public int ChannelCount { get { return _channelCount; } set { _channelCount = value; } } // 1 = mono, 2 = stereo

        public override void Open()
        {
            _stream = null;

            // The host's output folder is created on first use, so the file can be created inside
            // it.
            if (!_host.GetOutputPath().Exists)
            {
                _host.GetOutputPath().Create();
            }

            // The file name is FilenameBase.FilenameExt; File.Create replaces any existing file of
            // that name.
            _stream = File.Create(Path.Combine(_host.GetOutputPath().FullName, string.Format("{0}.{1}", this.FilenameBase, this.FilenameExt)));
        }

        public override void Process(int count)
        {
            if (_stream != null)
            {
                // Any channel count other than 1 takes the stereo path, reading exactly two
                // inputs.
                if (_channelCount == 1)
                {
                    var bufferIn = GetInputBuffer(0).Read(count);

                    for (var i = 0; i < count; i++)
                    {
                        double ampIn = _gain * bufferIn[i];
                        if (ampIn < -1.0)
                        {
                            ampIn = -1.0;
                        }
                        else if (ampIn > 1.0)
                        {
                            ampIn = 1.0;
                        }
                        // Clipped values map to the short range, with the cast truncating toward
                        // zero: 1.0 gives 32767, -1.0 gives -32767, and 0.5 gives 16383.
                        short valOut = (short)(32767.5 * ampIn);
                        var bytesOut = System.BitConverter.GetBytes(valOut);
                        // BitConverter uses the machine's byte order, so the file's endianness
                        // follows the platform.
                        _stream.Write(bytesOut, 0, 2);
                    }
                }
                else
                {
                    var bufferIn0 = GetInputBuffer(0).Read(count);
                    var bufferIn1 = GetInputBuffer(1).Read(count);

                    for (var i = 0; i < count; i++)
                    {
                        double ampIn = _gain * bufferIn0[i];
                        if (ampIn < -1.0)
                        {
                            ampIn = -1.0;
                        }
                        else if (ampIn > 1.0)
                        {
                            ampIn = 1.0;
                        }
                        short valOut = (short)(32767.5 * ampIn);
                        var bytesOut = System.BitConverter.GetBytes(valOut);
                        // Frames are interleaved, with input 0 before input 1 for each sample.
                        _stream.Write(bytesOut, 0, 2);

                        ampIn = _gain * bufferIn1[i];
                        if (ampIn < -1.0)
                        {
                            ampIn = -1.0;
                        }
                        else if (ampIn > 1.0)
                        {
                            ampIn = 1.0;
                        }
                        valOut = (short)(32767.5 * ampIn);
                        bytesOut = System.BitConverter.GetBytes(valOut);
                        _stream.Write(bytesOut, 0, 2);
                    }
                }

                // Flushed each block, so data reaches the file before Close.
                _stream.Flush();
            }
        }

        public override void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                // Clearing the stream makes Process a no-op until Open runs again, and makes a
                // second Close harmless.
                _stream = null;
            }
        }
    }
}
