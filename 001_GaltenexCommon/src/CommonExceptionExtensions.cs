/*
 * Builds one diagnostic text from an exception. The extension method walks the InnerException
 * chain and writes the message, full type name and stack trace for each exception. It then adds
 * extra detail when the outermost exception is a type-load, aggregate, SQL or external
 * (HRESULT-carrying) exception. Only the top-level exception's type is checked for these extras,
 * and the inner exceptions of an aggregate are rendered by recursive calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Galtenex.Common
{
    public static class CommonExceptionExtensions
    {
        /// <summary>
        /// Return Exception.Message together with Exception.StackTrace together with all inner exceptions.
        /// Normally stack trace is the most valuable property of the exception, however it could be empty when is not run under 
        /// debugger and exception is thrown manually.
        /// </summary>
        public static string GetMessageIncludingInnerExceptions(this Exception exception)
        {
            string ret = string.Empty;

            Exception currentException = exception;
            while (currentException != null)
            {
                var message = currentException.Message ?? string.Empty;
                var type = currentException.GetType().FullName;
                // An exception that has never been thrown has a null StackTrace, so the stack at
                // the point where this method runs is written instead.
                var stackTrace = currentException.StackTrace ?? Environment.StackTrace;

                ret += message + Environment.NewLine + Environment.NewLine + type + Environment.NewLine + stackTrace + Environment.NewLine;

                currentException = currentException.InnerException;
                // A blank line separates each exception in the chain, but none follows the last
                // one.
                if (currentException != null)
                {
                    ret += Environment.NewLine;
                }
            }

            if (exception is ReflectionTypeLoadException)
            {
                var tlex = (ReflectionTypeLoadException)exception;
                var innerExceptions = tlex.LoaderExceptions;

                // Several loader exceptions can name the same file, so the fusion log is written
                // only for the first FileLoadException per FileName, while every message is still
                // written.
                var alreadyFound = new List<string>();
                foreach (var item in innerExceptions)
                {
                    ret += Environment.NewLine + item.Message;
                    if (item is FileLoadException)
                    {
                        var exc = (FileLoadException)item;
                        if (!alreadyFound.Contains(exc.FileName))
                        {
                            alreadyFound.Add(exc.FileName);
                            ret += Environment.NewLine + exc.FusionLog;
                        }
                    }
                }
            }

            if (exception is AggregateException)
            {
                var aggregateException = (AggregateException)exception;
                foreach (var inner in aggregateException.InnerExceptions)
                {
                    // Each inner exception is rendered recursively, including its own chain and
                    // special cases.
                    ret += GetMessageIncludingInnerExceptions(inner);
                }
            }

            if (exception is SqlException)
            {
                var sqlException = (SqlException)exception;
                // Errors is a non-generic collection, so the typed loop variable casts each item
                // to SqlError.
                foreach (SqlError error in sqlException.Errors)
                {
                    ret += Environment.NewLine +
                           string.Format("{0}: {1}", "Class", error.Class) +
                           string.Format("{0}: {1}", "State", error.State) +
                           string.Format("{0}: {1}", "Number", error.Number) +
                           "Server: " + error.Server +
                           "Source: " + error.Source +
                           "Procedure: " + error.Procedure +
                           "Message: " + error.Message;
                }
            }

            if (exception is ExternalException)
            {
                var externalException = (ExternalException)exception;
                // ErrorCode is the HRESULT carried by COM and Win32-style exceptions.
                ret += Environment.NewLine +
                       string.Format("{0}: {1}", "ErrorCode", externalException.ErrorCode);
            }

            return ret;
        }
    }
}
