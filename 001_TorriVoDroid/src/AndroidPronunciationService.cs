/*
 * Speaks Spanish through Android's TextToSpeech. InitializeAsync builds the engine and returns a
 * task that finishes when the engine's init callback reports a status. That callback also sets
 * DidInitialize and DebugInfo. Until a successful callback, CanPronounceSpanish returns false and
 * SpeakAsync does nothing.
 */
using System;
using System.Threading.Tasks;
using Android.Speech.Tts;
using Java.Util;
using TorriVo.Core;

namespace TorriVo.Droid
{
    /// <summary>
    /// Spanish speech through Android's TextToSpeech: Spain's Spanish with vosotros, else a
    /// Latin-American one.
    /// </summary>
    public class AndroidPronunciationService : PronunciationService
    {
        private static readonly Locale kEuropeanSpanish = new Locale("es", "ES");
        private static readonly Locale kLatinAmericanSpanish = new Locale("es", "MX");

        private TextToSpeech _textToSpeech;

        public override Task InitializeAsync()
        {
            // The task is completed from the init callback, not here, because the engine reports
            // readiness later; TrySetResult ignores any second completion.
            var initialized = new TaskCompletionSource<bool>();
            _textToSpeech = new TextToSpeech(Android.App.Application.Context, new InitListener(status =>
            {
                DidInitialize = status == OperationResult.Success;
                DebugInfo = "TTS status: " + status + ", engine: " + _textToSpeech?.DefaultEngine;
                initialized.TrySetResult(DidInitialize);
            }));
            return initialized.Task;
        }

        public override bool CanPronounceSpanish()
        {
            // Only the es-ES locale is queried. Any result from Available upward counts, which
            // also covers the country and country-variant levels.
            return DidInitialize && _textToSpeech.IsLanguageAvailable(kEuropeanSpanish) >= LanguageAvailableResult.Available;
        }

        public override Task SpeakAsync(string text, bool useEuropeanSpanish)
        {
            if (DidInitialize)
            {
                _textToSpeech.SetLanguage(useEuropeanSpanish ? kEuropeanSpanish : kLatinAmericanSpanish);
                // Flush drops whatever is still queued or speaking, so each call cuts off the
                // previous utterance; a fresh GUID is the utterance id, and the returned task
                // completes at once while speech goes on.
                _textToSpeech.Speak(text, QueueMode.Flush, null, Guid.NewGuid().ToString());
            }
            return Task.CompletedTask;
        }

        private class InitListener : Java.Lang.Object, TextToSpeech.IOnInitListener
        {
            private readonly Action<OperationResult> _onInit;

            public InitListener(Action<OperationResult> onInit)
            {
                _onInit = onInit;
            }

            public void OnInit(OperationResult status)
            {
                _onInit(status);
            }
        }
    }
}
