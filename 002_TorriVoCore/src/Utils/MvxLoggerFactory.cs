using Microsoft.Extensions.Logging;

namespace TorriVo.Core.Utils
{
    /// <summary>
    /// Hands out MvxLogger for every category; other providers are not used.
    /// </summary>
    public class MvxLoggerFactory : ILoggerFactory
    {
        public ILogger CreateLogger(string categoryName)
        {
            return new MvxLogger();
        }

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public void Dispose()
        {
        }
    }
}
