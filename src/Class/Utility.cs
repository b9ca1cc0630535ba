using System;
using System.Text;

namespace SistemaComedor.Class
{
    public class Utility
    {
        /// <summary>
        /// Walks the InnerException chain from outermost to innermost, writing type, message and
        /// stack trace for each. Null input yields an empty string.
        /// </summary>
        public static string FlattenException(Exception exception)
        {
            var Exceptiontop = exception;
            var sb = new StringBuilder();
            while (Exceptiontop != null)
            {
                sb.AppendLine("Exception type: " + Exceptiontop.GetType().FullName);
                sb.AppendLine("Message       : " + Exceptiontop.Message);
                sb.AppendLine("Stacktrace:");
                // StackTrace is null for exceptions never thrown, which leaves an empty line here.
                sb.AppendLine(Exceptiontop.StackTrace);
                sb.AppendLine();
                Exceptiontop = Exceptiontop.InnerException;
            }
            return sb.ToString();
        }
    }
}
