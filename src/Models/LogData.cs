namespace GameManagerTestAppCore.Models
{
    using System;

    /// <summary>
    /// A timestamped log message.
    /// </summary>
    public class LogData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogData"/> class.
        /// </summary>
        /// <param name="logMessage">
        /// The log message.
        /// </param>
        public LogData(string logMessage)
        {
            LogMessage = logMessage;
            // Local time, taken once at construction. Unlike LogMessage, it cannot be changed
            // later.
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Gets or sets the log message.
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// Console string representation.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            // 12-hour clock with ten-thousandths of a second, for example "02:05:09.1234 PM". The
            // separators and AM/PM marker follow the current culture.
            return $"{Timestamp:MM/dd/yyyy - hh:mm:ss.ffff tt}: {LogMessage}";
        }
    }
}
