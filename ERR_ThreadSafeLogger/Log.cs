/*
 * Appends timestamped messages to a per-day text file named from a prefix, with one lock shared by
 * all instances.
 */
using System;
using System.IO;

namespace ERR_ThreadSafeLogger
{
    public class Log
    {
        string prefix = "";
        public Log(string file_prefix) { prefix = file_prefix; }

        private static Object obLock = new Object();
        public void Write(string message)
        {
            lock (obLock)
            {
                // Slashes in the short date become dashes so they are not read as folder
                // separators.
                using (StreamWriter sw = File.AppendText(prefix + "_" + DateTime.Today.ToShortDateString().Replace('/', '-') + ".txt" ))
                {
                    try
                    {
                        DateTime now = DateTime.Now;
                        // Milliseconds are appended because the default time string omits them.
                        sw.WriteLine(now + "." + now.Millisecond   + ": " + message );
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
