/*
 * Adapts Microsoft.Extensions.Logging to Dlog: one static threshold shared by every instance
 * decides which entries pass, and each accepted entry goes to Dlog at error, warning or info
 * level. Scopes carry no state.
 */
using System;
using Microsoft.Extensions.Logging;

namespace TorriVo.Core.Utils
{
    public class MvxLogger : ILogger
    {
        /// <summary>
        /// Shared by all instances. Until it is set it holds default(LogLevel), which is Trace, so
        /// every level passes.
        /// </summary>
        public static LogLevel LogLevel { get; set; }

        public MvxLogger()
        {
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return new MvxLoggerScope();
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel >= LogLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel < LogLevel) return;

            if (logLevel == LogLevel.Error || logLevel == LogLevel.Critical)
            {
                Dlog.Error(state);
            }
            else if(logLevel == LogLevel.Warning)
            {
                Dlog.Warning(state);
            }
            else
            {
                Dlog.Info(state);
            }

            if (exception != null)
            {
                // Only the message is written, as a separate error entry after the state, whatever
                // logLevel was.
                Dlog.Error(exception.Message);
            }
        }
    }

    public class MvxLoggerScope : IDisposable
    {
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
