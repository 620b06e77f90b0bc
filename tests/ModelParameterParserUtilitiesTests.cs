/*
 * Exercises ModelParameterParserUtilities through the call order it expects: create a parser from
 * a delimited parameter file, optionally set an alias file, a target and the temporary-variable
 * flag, then parse and read back names and data. Failures come back as Error values checked
 * through IsError and Code, not as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities;
using Xunit;

namespace Tests
{
    public class ModelParameterParserUtilitiesTests
    {
        /// <summary>
        /// Each call creates a new temp file that is never deleted, so every parser reads its own
        /// input.
        /// </summary>
        private static string WriteFile(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Theory]
        [InlineData(Delimiters.Tab, "\t")]
        [InlineData(Delimiters.Equal, "=")]
        [InlineData(Delimiters.Comma, ",")]
        public void ParseFileReadsAliasedNamesAndValues(Delimiters delimiter, string separator)
        {
            ModelParameterParserUtilities utilities = new ModelParameterParserUtilities();
            // The input has a blank line, and an entry with several values split by single or
            // double spaces, including an exponent and Infinity, which must all land in one array.
            Assert.False(utilities.CreateModelParameterParser(WriteFile("gain" + separator + "1.5\n\nb" + separator + "2 -3e2  Infinity\n"), delimiter).IsError);
            utilities.SetAliasFile(WriteFile("gain" + separator + "Model/Parameters/Gain\n"));
            // The target prefixes only aliased names: gain becomes
            // Controller/Model/Parameters/Gain, while b, which has no alias, stays b.
            utilities.SetTarget("Controller");
            Assert.False(utilities.ParseFile().IsError);
            string[] names;
            DataArray[] data;
            utilities.GetParameterNames(out names);
            utilities.GetParameterData(out data);
            Assert.Equal(new[] { "Controller/Model/Parameters/Gain", "b" }, names);
            Assert.Equal(new[] { 1.5 }, data[0].Values);
            // The value -3e2 parses to -300.
            Assert.Equal(new[] { 2, -300, double.PositiveInfinity }, data[1].Values);
        }

        [Fact]
        public void ParserErrorsAreReturned()
        {
            ModelParameterParserUtilities utilities = new ModelParameterParserUtilities();
            // Parsing before any parser was created fails with InvalidOperation and this message,
            // and SetTarget fails the same way.
            Error error = utilities.ParseFile();
            Assert.Equal(ErrorCode.InvalidOperation, error.Code);
            Assert.Equal("Object is null.", error.Message);
            Assert.Equal(ErrorCode.InvalidOperation, utilities.SetTarget("t").Code);

            // A line without the delimiter is rejected at creation with a file format error,
            // before ParseFile is called.
            Assert.Equal(ErrorCode.AppServantIOFileFormatIssue, utilities.CreateModelParameterParser(WriteFile("a=1\nb\n"), Delimiters.Equal).Code);
            Assert.True(utilities.CreateModelParameterParser(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), Delimiters.Equal).IsError);

            // Creation succeeds here, so the non-numeric value x is caught only when parsing.
            utilities.CreateModelParameterParser(WriteFile("a=1 x\n"), Delimiters.Equal);
            Assert.True(utilities.ParseFile().IsError);
        }

        [Fact]
        public void TemporaryVariablesNeedToBeAllowed()
        {
            ModelParameterParserUtilities utilities = new ModelParameterParserUtilities();
            utilities.CreateModelParameterParser(WriteFile("temp=4 5\nb=temp\n"), Delimiters.Equal);
            // The entry b refers to temp by name, which fails until temporary variables are
            // allowed.
            Assert.True(utilities.ParseFile().IsError);
            utilities.SetAllowTemporaryVariablesProperty(true);
            Assert.False(utilities.ParseFile().IsError);
            DataArray[] data;
            utilities.GetParameterData(out data);
            // The last entry, b, takes temp's two values.
            Assert.Equal(new double[] { 4, 5 }, data.Last().Values);
        }
    }
}
