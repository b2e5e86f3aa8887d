using System;
using System.Collections.Generic;
using System.IO;

namespace _911Exporter.WpfServiceHost
{
    /// <summary>
    /// Reads an ini file's [section] headers and key=value lines. Names match without regard to
    /// case, as in Windows ini files.
    /// </summary>
    public class IniParser
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

        public IniParser( string iniPath )
        {
            string section = string.Empty;
            foreach( var rawLine in File.ReadAllLines( iniPath ) )
            {
                string line = rawLine.Trim();
                int separator = line.IndexOf( '=' );
                if( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
                    section = line.Substring( 1, line.Length - 2 ).Trim();
                else if( separator > 0 && !line.StartsWith( ";" ) )
                    _settings[ section + "\n" + line.Substring( 0, separator ).Trim() ] = line.Substring( separator + 1 ).Trim();
            }
        }

        /// <summary>
        /// A missing section or key gives an empty string.
        /// </summary>
        public string GetSetting( string section, string key )
        {
            string value;
            return _settings.TryGetValue( section + "\n" + key, out value ) ? value : string.Empty;
        }
    }
}
