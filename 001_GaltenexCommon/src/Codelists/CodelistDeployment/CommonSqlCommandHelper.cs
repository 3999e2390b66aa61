/*
 * Builds up the SQL text of a command one statement at a time, each on its own line.
 */
using System;
using System.Data.SqlClient;

namespace Galtenex.Common.Codelists.CodelistDeployment
{
    public static class CommonSqlCommandHelper
    {
        public static void AppendCommandText(this SqlCommand command, string commandText)
        {
            // A null or empty CommandText takes the new text as is; otherwise a newline joins
            // them, so "A" then "B" gives "A", newline, "B".
            command.CommandText = string.IsNullOrEmpty(command.CommandText) ? commandText : command.CommandText + Environment.NewLine + commandText;
        }
    }
}
