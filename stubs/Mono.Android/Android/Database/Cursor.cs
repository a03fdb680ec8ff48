// Stand-in for Mono.Android (Android host): ICursor, the rows a content resolver query returns.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int Count { get; }

        int GetColumnIndex(string columnName);

        bool MoveToFirst();

        bool MoveToNext();

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        void Close();
    }

    /// <summary>An in-memory cursor (Android's MatrixCursor).</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public int Count => _rows.Count;

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public bool MoveToFirst() => (_position = 0) < _rows.Count;

        public bool MoveToNext() => ++_position < _rows.Count;

        /// <summary>
        /// A null cell gives an empty string here, where Android's MatrixCursor returns null.
        /// </summary>
        public string GetString(int columnIndex) => Convert.ToString(Cell(columnIndex), CultureInfo.InvariantCulture);

        public int GetInt(int columnIndex) => Convert.ToInt32(Cell(columnIndex), CultureInfo.InvariantCulture);

        public long GetLong(int columnIndex) => Convert.ToInt64(Cell(columnIndex), CultureInfo.InvariantCulture);

        public void Close() => Dispose();

        private object Cell(int columnIndex)
        {
            if (_position < 0 || _position >= _rows.Count)
                throw new Java.Lang.IllegalStateException("CursorIndexOutOfBoundsException: Index " + _position + " requested, with a size of " + _rows.Count);
            return _rows[_position][columnIndex];
        }
    }
}
