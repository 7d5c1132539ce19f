using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Runs the built BelraRia.exe as its users do, with mono-service in the foreground, from a
    /// folder of its own with a.wav (5 s) in MEDIA/ there; stops it with a plain kill.
    /// </summary>
    sealed class Service : IDisposable
    {
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "service" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly Process Process;

        public Service()
        {
            foreach (var file in new[] { "BelraRia.exe", "ZalraTro.dll", "ERR_ThreadSafeLogger.dll", "NAudio.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Dir, file));
            }
            Wav.Write(Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, "MEDIA")).FullName, "a.wav"), 5);
            Process = Process.Start(new ProcessStartInfo("mono-service", "-l:belraria.lock --no-daemon BelraRia.exe") { WorkingDirectory = Dir, UseShellExecute = false });
            for (int i = 0; i < 200 && !Log().Contains("TCP WAITING FOR CONNECTION"); i++) Thread.Sleep(50);
        }

        public string Log()
        {
            var file = Directory.GetFiles(Dir, "log*AudioPlayerWSETV2_*.txt").FirstOrDefault();
            if (file == null) return "";
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd();
        }

        /// <summary>
        /// Sends the pid in the lock file a plain kill; true when the process then ends.
        /// </summary>
        public bool Stop()
        {
            Process.Start("kill", File.ReadAllText(Path.Combine(Dir, "belraria.lock")).Trim()).WaitForExit();
            return Process.WaitForExit(10000);
        }

        public void Dispose()
        {
            if (!Process.HasExited && !Stop()) Process.Kill();
            Directory.Delete(Dir, true);
        }
    }
}
