using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 911Health as it runs: a process under Mono that reads the modules' Time and Health from the
    /// registry and writes their status through the OPC DA stand-in.
    /// </summary>
    public class HealthMonitorTests : IDisposable
    {
        const string Root = @"SOFTWARE\Specter Instruments\";
        const string Write = "OPC DA write opcda://127.0.0.1/SWToolbox.TOPServer.V5 SCADA.WIN911SystemTags.SystemHealth.";

        static string Fresh
        {
            get { var now = DateTime.UtcNow; return string.Format("{0}:{1:000}:{2:HH:mm:ss}", now.Year, now.DayOfYear, now); }
        }

        static void SetModule(string module, string time, string health)
        {
            // Mono writes a key's values to its file when the key is closed.
            using (var key = Registry.CurrentUser.CreateSubKey(Root + module))
            {
                key.SetValue("Time", time);
                if (health != null) key.SetValue("Health", health);
            }
        }

        static string Change(string module, string from, string to)
        {
            return module + " status changing from " + from + " to " + to;
        }

        static void WaitForChange(RunningProgram monitor, string change)
        {
            RunningProgram.Until(() => monitor.Lines.Any(l => l.StartsWith(change + " at ")), change);
        }

        [Fact]
        public void ReportsEachModuleAtStartAndWritesAgainOnEachCheck()
        {
            SetModule("Teledac", Fresh, null);
            SetModule("Mobile-911", Fresh, "OK");
            SetModule("WIN911 SMS", Fresh, "STANDBY");
            SetModule("WIN911 IP", "2020:032:06:30:00", "OK");

            using (var monitor = RunningProgram.Start("911Health.exe"))
            {
                monitor.WaitForLine(Write + "WIN911_IP_Alarm = 1");
                Assert.Equal(new[]
                {
                    Change("Teledac", "Unknown", "Ok"), Write + "TeleDAC_Alarm = 0",
                    Change("Mobile-911", "Unknown", "Ok"), Write + "Mobile-911_Alarm = 0",
                    Change("WIN911 SMS", "Unknown", "Ok"), Write + "WIN911_SMS_Alarm = 0",
                    Change("WIN911 IP", "Unknown", "Alarm"), Write + "WIN911_IP_Alarm = 1"
                }, monitor.Lines.Skip(2).Take(8).Select(l => l.Split(new[] { " at " }, StringSplitOptions.None)[0]));

                // The next check, 10 s on, writes every item again and prints no change. Mono keeps
                // the registry it has read in memory, so a change made by another process is not
                // seen here.
                RunningProgram.Until(() => monitor.Lines.Count(l => l == Write + "WIN911_IP_Alarm = 1") == 2, "second check");
                Assert.Equal(4, monitor.Lines.Count(l => l.Contains(" status changing from ")));
            }
        }

        [Fact]
        public void TeledacAlarmForcesEveryModuleToAlarm()
        {
            SetModule("Teledac", "not a time", null);
            SetModule("Mobile-911", Fresh, "OK");

            using (var monitor = RunningProgram.Start("911Health.exe"))
            {
                WaitForChange(monitor, Change("Teledac", "Unknown", "Alarm"));
                WaitForChange(monitor, Change("Mobile-911", "Unknown", "Alarm"));
                monitor.WaitForLine(Write + "Mobile-911_Alarm = 1");
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Root, false);
        }
    }
}
