/*
 * Wraps a plugin instance and keeps its input and output buffers by channel number. Connect
 * creates a channel's buffer the first time that channel is linked, hands it to the plugin, and
 * then links the output to the input. Later links reuse the same buffer, so one output can feed
 * several inputs and several outputs sum into one input. Because Mix adds, buffers are zeroed
 * before each frame.
 */
using System;
using System.Collections.Generic;
using Zalvatia.Core.Common;
using Zalvatia.Core.PluginLib;

namespace Zalvatia.Core.SynthLib
{
    class PluginProxy
    {
        public Type Type { get; set; }
        public IAudioPlugin Instance { get; set; }
        private Dictionary<int, AudioBuffer> _outputs = new Dictionary<int, AudioBuffer>();
        private Dictionary<int, AudioBuffer> _inputs = new Dictionary<int, AudioBuffer>();

        /// <summary>
        /// Make sure all the outputs are zero. Should be called before processing a frame.
        /// </summary>
        /// <param name="count"></param>
        public void ZeroOutputs(int count)
        {
            foreach (var buffer in _outputs.Values)
            {
                buffer.Zero(count);
            }
        }

        /// <summary>
        /// Make sure all the inputs are zero. Should be called before processing a frame.
        /// </summary>
        /// <param name="count"></param>
        public void ZeroInputs(int count)
        {
            foreach (var buffer in _inputs.Values)
            {
                buffer.Zero(count);
            }
        }

        public void SetInputGain(int channelNum, double gain)
        {
            // The dictionary indexer throws KeyNotFoundException for a channel that Connect has
            // not yet created.
            _inputs[channelNum].SetGain(gain);
        }

        public void SetOutputGain(int channelNum, double gain)
        {
            _outputs[channelNum].SetGain(gain);
        }

        private void AssignOutput(int channelNum, AudioBuffer buffer)
        {
            _outputs[channelNum] = buffer;
            // Instance must be set before any connection is made, since each new buffer is passed
            // to the plugin here.
            Instance.AssignOutputBuffer(channelNum, buffer);
        }

        private AudioBuffer GetOutput(int channelNum)
        {
            if (!_outputs.ContainsKey(channelNum))
                return null;
            else
                return _outputs[channelNum];
        }

        private void AssignInput(int channelNum, AudioBuffer buffer)
        {
            _inputs[channelNum] = buffer;
            Instance.AssignInputBuffer(channelNum, buffer);
        }

        private AudioBuffer GetInput(int channelNum)
        {
            if (!_inputs.ContainsKey(channelNum))
                return null;
            else
                return _inputs[channelNum];
        }

        /// <summary>
        /// Example: linking A's output 0 to B's input 1 and then to C's input 0 creates one output
        /// buffer on A with two targets, so a Write to it mixes the same samples into both inputs.
        /// </summary>
        public static void Connect(PluginProxy source, int sourceChannel, PluginProxy target, int targetChannel)
        {
            AudioBuffer output = source.GetOutput(sourceChannel);
            if (output == null)
            {
                output = new AudioBuffer();
                source.AssignOutput(sourceChannel, output);
            }
            AudioBuffer input = target.GetInput(targetChannel);
            if (input == null)
            {
                input = new AudioBuffer();
                target.AssignInput(targetChannel, input);
            }
            if (output != null && input != null)
            {
                output.Connect(input);
            }
        }
    }
}
