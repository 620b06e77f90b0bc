using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi.UpdateModelParametersFromFile;
using System;
using System.Linq;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities
{
    /// <summary>
    /// Provides utility methods for Model Parameter Parser objects.
    /// </summary>
    public class ModelParameterParserUtilities
    {
        private ModelParameterParser parser;

        /// <summary>
        /// Constructs the ModelParameterParserUtilities class.
        /// </summary>
        public ModelParameterParserUtilities()
        {
            parser = null;
        }

        /// <summary>
        /// This method is used to initialize the parser before use. The parser's
        /// input file is set and the delimiter specified.
        /// </summary>
        /// <param name="inputFileName">The name of the file to parse.</param>
        /// <param name="delimiter">The delimiter type.</param>
        public Error CreateModelParameterParser(string inputFileName, Delimiters delimiter)
        {
            // Tab is the default; any delimiter value other than Equal or Comma falls back to it.
            char parserDelim = '\t';
            if (delimiter == Delimiters.Equal) { parserDelim = '='; }
            if (delimiter == Delimiters.Comma) { parserDelim = ','; }

            try
            {
                // A failed construction leaves any earlier parser in place, so later calls keep
                // working on the previous file.
                this.parser = new ModelParameterParser(inputFileName, parserDelim);
            }
            catch (ParameterFileParseException exc)
            {
                return new Error(exc);
            }
            catch (LumenWorks.Framework.IO.Csv.MissingFieldCsvException exc)
            {
                // A CSV row with too few fields is reported as a file-format error rather than a
                // generic exception.
                return new Error(ErrorCode.AppServantIOFileFormatIssue, exc.Message);
            }
            catch (Exception exc)
            {
                return new Error(exc);
            }
            return Error.NoError;
        }

        /// <summary>
        /// This method causes the parser to parse the given file.  This method
        /// should be called after all the appropriate alias file options and
        /// target properties have been set for the parser if using Alias file.
        /// </summary>
        public Error ParseFile()
        {
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            try
            {
                // Aliasing is applied after parsing, so the alias file and target must be set
                // before this call.
                parser.ParseFile();
                parser.HandleAliasingWrapper();
            }
            catch(ParameterFileParseException exc)
            {
                // Only parse exceptions become errors here; any other exception still reaches the
                // caller.
                return new Error(exc);
            }
            return Error.NoError;
        }

        /// <summary>
        /// This sets the name of the alias file to use for the parser.
        /// </summary>
        /// <param name="inputFileName">The name of the alias file.</param>
        public Error SetAliasFile(string inputFileName)
        {
            // Every setter and getter returns an InvalidOperation error until
            // CreateModelParameterParser has succeeded.
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            parser.AliasFile = inputFileName;
            return Error.NoError;
        }

        /// <summary>
        /// This method causes the parser's target to be set, such as a
        /// VeriStand model.
        /// </summary>
        /// <param name="target">The target of the parameter names.</param>
        public Error SetTarget(string target)
        {
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            parser.Target = target;
            return Error.NoError;
        }

        /// <summary>
        /// Sets whether to allow variables with temporary/runtime scope to be
        /// updated from a file. Setting this property to true disables generation
        /// of compilation and runtime events for variables with temporary scope.
        /// </summary>
        public Error SetAllowTemporaryVariablesProperty(bool allowTemporaryVariables)
        {
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            parser.AllowTemporaryVariables = allowTemporaryVariables;
            return Error.NoError;
        }

        /// <summary>
        /// Gets and returns an array of string type parameter names as a
        /// result of passing the input file into this parser object.  This is a
        /// read-only property.
        /// </summary>
        /// <param name="paramNames">Obtained parameter names.</param>
        public Error GetParameterNames(out string[] paramNames)
        {
            // The out array is set before the null check so it is never null, even on error.
            paramNames = new string[0];
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            paramNames = parser.ParamNames.ToArray();
            return Error.NoError;
        }

        /// <summary>
        /// Gets and returns an array of generic type parameter data as a result
        /// of passing the input file into this parser object.  This is a
        /// read-only property.
        /// </summary>
        /// <param name="paramData">Obtained parameter data.</param>
        public Error GetParameterData(out DataArray[] paramData)
        {
            // Data arrays are returned in parser order; the code relies on it matching the order
            // of GetParameterNames.
            paramData = new DataArray[0];
            if (parser == null)
            {
                return new Error(ErrorCode.InvalidOperation, Properties.Resources.ObjectIsNull);
            }
            paramData = parser.ParamData.ToArray();
            return Error.NoError;
        }
    }
}
