using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Belledex
{
    /// <summary>
    /// SDK logging
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// The methods below are Conditional on ENABLE_LOGS. Without that symbol at the call site,
        /// the calls and their argument expressions are removed at compile time.
        /// </summary>
        private const string TAG = "Unity Plugin";

        /// <summary>
        /// Print a verbose log message.
        /// </summary>
        /// <param name="message">The message to be logged</param>
        [Conditional("ENABLE_LOGS")]
        public static void v(string message)
        {
            Debug.Log(TAG + ": " + message);
        }

        /// <summary>
        /// Prints an error log message.
        /// </summary>
        /// <param name="message">The message to be logged</param>
        [Conditional("ENABLE_LOGS")]
        public static void e(string message)
        {
            Debug.LogError(TAG + ": " + message);
        }

        /// <summary>
        /// Prints a matrix log message.
        /// </summary>
        /// <param name="matrixLabel">The message to be logged</param>
        /// <param name="matrix">The matrix to be logged</param>
        [Conditional("ENABLE_LOGS")]
        public static void PrintMatrix(string matrixLabel, float[] matrix)
        {
            var matrixLogBuilder = new StringBuilder();
            matrixLogBuilder.Append(matrixLabel);
            matrixLogBuilder.Append(": { ");

            // A null matrix throws here when logging is enabled.
            foreach (var value in matrix)
            {
                // InvariantCulture keeps a dot as the decimal separator in every locale. Values
                // {1, 0.5} print as "label: { 1 0.5  }".
                matrixLogBuilder.Append(value.ToString(CultureInfo.InvariantCulture));
                matrixLogBuilder.Append(" ");
            }

            matrixLogBuilder.Append(" }");
            Debug.Log(TAG + ": " + matrixLogBuilder.ToString());
        }

        [Conditional("ENABLE_LOGS")]
        public static void BeginSample(string name)
        {
        }

        [Conditional("ENABLE_LOGS")]
        public static void EndSample()
        {
        }
    }
}
