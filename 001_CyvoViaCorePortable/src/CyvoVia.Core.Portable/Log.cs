using System;

namespace CyvoVia.Core
{
    /// <summary>
    /// Static facade over a single, replaceable log provider. Until LogProvider is set, every call
    /// here is silently dropped; nothing is buffered or replayed once a provider is assigned later.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// The active log provider.
        /// </summary>
        public static ILogProvider LogProvider { get; set; }
        
        /// <summary>
        /// Calls the debug method of the active logging provider.
        /// </summary>
        /// <param name="pTag">The tag of the log message.</param>
        /// <param name="pMessage">The object to log.</param>
        public static void Debug(string pTag, object pMessage)
        {
            // The null check makes logging optional, so library code can call Log without any
            // setup by the host application.
            if (LogProvider != null)
                LogProvider.Debug(pTag, pMessage);
        }

        /// <summary>
        /// Calls the info method of the active logging provider.
        /// </summary>
        /// <param name="pTag">The tag of the log message.</param>
        /// <param name="pMessage">The object to log.</param>
        public static void Info(string pTag, object pMessage)
        {
            if (LogProvider != null)
                LogProvider.Info(pTag, pMessage);
        }

        /// <summary>
        /// Calls the warning method of the active logging provider.
        /// </summary>
        /// <param name="pTag">The tag of the log message.</param>
        /// <param name="pMessage">The object to log.</param>
        public static void Warning(string pTag, object pMessage)
        {
            if (LogProvider != null)
                LogProvider.Warning(pTag, pMessage);
        }

        /// <summary>
        /// Calls the error method of the active logging provider.
        /// </summary>
        /// <param name="pTag">The tag of the log message.</param>
        /// <param name="pMessage">The object to log.</param>
        public static void Error(string pTag, object pMessage)
        {
            if (LogProvider != null)
                LogProvider.Error(pTag, pMessage);
        }

        /// <summary>
        /// Calls the exception method of the active logging provider.
        /// </summary>
        /// <param name="pTag">The tag of the log message.</param>
        /// <param name="pException">The exception that was thrown.</param>
        public static void Exception(string pTag, Exception pException)
        {
            // Exceptions go to a dedicated provider method so providers can record the stack
            // trace, rather than a formatted message.
            if(LogProvider != null)
                LogProvider.Exception(pTag, pException);
        }

        /// <summary>
        /// Provides the functionality for logging messages.
        /// </summary>
        public interface ILogProvider
        {
            /// <summary>
            /// Debug information.
            /// </summary>
            /// <param name="pTag">The tag of the log message.</param>
            /// <param name="pMessage">The object to log.</param>
            void Debug(string pTag, object pMessage);

            /// <summary>
            /// General runtime information.
            /// </summary>
            /// <param name="pTag">The tag of the log message.</param>
            /// <param name="pMessage">The object to log.</param>
            void Info(string pTag, object pMessage);

            /// <summary>
            /// Non-critical errors and/or violations.
            /// </summary>
            /// <param name="pTag">The tag of the log message.</param>
            /// <param name="pMessage">The object to log.</param>
            void Warning(string pTag, object pMessage);

            /// <summary>
            /// Critical errors.
            /// </summary>
            /// <param name="pTag">The tag of the log message.</param>
            /// <param name="pMessage">The object to log.</param>
            void Error(string pTag, object pMessage);

            /// <summary>
            /// Logs an exception.
            /// </summary>
            /// <param name="pTag">The tag of the log message.</param>
            /// <param name="pException">The exception that was thrown.</param>
            void Exception(string pTag, Exception pException);
        }
    }
}
