/*
 * Static helpers that build one cycle of a waveform as an array by summing cosine harmonics, and
 * that read one channel of interleaved 16-bit audio from a file as values in [-1, 1).
 */
using System;
using System.IO;

namespace Zalvatia.Native.PluginBase
{
    public static class Utilities
    {
        #region Fields

        public static double TwoPi = 2.0 * Math.PI;

        public static Random Random = new Random();

        #endregion

        #region Methods
        /// <summary>
        /// Sums size/2 harmonics. Harmonic j has amplitude 1/j^decay, is shifted by phasePer*(j-1)
        /// cycles and is scaled by a cosine comb. With decay 1 and phasePer, combFreq and combPhase
        /// all 0, element k is the sum of cos(2π j k/size)/j. Cost grows with the square of size.
        /// </summary>
        public static double[] BuildFourierBasicWaveform(int size, double decay, double phasePer, double combFreq, double combPhase)
        {
            var terms = size / 2;
            var waveArr = new double[size];            
            for (var i = 0; i < terms; i++)
            {
                var j = i + 1;
                var amp = 1.0 / Math.Pow(j, decay);
                var phase = phasePer * i;
                var combVal = Math.Cos(TwoPi * (combFreq * i + combPhase));
                for (var k = 0; k < size; k++)
                {
                    double angle = (double)k / size;
                    waveArr[k] += amp * combVal * Math.Cos(TwoPi * (j * angle + phase));
                }
            }

            return waveArr;
        }

        public static double[] BuildFourierNoiseWaveform(int size, int? seed)
        {
            var maxAmp = 10.0;
            var terms = size / 2;
            var waveArr = new double[size];

            var random = (seed.HasValue) ? new Random(seed.Value) : new Random();

            // Random harmonic amplitudes lie in [0, 10/terms). A size below 2 leaves the loop
            // empty and returns zeros.
            double ampPer = maxAmp / terms;
            for (var i = 0; i < terms; i++)
            {
                var j = i + 1;                
                var amp = ampPer * random.NextDouble();
                for (var k = 0; k < size; k++)
                {
                    double angle = (double)k / size;
                    waveArr[k] += amp * Math.Cos(TwoPi * (j * angle));
                }
            }

            return waveArr;
        }

        public static double[] LoadSample(FileInfo fileInfo, int channel, int channelCount, int skipBytes, int length)
        {
            // Assumes that signal is 16-bit encoded
            int bytesPerSample = 2;

            byte[] bytes = File.ReadAllBytes(fileInfo.FullName);
            double[] sample = new double[length];
            // Interleaved layout: channel 1 of 2 with no skipped bytes reads the values at byte
            // offsets 2, 6, 10 and so on, in the machine's byte order.
            int index = bytesPerSample * channel + skipBytes;
            int period = bytesPerSample * channelCount;
            for (int i = 0; i < length; i++)
            {
                sample[i] = BitConverter.ToInt16(bytes, index) / 32768.0;
                index += period;
            }

            return sample;
        }

        #endregion
    }
}
