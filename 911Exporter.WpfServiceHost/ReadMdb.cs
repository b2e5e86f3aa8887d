/*
 * Reads WIN-911 configuration from an Access .mdb over ODBC into public lists, and reports each
 * step on the MainWindow status text, detail text and progress bar. LoadMdb builds the connection
 * string. PopulateFromMdb opens one connection and reads the data sources first, stopping if there
 * are none. It then reads the digital, analog and watchdog tables, and reads the Tagname table
 * only if one of those gave rows. Each table reader replaces its own list and maps columns by
 * position. Any exception on the way is caught once and shown as a failure. The code sets WPF
 * controls directly, so it must run on the window's own thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using _911Exporter.WpfServiceHost.WIN911Type;

namespace _911Exporter.WpfServiceHost
{
     /// <summary>
     /// Must be built with the window it reports to, because every step writes that window's
     /// status, detail and progress controls.
     /// </summary>
     class ReadMdb
    {
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// PopulateFromMdb reads this list right after PopulateAccess to decide whether any tag
        /// table is read at all.
        /// </summary>
        public List<accessType> _Access = new List<accessType>();
        public List<tagType> _Tags = new List<tagType>();
        public List<digitalType> _Digitals = new List<digitalType>();
        public List<analogType> _Analogs = new List<analogType>();
        public List<watchdogType> _Watchdogs = new List<watchdogType>();
        /// <summary>
        /// Hidden, so every instance gets its window through the public constructor.
        /// </summary>
        private ReadMdb(){}
        public ReadMdb(MainWindow window)
        {
            _mainWindow = window;
        }

        /// <summary>
        /// A missing file only updates the status text. Sources are emptied first, so a later load
        /// keeps none of an earlier one's; the other lists keep whatever they already held.
        /// </summary>
        public void LoadMdb(string targetMdb)
        {
            _Access.Clear();
            if (File.Exists(targetMdb))
            {
                var mdbConnectionTemplate = "Driver={0};Dbq={1};";
                var connectionDriver = "{Microsoft Access Driver (*.mdb)}";
                // For targetMdb "cfg.mdb" this gives "Driver={Microsoft Access Driver
                // (*.mdb)};Dbq=cfg.mdb;".
                var connection = string.Format(mdbConnectionTemplate, connectionDriver, targetMdb);
                PopulateFromMdb(connection);
            }
            else
            {
                UpdateStatus("Specified file does not exist", targetMdb);
            }
        }

        /// <summary>
        /// The connection stays open through every query and is disposed at the end. Each Populate
        /// method fully enumerates its reader inside AddRange, so that reader is closed before the
        /// next command runs.
        /// </summary>
        private void PopulateFromMdb(string connectionString)
        {
            using (var cnn = new OdbcConnection(connectionString))
            {
                try
                {
                    cnn.Open();
                    PopulateAccess(cnn);
                    // Tag tables are read only when at least one joined data source row exists.
                    if (_Access.Any())
                    {
                        PopulateDigitals(cnn);
                        PopulateAnalogs(cnn);
                        PopulateWatchdogs(cnn);
                        // Tagname rows are loaded only when at least one digital, analog or
                        // watchdog row was found.
                        if (_Digitals.Any() || _Analogs.Any() || _Watchdogs.Any())
                        {
                            PopulateTags(cnn);
                        }
                        else
                        {
                            UpdateStatus("No Tags defined in mdb", "");
                        }
                    }
                    else
                    {
                        UpdateStatus("No compatable Data Source defined in mdb", "");
                        // Nothing more will load, so the bar stops its busy animation here.
                        _mainWindow.progressBar1.IsIndeterminate = false;
                        _mainWindow.progressBar1.UpdateLayout();
                    }
                }
                catch (Exception ex)
                {
                    // Also catches FormatException from the Parse calls, because the rows are
                    // parsed during AddRange inside these calls. A list cleared before the failure
                    // is left as it was when the exception was thrown.
                    UpdateStatus("Failure accessing mdb file", ex.Message);
                    _mainWindow.progressBar1.IsIndeterminate = false;
                    _mainWindow.progressBar1.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Every call beeps. A load that runs through all four tag tables makes eight calls, two
        /// per table.
        /// </summary>
        private void UpdateStatus(string status, string detail = "")
        {
            SystemSounds.Beep.Play();
            _mainWindow.StatusText.Text = status;
            _mainWindow.StatusText.UpdateLayout();
            _mainWindow.DetailText.Text = detail;
            _mainWindow.DetailText.UpdateLayout();
        }

        private void PopulateAccess(OdbcConnection conn)
        {
            // Returning here leaves _Access empty, so PopulateFromMdb reports that no data source
            // is defined.
            if (conn == null || conn.State != ConnectionState.Open) return;
            var command = conn.CreateCommand();
            // The inner join drops DDE rows that have no Source Types row with the same access
            // name. The aliases are the exact names that ProcessAccessResults matches on.
            command.CommandText = string.Join(" ", new[]
            {
                "SELECT",
                "[DDE].[szAccess Name] AS [AccessName],",
                "[DDE].[szApplication Name] AS [ApplicationName],",
                "[DDE].[szTopic Name] AS [TopicName],",
                "[Source Types].[szSource Type] AS [SourceType]",
                "FROM",
                "[DDE] INNER JOIN [Source Types]",
                "ON",
                "[DDE].[szAccess Name] = [Source Types].[szAccess Name];"
            });
            using (var dataReader = command.ExecuteReader())
                ProcessAccessResults(dataReader);

        }

        /// <summary>
        /// Fields are matched by column name rather than position. A row is added to _Access when
        /// its SourceType column is reached. The query lists SourceType last, so AccessName,
        /// ApplicationName and TopicName are already set when the detail line is built from them.
        /// </summary>
        private void ProcessAccessResults(OdbcDataReader results)
        {
            // Returning with _Access empty leads PopulateFromMdb to replace this message with its
            // own no-data-source text.
            if (!results.HasRows)
            {
                SystemSounds.Beep.Play();
                _mainWindow.StatusText.Text = "WIN-911 Data Source is not defined";
                _mainWindow.StatusText.UpdateLayout();
                _mainWindow.DetailText.Text = string.Empty;
                _mainWindow.DetailText.UpdateLayout();
                _mainWindow.progressBar1.IsIndeterminate = false;
                _mainWindow.progressBar1.UpdateLayout();
                return;
            }

            // 100 is only the starting capacity; the builder grows for longer detail lines.
            var details = new StringBuilder(String.Empty, 100);
            var rowAdded = false;
            while (results.Read())
            {
                var currentRow = new accessType();
                for (int i = 0; i < results.FieldCount; i++)
                {
                    _mainWindow.progressBar1.IsIndeterminate = true;
                    _mainWindow.progressBar1.UpdateLayout();
                    if (results.GetName(i) == "AccessName")
                    {
                        currentRow.AccessName = results.GetString(i);
                    }
                    if (results.GetName(i) == "ApplicationName")
                    {
                        currentRow.ApplicationName = results.GetString(i);
                    }
                    if (results.GetName(i) == "TopicName")
                    {
                        currentRow.TopicName = results.GetString(i);
                    }
                    if (results.GetName(i) == "SourceType")
                    {
                        currentRow.SourceType = results.GetString(i);
                        _Access.Add(currentRow);
                        // For an "OPC Data Server" source, BeautifiedAccessName drops the first
                        // nine characters of the access name. Any other source type shows the name
                        // unchanged.
                        details.Append(currentRow.BeautifiedAccessName).Append(" ").Append(currentRow.ApplicationName).Append(" ").Append(currentRow.TopicName);
                        rowAdded = true;
                    }
                    // The flag is set once per row, at the SourceType column, so the status and
                    // detail are shown once for each added row.
                    if (rowAdded)
                    {
                        rowAdded = false;
                        _mainWindow.StatusText.Text = "WIN-911 Data Source Definition";
                        _mainWindow.StatusText.UpdateLayout();
                        _mainWindow.DetailText.Text = details.ToString();
                        _mainWindow.DetailText.UpdateLayout();
                        _mainWindow.progressBar1.IsIndeterminate = true;
                        _mainWindow.progressBar1.UpdateLayout();
                        // Clearing the builder makes the next row's detail line start empty
                        // instead of adding to this one.
                        details.Clear();
                    }

                }
            }
        }
        /// <summary>
        /// Columns are taken by position: 0, 1, 3 and 5 to 11; columns 2 and 4 are ignored. A
        /// DBNull becomes "" through ToString, so int.Parse on column 7 throws when it is empty.
        /// That exception is caught in PopulateFromMdb.
        /// </summary>
        private void PopulateDigitals(OdbcConnection conn)
        {
            if (conn == null || conn.State != ConnectionState.Open) return;
            UpdateStatus("Loading WIN-911 Digital Tag Definitions");
            var command = new OdbcCommand("SELECT * FROM [Digital (Bitpick)];") { Connection = conn };
            // DataRecord is lazy, so no rows are read yet. The "Processing" status below appears
            // before any row is fetched.
            var rows = command.ExecuteReader().DataRecord();
            UpdateStatus("Processing WIN-911 Digital Tag Definitions");
            // Select is also lazy. This lambda, with its progress bar update, runs once per row
            // while AddRange enumerates.
            var digitals =
                rows.Select(row =>
                    {
                        _mainWindow.progressBar1.IsIndeterminate = true;
                        _mainWindow.progressBar1.UpdateLayout();
                        return new digitalType
                        {
                            TagName = row[0].ToString(),
                            AccessName = row[1].ToString(),
                            ItemName = row[3].ToString(),
                            AlarmEnabled = row[5].ToString(),
                            AlarmType = row[6].ToString(),
                            DigitalPriority = int.Parse(row[7].ToString()),
                            OnSound = row[8].ToString(), 
                            OffSound = row[9].ToString(), 
                            OnText = row[10].ToString(), 
                            OffText = row[11].ToString()
                        };
                    });
            // Clearing comes before enumeration, so a parse failure during AddRange leaves the
            // earlier digitals already removed.
            _Digitals.Clear();
            _Digitals.AddRange(digitals);
        }

        /// <summary>
        /// Columns 0, 1, 3, 5 to 19 and 25 to 28 are used; 2, 4, 14, 15 and 20 to 24 are not read.
        /// float.Parse follows the current culture, so the decimal separator expected in priority
        /// and limit columns depends on the machine's settings.
        /// </summary>
        private void PopulateAnalogs(OdbcConnection conn)
        {
            if (conn == null || conn.State != ConnectionState.Open) return;
            UpdateStatus("Loading WIN-911 Analog Tag Definitions");
            var command = new OdbcCommand("SELECT * FROM [Analog];") { Connection = conn };
            var rows = command.ExecuteReader().DataRecord();
            UpdateStatus("Processing WIN-911 Analog Tag Definitions");
            var analogs =
                rows.Select(row =>
                {
                    _mainWindow.progressBar1.IsIndeterminate = true;
                    _mainWindow.progressBar1.UpdateLayout();
                    return new analogType
                    {
                        TagName = row[0].ToString(),
                        AccessName = row[1].ToString(),
                        ItemName = row[3].ToString(),
                        Units = row[5].ToString(),
                        Alarm1Enabled = row[6].ToString(),
                        Alarm2Enabled = row[7].ToString(),
                        Alarm3Enabled = row[8].ToString(),
                        Alarm4Enabled = row[9].ToString(),
                        Alarm1Description = row[10].ToString(),
                        Alarm2Description = row[11].ToString(),
                        Alarm3Description = row[12].ToString(),
                        Alarm4Description = row[13].ToString(),
                        Alarm1Priority = float.Parse(row[16].ToString()),
                        Alarm2Priority = float.Parse(row[17].ToString()),
                        Alarm3Priority = float.Parse(row[18].ToString()),
                        Alarm4Priority = float.Parse(row[19].ToString()),
                        Alarm1Limit = float.Parse(row[25].ToString()),
                        Alarm2Limit = float.Parse(row[26].ToString()),
                        Alarm3Limit = float.Parse(row[27].ToString()),
                        Alarm4Limit = float.Parse(row[28].ToString())
                    };
                });
            _Analogs.Clear();
            _Analogs.AddRange(analogs);
        }

        /// <summary>
        /// Column 4 is parsed as float and column 9 as int. Either parse throws when its cell is
        /// empty, and the exception ends the whole load.
        /// </summary>
        private void PopulateWatchdogs(OdbcConnection conn)
        {
            if (conn == null || conn.State != ConnectionState.Open) return;
            UpdateStatus("Loading WIN-911 Watchdog Tag Definitions");
            var command = new OdbcCommand("SELECT * FROM [Watchdog Timer];") { Connection = conn };
            var rows = command.ExecuteReader().DataRecord();
            UpdateStatus("Processing WIN-911 Watchdog Tag Definitions");
            var watchdogs =
                rows.Select(row =>
                {
                    _mainWindow.progressBar1.IsIndeterminate = true;
                    _mainWindow.progressBar1.UpdateLayout();
                    return new watchdogType
                    {
                        TagName = row[0].ToString(),
                        AccessName = row[1].ToString(),
                        ItemName = row[3].ToString(),
                        WatchdogPriority = float.Parse(row[4].ToString()),
                        FailureText = row[5].ToString(),
                        OKText = row[6].ToString(),
                        FailureSound = row[7].ToString(),
                        OKSound = row[8].ToString(),
                        Timeout = int.Parse(row[9].ToString())
                    };
                });
            _Watchdogs.Clear();
            _Watchdogs.AddRange(watchdogs);
        }

        /// <summary>
        /// Columns 0 to 3 are copied as text; column 7 must hold an integer. Columns 4 to 6 are not
        /// read.
        /// </summary>
        private void PopulateTags(OdbcConnection conn)
        {
            if (conn == null || conn.State != ConnectionState.Open) return;
            UpdateStatus("Loading WIN-911 Tagname Definitions");
            var command = new OdbcCommand("SELECT * FROM [Tagname];") { Connection = conn };
            var rows = command.ExecuteReader().DataRecord();
            UpdateStatus("Processing WIN-911 Tagname Definitions");
            var tags =
                            rows.Select(row =>
                            {
                                _mainWindow.progressBar1.IsIndeterminate = true;
                                _mainWindow.progressBar1.UpdateLayout();
                                return new tagType
                                {
                                    TagName = row[0].ToString(),
                                    TagDescription = row[1].ToString(),
                                    TagGroup = row[2].ToString(),
                                    TagSound = row[3].ToString(),
                                    TagDataType = int.Parse(row[7].ToString()),
                                };
                            });
            // This list is filled only on the path where at least one alarm table had rows.
            // Otherwise it keeps what an earlier load put in it.
            _Tags.Clear();
            _Tags.AddRange(tags);
        }
    }
}
