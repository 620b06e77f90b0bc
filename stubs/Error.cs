// Stand-in for the outside API's error type, its codes and its unexpected-error exception.
using System;

namespace NationalInstruments.VeriStand
{
    public enum ErrorCode
    {
        NoError,
        GeneralError,
        StimulusProfileExpressionParse,
        AppServantIOFileFormatIssue,
        InvalidOperation
    }

    public class Error
    {
        public static readonly Error NoError = new Error(ErrorCode.NoError, string.Empty);

        public Error(ErrorCode code, string message)
        {
            Code = code;
            Message = message;
        }

        public Error(Exception exception)
            : this(ErrorCode.GeneralError, exception.Message)
        {
        }

        public ErrorCode Code { get; }

        public string Message { get; }

        public bool IsError
        {
            get { return Code != ErrorCode.NoError; }
        }
    }

    public class UnexpectedErrorException : Exception
    {
    }
}
