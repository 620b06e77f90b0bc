// Stand-in for the outside API's model parameter file parser: one name and value a line, split at the first delimiter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LumenWorks.Framework.IO.Csv;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface
{
    public enum Delimiters
    {
        Tab,
        Equal,
        Comma
    }
}

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi.UpdateModelParametersFromFile
{
    public class ModelParameterParser
    {
        private readonly char delimiter;
        private readonly List<KeyValuePair<string, string>> lines;

        public ModelParameterParser(string fileName, char delimiter)
        {
            this.delimiter = delimiter;
            lines = ReadLines(fileName, delimiter);
        }

        public string AliasFile { get; set; }

        public string Target { get; set; }

        public bool AllowTemporaryVariables { get; set; }

        public List<string> ParamNames { get; } = new List<string>();

        public List<DataArray> ParamData { get; } = new List<DataArray>();

        public void ParseFile()
        {
            ParamNames.Clear();
            ParamData.Clear();
            foreach (KeyValuePair<string, string> line in lines)
            {
                string[] numbers = line.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double[] values = new double[numbers.Length];
                bool isNumeric = numbers.Length > 0;
                for (int i = 0; i < numbers.Length && isNumeric; i++)
                {
                    isNumeric = double.TryParse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
                }
                if (!isNumeric)
                {
                    int earlier = ParamNames.IndexOf(line.Value);
                    if (earlier < 0)
                    {
                        throw new ParameterFileParseException(string.Format("'{0}' has a value that is no number: '{1}'.", line.Key, line.Value));
                    }
                    if (!AllowTemporaryVariables)
                    {
                        throw new ParameterFileParseException(string.Format("'{0}' takes the temporary variable '{1}', which is not allowed.", line.Key, line.Value));
                    }
                    values = ParamData[earlier].Values;
                }
                ParamNames.Add(line.Key);
                ParamData.Add(new DataArray(values));
            }
        }

        public void HandleAliasingWrapper()
        {
            if (string.IsNullOrEmpty(AliasFile))
            {
                return;
            }
            Dictionary<string, string> paths = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> alias in ReadLines(AliasFile, delimiter))
            {
                paths[alias.Key] = alias.Value;
            }
            string prefix = string.IsNullOrEmpty(Target) ? string.Empty : Target + "/";
            for (int i = 0; i < ParamNames.Count; i++)
            {
                string path;
                if (paths.TryGetValue(ParamNames[i], out path))
                {
                    ParamNames[i] = prefix + path;
                }
            }
        }

        private static List<KeyValuePair<string, string>> ReadLines(string fileName, char delimiter)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            string[] fileLines = File.ReadAllLines(fileName);
            for (int i = 0; i < fileLines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(fileLines[i]))
                {
                    continue;
                }
                int split = fileLines[i].IndexOf(delimiter);
                if (split < 0)
                {
                    throw new MissingFieldCsvException(string.Format("Line {0} of '{1}' has no value: '{2}'.", i + 1, fileName, fileLines[i]));
                }
                pairs.Add(new KeyValuePair<string, string>(fileLines[i].Substring(0, split).Trim(), fileLines[i].Substring(split + 1).Trim()));
            }
            return pairs;
        }
    }

    public class ParameterFileParseException : Exception
    {
        public ParameterFileParseException(string message)
            : base(message)
        {
        }
    }
}
