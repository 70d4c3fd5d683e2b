/*
 * Drives the rhymes tab. Each round takes the next rhyme from the State queues, lists its verbs as
 * prompt/answer pairs and reveals the answers one at a time. AnswersLeft counts the hidden
 * answers, and at zero the same command moves on to the next rhyme. The settings used to build the
 * current list are snapshotted, so returning to the tab starts a new round only when the list is
 * used up or one of those settings has changed.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace TorriVo.Core.ViewModels
{
    public class RhymesViewModel : TabViewModel
    {
        public static readonly string Id = "tab_rhymes";

        private List<KeyValuePair<string, string>> _pairs;
        public List<KeyValuePair<string, string>> Pairs
        {
            get { return _pairs; }
            set
            {
                SetProperty(ref _pairs, value);
            }
        }

        private int _answersLeft;
        public int AnswersLeft
        {
            get { return _answersLeft; }
            set
            {
                SetProperty(ref _answersLeft, value);
            }
        }

        public IMvxCommand ShowAnswerOrNextCommand { get; }

        private readonly State _state;
        private readonly IPronunciationService _pronunciationService;

        /// <summary>
        /// These fields are a snapshot of the rhyme settings the current Pairs were built with,
        /// taken by UpdateLastStates.
        /// </summary>
        private bool _lastEnglishToSpanish;
        private bool _lastShuffle;
        private bool _lastUseShortRhymes;
        private bool _lastUseMediumRhymes;
        private bool _lastUseLongRhymes;

        public RhymesViewModel(State state, Theme theme, IPronunciationService pronunciationService) : base(Id, theme)
        {
            _state = state;
            _pronunciationService = pronunciationService;
            ShowAnswerOrNextCommand = new MvxCommand(ShowAnswerOrNext);

            // Snapshotting here makes the first comparisons in ViewAppearing run against the
            // settings at construction; the null Pairs still forces a first round.
            UpdateLastStates();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // A round in progress survives tab switches unless one of these rhyme settings differs
            // from its snapshot.
            if (AnswersLeft == 0 || Pairs == null || Pairs.Count == 0 ||
                _lastEnglishToSpanish != _state.UseEnglishToSpanishInRhymes ||
                _lastShuffle != _state.ShuffleRhymes ||
                _lastUseShortRhymes != _state.UseShortRhymes ||
                _lastUseMediumRhymes != _state.UseMediumRhymes ||
                _lastUseLongRhymes != _state.UseLongRhymes)
            {
                ShowNext();
            }
        }

        private void ShowAnswerOrNext()
        {
            if (AnswersLeft == 0)
            {
                // user is clicking "NEXT"
                ShowNext();
            }
            else
            {
                // user is clicking "SHOW ANSWER"
                var rowIndex = Pairs.Count - AnswersLeft;
                // Example: with 4 pairs and 4 answers left, rowIndex is 0; after the decrement 3
                // are left, so the next tap reveals row 1.
                AnswersLeft--;
                if (rowIndex > -1 &&
                    rowIndex < Pairs.Count &&
                    _pronunciationService.CanPronounceSpanish() &&
                    _state.AutoPronounceRhymes)
                {
                    // The snapshot, not the live setting, picks the side, so the Spanish text is
                    // always the one spoken: Value for English-to-Spanish pairs, Key otherwise.
                    var textToPronounce = _lastEnglishToSpanish ? Pairs[rowIndex].Value : Pairs[rowIndex].Key;
                    _pronunciationService.SpeakAsync(textToPronounce, _state.UseVoseo);
                }
            }
        }

        private void ShowNext()
        {
            // The queue advances before the snapshot and the verb lookup, so the pairs belong to
            // the new current rhyme.
            _state.Queues.NextRhyme();

            UpdateLastStates();

            var verbs = _state.VerbsForRhyme(_state.Queues.CurrentRhyme);
            // Set through the field, and its change is raised after Pairs, so the view never reads
            // the new count against the old pairs.
            _answersLeft = verbs.Count;

            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var verb in verbs)
            {
                // Key is the prompt and Value is the answer, so the direction only swaps which
                // side holds the Spanish.
                if (_lastEnglishToSpanish)
                {
                    pairs.Add(new KeyValuePair<string, string>(verb.Translation, verb.Spanish));
                }
                else
                {
                    pairs.Add(new KeyValuePair<string, string>(verb.Spanish, verb.Translation));
                }
            }

            if (_lastShuffle)
            {
                pairs.Shuffle();
            }

            Pairs = pairs;
            RaisePropertyChanged(nameof(AnswersLeft));
        }

        private void UpdateLastStates()
        {
            _lastEnglishToSpanish = _state.UseEnglishToSpanishInRhymes;
            _lastShuffle = _state.ShuffleRhymes;
            _lastUseShortRhymes = _state.UseShortRhymes;
            _lastUseMediumRhymes = _state.UseMediumRhymes;
            _lastUseLongRhymes = _state.UseLongRhymes;
        }
    }
}
