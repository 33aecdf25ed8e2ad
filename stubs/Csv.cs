// Stand-in for the CSV_reader.Csv readers: each record comes as a string[] from a TextReader,
// split at the given delimiter; the parsing is handed on to the CsvHelper package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace CSV_reader.Csv
{
    /// <summary>
    /// Reads the records once, as they are enumerated; with hasHeaders the first record is the
    /// header and is not returned.
    /// </summary>
    public class CsvReader : IEnumerable<string[]>, IDisposable
    {
        private readonly CsvParser _parser;
        private readonly bool _hasHeaders;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _parser = new CsvParser(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = delimiter.ToString() });
            _hasHeaders = hasHeaders;
        }

        public virtual IEnumerator<string[]> GetEnumerator()
        {
            if (_hasHeaders) _parser.Read();
            while (_parser.Read())
            {
                yield return _parser.Record;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            _parser.Dispose();
        }
    }

    /// <summary>
    /// Keeps the records read, so they can be enumerated again.
    /// </summary>
    public class CachedCsvReader : CsvReader
    {
        private List<string[]> _records;

        public CachedCsvReader(TextReader reader, bool hasHeaders, char delimiter) : base(reader, hasHeaders, delimiter)
        {
        }

        public override IEnumerator<string[]> GetEnumerator()
        {
            if (_records == null)
            {
                _records = new List<string[]>();
                IEnumerator<string[]> records = base.GetEnumerator();
                while (records.MoveNext()) _records.Add(records.Current);
            }
            return _records.GetEnumerator();
        }
    }
}
