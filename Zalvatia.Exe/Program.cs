/*
 * Command-line entry point that reads options and a file path, builds a music engine at the chosen
 * sample rate, loads the file and renders it, then prints how long the render took. A Client
 * instance is handed to the engine as its host; it prints progress and messages to the console and
 * always lets the engine continue. Any exception during parsing, loading or rendering is printed,
 * and the program waits for a key press.
 */
using System;
using System.Diagnostics;
using System.IO;
using Zalvatia.Core.MusicLib;

namespace Zalvatia.Exe
{
    static class Program
    {
        static void Main(string[] args)
        {
            int sampleRate = 48000;
            IMusicEngine engine = null;
            string filePath = null;
            int? startBeat = null;
            int? endBeat = null;

            if (args.Length == 0)
            {
                Console.WriteLine("");
                Console.WriteLine("Usage:");
                Console.WriteLine("");
                Console.WriteLine(@"Zalvatia.exe ""filename.xaml"" [ -rate=<sample rate> ] [ -start=<beat number> -end=<beat number> ]");
                Console.WriteLine("");
                return;
            }

            try
            {
                foreach (string arg in args)
                {
                    if (arg.StartsWith("-"))
                    {
                        // Options must be written as name=value: a dash argument without "="
                        // leaves pair[1] out of range and ends in the catch block. Unrecognised
                        // names fall through the switch and are ignored.
                        var pair = arg.Split('=');
                        var option = pair[0].ToLower();
                        var value = pair[1];

                        switch(option)
                        {
                            case "-rate":
                                sampleRate = int.Parse(value);
                                break;
                            case "-start":
                                startBeat = int.Parse(value);
                                break;
                            case "-end":
                                endBeat = int.Parse(value);
                                break;
                        }

                    }
                    else
                    {
                        // Any argument without a dash is taken as the file path, so the last one
                        // wins. If none is given, filePath stays null and building the FileInfo
                        // throws.
                        filePath = arg;
                    }
                }

                engine = new MusicEngine(new Client(), sampleRate);
                engine.Load(new FileInfo(filePath));

                // The timing covers rendering only, not loading.
                var startTime = DateTime.Now;

                // A beat range applies only when both bounds are given; "-start=4" alone still
                // renders the whole piece.
                if (!startBeat.HasValue || !endBeat.HasValue)
                    engine.Render();
                else
                    engine.Render( startBeat.Value, endBeat.Value );

                var endTime = DateTime.Now;

                Console.WriteLine("Rendering time : {0}", endTime - startTime);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR : " + ex.Message);
                Console.ReadKey();
            }
        }
    }

    class Client : IMusicEngineHost
    {
        public bool ShouldContinue()
        {
            return true;
        }

        public void LogProgress(int progress, int total)
        {
            // Prints lines such as "3 of 10".
            Console.WriteLine("{0} of {1}", progress, total);
        }

        public void LogMessage(IMusicEngine source, TraceLevel severity, string message)
        {
            Console.WriteLine("{0} :: {1}", severity, message);
        }
    }
}
