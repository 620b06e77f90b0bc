// Stand-in for the CSV reader's exception for a record that lacks a field.
using System;

namespace LumenWorks.Framework.IO.Csv
{
    public class MissingFieldCsvException : Exception
    {
        public MissingFieldCsvException(string message)
            : base(message)
        {
        }
    }
}
