/*
 * Abstract base for platform speech services: subclasses implement initialization, the
 * Spanish-support check and speaking, and set DidInitialize and DebugInfo themselves.
 */
using System.Threading.Tasks;

namespace TorriVo.Core
{
    public abstract class PronunciationService : IPronunciationService
    {
        public bool DidInitialize { get; protected set; }
        public string DebugInfo { get; protected set; }

        public abstract Task InitializeAsync();
        public abstract bool CanPronounceSpanish();
        public abstract Task SpeakAsync(string text, bool useEuropeanSpanish);
    }
}
