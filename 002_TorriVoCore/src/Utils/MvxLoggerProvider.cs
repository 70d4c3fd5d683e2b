using Microsoft.Extensions.Logging;

namespace TorriVo.Core.Utils
{
    /// <summary>
    /// Hands out MvxLogger for every category, so all logging goes through Dlog.
    /// </summary>
    public class MvxLoggerProvider : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName)
        {
            return new MvxLogger();
        }

        public void Dispose()
        {
        }
    }
}
