using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace _911Exporter.WpfServiceHost
{
    public static class DataReaderExtension
    {
        /// <summary>
        /// Lazily yields each row as a new array, so the reader must stay open until the caller
        /// finishes enumerating; the reader is disposed when the enumeration ends.
        /// </summary>
        public static IEnumerable<object[]> DataRecord(this OdbcDataReader source)
        {
            if (source == null) throw new ArgumentNullException("source");
            using (source)
            {
                while (source.Read())
                {
                    var row = new object[source.FieldCount];
                    source.GetValues(row);
                    yield return row;
                }
            }
        }

    }
}
