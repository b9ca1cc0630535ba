/*
 * Flattens an exception and its whole inner-exception chain into one text block, outermost first.
 * Each level gets its type, message and stack trace, followed by a blank line.
 */
using System;
using System.Text;

namespace SistemaComedor.Class
{
    public class Utility
    {
        public static string FlattenException(Exception exception)
        {
            var current = exception;
            var sb = new StringBuilder();
            // A null exception produces an empty string.
            while (current != null)
            {
                sb.AppendLine("Exception type: " + current.GetType().FullName);
                sb.AppendLine("Message       : " + current.Message);
                sb.AppendLine("Stacktrace:");
                sb.AppendLine(current.StackTrace);
                sb.AppendLine();
                current = current.InnerException;
            }
            return sb.ToString();
        }
    }
}
