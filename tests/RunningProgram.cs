using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The tests start servers and programs on fixed ports and in the one user registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A program of the build run under Mono, as users run it here, with its output lines, its
    /// event log folder and its lock file in a folder of its own. Disposing ends it.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);
        readonly Process _process;
        readonly List<string> _lines = new List<string>();
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        RunningProgram(string command, string arguments)
        {
            Directory.CreateDirectory(_folder);
            var start = new ProcessStartInfo(command, string.Format(arguments, _folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + _folder;
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            _process.BeginOutputReadLine();
        }

        public static RunningProgram Start(string exe, string arguments = "")
        {
            return new RunningProgram("mono", exe + " " + arguments);
        }

        public static RunningProgram Service(string exe)
        {
            return new RunningProgram("mono-service", "--no-daemon -l:{0}/service.lock " + exe);
        }

        public string[] Lines
        {
            get { lock (_lines) return _lines.ToArray(); }
        }

        /// <summary>
        /// The text of every event log entry written so far, in order.
        /// </summary>
        public string EventLog
        {
            get
            {
                string log = Path.Combine(_folder, "Application");
                if (!Directory.Exists(log)) return string.Empty;
                return string.Concat(Directory.GetFiles(log, "*.log")
                    .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                    .Select(File.ReadAllText));
            }
        }

        public void WaitForLine(string line)
        {
            Until(() => Lines.Contains(line), "the line " + line);
        }

        public void WaitForLog(string text)
        {
            Until(() => EventLog.Contains(text), "the event log entry " + text);
        }

        public static void Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Patience) throw new TimeoutException("No " + what + " within " + Patience);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Ends the program as a service manager does: SIGTERM, which calls OnStop.
        /// </summary>
        public void Terminate()
        {
            Process.Start("kill", _process.Id.ToString()).WaitForExit();
            Assert.True(_process.WaitForExit((int)Patience.TotalMilliseconds));
        }

        public void Dispose()
        {
            // Kill throws for a program that has ended, as the outbound bridge's pipe loop ends its process on Linux.
            try { _process.Kill(); }
            catch (InvalidOperationException) { }
            _process.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
