/*
 * Runs an external program with a hidden window and gathers its non-blank stdout and stderr lines,
 * mixed in order of arrival. A static lock lets only one run happen at a time, because the lines
 * go into one shared static list. The call returns those lines as an array, or null if anything
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GALTANEX.DeviceService.Extensions
{
    public class ExcuteAppHelper
    {
        private static object syncRoot = new object();
        private static List<string> outputLines = new List<string>();

        public static string[] RunCmd(string fileName, params string[] param)
        {
            lock (syncRoot)
            {
                try
                {
                    // Clearing first means the shared list never carries lines from an earlier
                    // run.
                    outputLines.Clear();
                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = fileName;
                        // Arguments are joined with single spaces and not quoted, so an argument
                        // containing spaces becomes several arguments.
                        process.StartInfo.Arguments = string.Join(" ", param);

                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.RedirectStandardInput = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.UseShellExecute = false;
                        process.OutputDataReceived += new DataReceivedEventHandler(OnDataReceived);
                        process.ErrorDataReceived += new DataReceivedEventHandler(OnDataReceived);
                        process.Start();
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();

                        // When the process exits within 5 s, the parameterless WaitForExit also
                        // waits for the async readers to finish. On timeout the process is not
                        // killed, and only the lines read so far are returned.
                        if (process.WaitForExit(5000))
                            process.WaitForExit();
                        // Stopping the readers and unhooking the handlers keeps later output from
                        // reaching the list.
                        process.CancelErrorRead();
                        process.CancelOutputRead();
                        process.OutputDataReceived -= new DataReceivedEventHandler(OnDataReceived);
                        process.ErrorDataReceived -= new DataReceivedEventHandler(OnDataReceived);
                        process.Close();

                    }
                    return outputLines.ToArray();
                }
                catch (Exception)
                {

                }
            }


            return null;
        }

        /// <summary>
        /// Called on thread-pool threads for both streams, which is why it takes its own lock.
        /// Null, empty and whitespace-only lines are dropped.
        /// </summary>
        private static void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            if(!string.IsNullOrWhiteSpace(e.Data))
                lock (outputLines)
                    outputLines.Add(e.Data);
        }
    }
}
