/*
 * Runs the exporter's startup and holds the translated data that the WCF service hands out. The
 * constructor writes a service config file if none exists, picks an mdb and/or ini path from the
 * command line, and creates the ClientServiceHost. It then falls back to the ini file for the mdb
 * path and calls ProcessRecords, which reads the mdb and fills _SourcesOpcda and _IFIXBlocks.
 * ClientService reads those public lists and posts status text through _SyncContext.
 * GenerateXmlFile writes the same lists to disk on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.ServiceModel.Discovery;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using _911Exporter.WpfServiceHost.ApolloType.OpcDa;
using _911Exporter.WpfServiceHost.Service;
using _911Exporter.WpfServiceHost.Translators;

using _911Exporter.WpfServiceHost.ApolloType.iFIX;

namespace _911Exporter.WpfServiceHost
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Given this window when built in the constructor; disposed in Window_Closing.
        /// </summary>
        private readonly ClientServiceHost          _ClientServiceHost;
        /// <summary>
        /// Captured when the field initializer runs, on the thread building the window.
        /// ClientService runs its UI updates through it because its calls arrive on other threads.
        /// </summary>
        public readonly SynchronizationContext      _SyncContext = SynchronizationContext.Current;
        /// <summary>
        /// These three start empty and are replaced, not filled, by ProcessRecords.
        /// </summary>
        public List<Source>                         _SourcesOpcda = new List<Source>();
        public List<Item>                           _ItemsOpcda = new List<Item>();
        public List<Block>                          _IFIXBlocks = new List<Block>();

        /// <summary>
        /// Copy of App.mArgs, so it is null when the program got no arguments.
        /// </summary>
        public static string[] args;
        /// <summary>
        /// Static so the static GetPathFromINI can read it; holds an uppercased ini path or is
        /// empty.
        /// </summary>
        public static string ini;
        /// <summary>
        /// Only ever set to true, when OPC DA sources are found, and never cleared, so it stays
        /// true for later ProcessRecords calls.
        /// </summary>
        public static bool bFound = false;
        public static bool bConfig;
        public static string config;
        /// <summary>
        /// Uppercased when taken from the command line; otherwise it holds whatever the ini setting
        /// returns.
        /// </summary>
        public string mdb;
        /// <summary>
        /// Set by GenerateXmlFile to the file it writes.
        /// </summary>
        public string xml;
        public string _SourceType;

        public MainWindow()
        {
            GenerateConfig(); //Hardcodes a server config file to facilitate auto-discovery
            InitializeComponent();

            // Both paths are reset before parsing, so the mdb.Length test after the switch sees an
            // empty string when no mdb was given.
            ini = string.Empty;
            mdb = string.Empty;

            args = App.mArgs;

            //Exporter (mdb/ini/mdb & ini) or Discover Exporter (no args)
            if( args != null )
            {
                // The argument count selects the mode. None leaves both paths empty, one is taken
                // as an ini or an mdb by its extension, two must be mdb then ini, and more shows
                // the invalid-command message.
                switch( args.Length )
                {
                    case 0:
                        break;

                    case 1:
                        // Uppercased so the extension test ignores case: "plant.mdb" becomes
                        // "PLANT.MDB" and sets mdb. A path with neither extension sets nothing.
                        string path = args[0].ToUpper();
                        if( path.EndsWith( ".INI" ) ) ini = path;
                        if( path.EndsWith( ".MDB" ) ) mdb = path;
                        break;

                    case 2:
                        string mdbPath = args[0].ToUpper();
                        // If the first argument is not an mdb, neither path is set and no message
                        // is shown.
                        if( mdbPath.EndsWith( ".MDB" ) )
                        {
                            mdb = mdbPath;
                            string iniPath = args[1].ToUpper();
                            if( iniPath.EndsWith( ".INI" ) ) ini = iniPath; 
                            else
                            {
                                // A second argument that is not an ini clears both paths, so the
                                // mdb falls back to the ini lookup below. For example, "a.mdb
                                // b.txt" ends with both paths empty.
                                ini = string.Empty;
                                mdb = string.Empty;
                                StatusText.Text = "WIN-911 Exporter Service";
                                DetailText.Text = "Invalid command line - seeking WIN-911";
                                StatusText.UpdateLayout();
                                DetailText.UpdateLayout(); 
                            }
                        }
                        break;

                    default:
                        StatusText.Text = "WIN-911 Exporter Service";
                        DetailText.Text = "Invalid command line - seeking WIN-911";
                        StatusText.UpdateLayout();
                        DetailText.UpdateLayout(); 
                        break;
                }
            }

            // Created only after GenerateConfig has written the config file.
            _ClientServiceHost = new ClientServiceHost( this );
            // With no mdb from the command line, the path comes from the ini file's Configurator
            // setting. An ini passed alone on the command line is the one read.
            if( mdb.Length == 0 ) mdb = GetPathFromINI();

            string detail = "Target: " + mdb;

            StatusText.Text = "WIN-911 Exporter Service Active";
            DetailText.Text = detail;
            progressBar1.IsEnabled = true;
            StatusText.UpdateLayout();
            DetailText.UpdateLayout();

            // Runs inside the constructor, so the window is not shown until the mdb has been read
            // and translated.
            ProcessRecords();
        }

        public void ProcessRecords()
        {
            // LoadMdb fills the reader's lists, and _Access among them gates all translation
            // below.
            var readMdb = new ReadMdb( this );
            readMdb.LoadMdb( mdb );

            // With no access entries, the lists keep their previous contents and the status stays
            // as the constructor set it.
            if( readMdb._Access.Any() )
            {
                StatusText.Text = "Translating Tags for Apollo";
                StatusText.UpdateLayout();
                DetailText.Text = string.Empty;
                DetailText.UpdateLayout();
                progressBar1.IsIndeterminate = true;
                progressBar1.UpdateLayout();

                // Both translators read the same ReadMdb, and neither depends on the other's
                // result.
                _SourcesOpcda = TranslateOpcDa.GetSources( readMdb );
                _IFIXBlocks = TranslateiFIX.GetBlocks( readMdb );

                // The OPC DA outcome is reported first. The block check below may overwrite these
                // texts, using bFound to keep "waiting for Client" when sources exist.
                if( !_SourcesOpcda.Any() )
                { 
                    SystemSounds.Beep.Play();
                    StatusText.Text = "Nothing OCP defined or supported for Apollo";
                    StatusText.UpdateLayout();
                    DetailText.Text = "Seeking other data sources";
                    DetailText.UpdateLayout();
                    progressBar1.IsIndeterminate = false;
                    progressBar1.UpdateLayout();
                }
                else
                { 
                    StatusText.Text = "WIN-911 Exporter waiting for Client";
                    StatusText.UpdateLayout();
                    DetailText.Text = "Configuration translation started";
                    bFound = true;
                    DetailText.UpdateLayout();
                    progressBar1.IsIndeterminate = false;
                    progressBar1.UpdateLayout();
                }

                // Suppose sources exist but there are no blocks. bFound is true, so after the beep
                // the texts read "waiting for Client" and "Configuration translation completed".
                if( !_IFIXBlocks.Any() )
                {
                    SystemSounds.Beep.Play();
                    StatusText.Text = "Nothing iFIX defined or supported for Apollo";
                    if( bFound ) StatusText.Text = "WIN-911 Exporter waiting for Client";
                    StatusText.UpdateLayout();
                    DetailText.Text = "Aborted Export Attempt";
                    if( bFound ) DetailText.Text = "Configuration translation completed";
                    DetailText.UpdateLayout();
                    progressBar1.IsIndeterminate = false;
                    progressBar1.UpdateLayout();
                    return;
                }

                StatusText.Text = "WIN-911 Exporter waiting for Client";
                StatusText.UpdateLayout();
                DetailText.Text = "Configuration translation completed";
                DetailText.UpdateLayout();
                progressBar1.IsIndeterminate = false;
                progressBar1.UpdateLayout();
            }
        }

        /// <summary>
        /// Returns the Configurator/ConfigurationFile setting from the ini file, or an empty string
        /// on any exception thrown while locating or parsing it.
        /// </summary>
        private static string GetPathFromINI()
        {
            try
            {
                string iniFile;
                if( ini.Length == 0 )
                {
                    // With no ini on the command line, the ini is looked for in the folder held by
                    // a fixed registry value. The file name is appended with no separator, so
                    // InstallPath must end in one.
                    const string win911Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Specter Instruments\WIN-911 V7";
                    string win911Path = (string)Registry.GetValue( win911Key, "InstallPath", "" );
                    iniFile = win911Path + "WIN-911.ini";
                }
                else
                    iniFile = ini;

                var parser = new IniParser( iniFile );
                return parser.GetSetting( "Configurator", "ConfigurationFile" );
            }
            catch
            {
                return string.Empty;
            }
        }

        private void Window_Loaded( object sender, RoutedEventArgs e ) 
        {
        }

        /// <summary>
        /// Releases the service host when the window closes.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e )
        {
            _ClientServiceHost.Dispose();
        }

        private void Shutdown_Click( object sender, RoutedEventArgs e )
        { 
            // Ends the application with exit code 1.
            Application.Current.Shutdown( 1 );
        }

        private static void GenerateConfig()
        {
            // An existing file is left as it is. The name is relative, so both the check and the
            // write use the current working directory.
            if( !File.Exists( "911Exporter.WpfServiceHost.exe.config" ) )
            {
                using( var writer = File.CreateText( "911Exporter.WpfServiceHost.exe.config" ) )
                {
                    writer.WriteLine( @"<?xml version=""1.0"" encoding=""utf-8"" ?>" );
                    writer.WriteLine( @"<configuration>" );
                    writer.WriteLine( @"  <system.web>" );
                    writer.WriteLine( @"    <compilation debug=""false"" />" );
                    writer.WriteLine( @"  </system.web>" );
                    writer.WriteLine( @"  <system.serviceModel>" );
                    writer.WriteLine( @"    <services>" );
                    // The service name and contract here must match ClientService and
                    // IWin911Export by full type name.
                    writer.WriteLine( @"      <service behaviorConfiguration=""ClientServiceBehavior"" name=""_911Exporter.WpfServiceHost.Service.ClientService"">" );
                    writer.WriteLine( @"        <host>" );
                    writer.WriteLine( @"          <baseAddresses>" );
                    writer.WriteLine( @"            <add baseAddress = ""http://*:59999"" />" );
                    writer.WriteLine( @"          </baseAddresses>" );
                    writer.WriteLine( @"        </host>" );
                    writer.WriteLine( @"        <endpoint address=""ClientService"" binding=""basicHttpBinding"" contract=""_911Exporter.WpfServiceHost.Service.IWin911Export"">" );
                    writer.WriteLine( @"        </endpoint>" );
                    // The mex endpoint together with httpGetEnabled publishes the service metadata
                    // over HTTP.
                    writer.WriteLine( @"        <endpoint address=""mex"" binding=""mexHttpBinding"" contract=""IMetadataExchange""/>" );
                    // The UDP discovery endpoint lets clients find the service with WS-Discovery
                    // probes.
                    writer.WriteLine( @"        <endpoint kind=""udpDiscoveryEndpoint"" />" );
                    writer.WriteLine( @"      </service>" );
                    writer.WriteLine( @"    </services>" );
                    writer.WriteLine( @"    <behaviors>" );
                    writer.WriteLine( @"      <serviceBehaviors>" );
                    writer.WriteLine( @"        <behavior name=""ClientServiceBehavior"">" );
                    writer.WriteLine( @"          <serviceMetadata httpGetEnabled=""True""/>" );
                    writer.WriteLine( @"          <serviceDebug includeExceptionDetailInFaults=""False"" />" );
                    // The announcement endpoint makes the service announce itself over UDP when it
                    // comes online and goes offline.
                    writer.WriteLine( @"          <serviceDiscovery>" );
                    writer.WriteLine( @"            <announcementEndpoints>" );
                    writer.WriteLine( @"              <endpoint kind=""udpAnnouncementEndpoint"" />" );
                    writer.WriteLine( @"            </announcementEndpoints>" );
                    writer.WriteLine( @"          </serviceDiscovery>" );
                    writer.WriteLine( @"        </behavior>" );
                    writer.WriteLine( @"      </serviceBehaviors>" );
                    writer.WriteLine( @"    </behaviors>" );
                    writer.WriteLine( @"  </system.serviceModel>" );
                    writer.WriteLine( @"</configuration>" );
                } 
            }
        }

        /// <summary>
        /// Writes the translated OPC DA sources, with their items and alarms, and the iFIX blocks
        /// beside the mdb, under its name with the extension .xml.
        /// </summary>
        private void GenerateXmlFile( object sender, MouseButtonEventArgs e )
        {
            try
            {
                // The xml path follows the mdb path: "C:\DATA\PLANT.MDB" gives
                // "C:\DATA\PLANT.xml".
                xml = Path.ChangeExtension( mdb, ".xml" );
                using( var writer = XmlWriter.Create( xml, new XmlWriterSettings { Indent = true } ) )
                {
                    // The single Export root holds both serialized lists as siblings, since an XML
                    // document allows only one root element.
                    writer.WriteStartElement( "Export" );
                    new XmlSerializer( typeof( List<Source> ) ).Serialize( writer, _SourcesOpcda );
                    new XmlSerializer( typeof( List<Block> ) ).Serialize( writer, _IFIXBlocks );
                    writer.WriteEndElement();
                }
                StatusText.Text = "Export written to XML file";
                DetailText.Text = xml;
            }
            catch( Exception ex )
            {
                // Any failure, such as an unwritable folder, is shown in the window instead of
                // being thrown.
                StatusText.Text = "Failure writing XML file";
                DetailText.Text = ex.Message;
            }
            StatusText.UpdateLayout();
            DetailText.UpdateLayout();
        }
    }
}
