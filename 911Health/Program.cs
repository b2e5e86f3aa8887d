/*
 * Polls registry timestamps and health values for Teledac and three other modules, and turns each
 * into an Ok or Alarm status. Each status change is logged to the console, and each status is
 * written to its OPC DA item when an item name is set. Main builds the OPC DA server from settings
 * and runs one check. It then starts a one-shot 10-second timer whose handler checks again and
 * restarts it. The four status fields keep their values between checks, so only transitions are
 * logged.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Win32;
using Opc;
using OpcCom;
using _911Health.Properties;

namespace _911Health
{
    class Program
    {
        static string RegistryRoot = @"HKEY_CURRENT_USER\SOFTWARE\Specter Instruments\";
        static System.Timers.Timer stateTimer;
        static Opc.Da.Server opcDaServer = null;

        /// <summary>
        /// The enum value is what gets written to OPC. Unknown is only the starting value, so the
        /// first check logs a change for every module.
        /// </summary>
        enum Status
        {
            Ok = 0,
            Alarm,
            Unknown
        }

        static Status m_TeledacStatus = Status.Unknown;
        static Status m_Mobile911Status = Status.Unknown;
        static Status m_SmsStatus = Status.Unknown;
        static Status m_IpStatus = Status.Unknown;

        /// <summary>
        /// Parses the Time value as year:day-of-year:hour:minute:second in UTC. For example,
        /// "2020:032:06:00:00" gives 1 Feb 2020 06:00 UTC. A missing key, a missing value or an
        /// unparsable value falls back to year 1, so the age is huge and the module counts as
        /// stale.
        /// </summary>
        static double SecondsSinceUpdate(string registryKey)
        {
            DateTime updateTimeStamp;

            string time = (String)Registry.GetValue(RegistryRoot + registryKey, @"Time", "0001:001:00:00:00");
            if (time == null)
            {
                time = "0001:001:00:00:00";
            }

            String[] parts = time.Split(':');
            try
            {
                updateTimeStamp = DateTime.SpecifyKind((new DateTime(Convert.ToInt32(parts[0]), 1, 1, Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]))).AddDays(Convert.ToInt32(parts[1]) - 1), DateTimeKind.Utc);
            }
            catch (Exception)
            {
                updateTimeStamp = DateTime.SpecifyKind(new DateTime(1, 1, 1, 0, 0, 0), DateTimeKind.Utc);
            }

            return (DateTime.UtcNow - updateTimeStamp).TotalSeconds;
        }

        /// <summary>
        /// Logs only when the status changes, but writes to OPC on every call, connecting and
        /// disconnecting each time. An empty item name skips the write.
        /// </summary>
        static void UpdateStatus(string ModuleName, ref Status OldStatus, Status NewStatus, string OPCDA_ModuleItem)
        {
            if (OldStatus != NewStatus)
            {
                Console.WriteLine("{0} status changing from {1} to {2} at {3}.", ModuleName, OldStatus, NewStatus, DateTime.Now);
                OldStatus = NewStatus;
            }

            if (OPCDA_ModuleItem != "")
            {
                opcDaServer.Connect();
                Opc.Da.ItemValue itemValue = new Opc.Da.ItemValue(OPCDA_ModuleItem);

                itemValue.Value = NewStatus;

                // A failed write still disconnects, so the next tick can connect again.
                try
                {
                    opcDaServer.Write(new[] { itemValue });
                }
                finally
                {
                    opcDaServer.Disconnect();
                }
            }
        }

        static void MonitorModuleHealth(string ModuleName, ref Status OldStatus, Status TeledacStatus, string OPCDA_ModuleItem)
        {
            string health = (String)Registry.GetValue(RegistryRoot + ModuleName, @"Health", "");
            if (health == null)
            {
                health = "";
            }
            Status newStatus;

            // Alarm if Teledac is not Ok, if the module's timestamp is 30 seconds old or more, or
            // if Health is anything but exactly "OK" or "STANDBY". A missing Health value counts
            // as Alarm.
            if (TeledacStatus != Status.Ok || SecondsSinceUpdate(ModuleName) >= 30 || (health != "OK" && health != "STANDBY"))
            {
                newStatus = Status.Alarm;
            }
            else
            {
                newStatus = Status.Ok;
            }
            UpdateStatus(ModuleName, ref OldStatus, newStatus, OPCDA_ModuleItem);
        }

        [HandleProcessCorruptedStateExceptions]
        static void MonitorHealth()
        {
            try
            {
                // Teledac is judged only by the age of its timestamp, with no Health check.
                Status newTeledacStatus = (SecondsSinceUpdate(@"Teledac") < 30) ? Status.Ok : Status.Alarm;
                UpdateStatus(@"Teledac", ref m_TeledacStatus, newTeledacStatus, Settings.Default.OPCDA_TeleDAC_item);

                MonitorModuleHealth("Mobile-911", ref m_Mobile911Status, newTeledacStatus, Settings.Default.OPCDA_Mobile911_item);
                MonitorModuleHealth("WIN911 SMS", ref m_SmsStatus, newTeledacStatus, Settings.Default.OPCDA_WIN911SMS_item);
                MonitorModuleHealth("WIN911 IP", ref m_IpStatus, newTeledacStatus, Settings.Default.OPCDA_WIN911IP_item);
            }
            catch (Exception Ex)
            {
                // An exception skips the remaining modules for this check. The timer handler still
                // restarts the timer, so the next check retries them all.
                Console.WriteLine("Error: " + Ex.Message + "  " + Ex.InnerException);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private static void MonitorHealthEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            MonitorHealth();
            // The next tick is counted from the end of this check, so checks never overlap.
            stateTimer.Start();
        }

        [HandleProcessCorruptedStateExceptions]
        static void Main(string[] args)
        {
            Console.WriteLine("WIN-911 Health Monitor started at " + DateTime.Now + ".");
            Console.WriteLine("");
            try
            {
                opcDaServer = new Opc.Da.Server(new OpcCom.Factory(), new Opc.URL("opcda://" + Settings.Default.OPCDA_machineName + @"/" + Settings.Default.OPCDA_serverClass));
                MonitorHealth();
                // AutoReset is false, so each elapse fires once and MonitorHealthEvent restarts
                // the timer.
                stateTimer = new System.Timers.Timer(10000);
                stateTimer.Elapsed += new System.Timers.ElapsedEventHandler(MonitorHealthEvent);
                stateTimer.AutoReset = false;
                stateTimer.Start();
            }
            catch (Exception Ex)
            {
                Console.WriteLine("Error: " + Ex.Message + "  " + Ex.InnerException);
            }

            // Timer callbacks run on pool threads, so the main thread must stay alive. If setup
            // throws, the process keeps running but no timer is started.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
