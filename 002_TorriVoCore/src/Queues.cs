/*
 * Decides which Spanish verb form to practise next and which rhyme group to show next, from the
 * enabled settings and each form's stored health in State. A rebuild sorts every eligible form id
 * into untried, repeat or cooldown lists, indexed by pronoun and paradigm key, with repeat and
 * cooldown also split by health 1 to 7. PrepareNextVerb then picks a bucket, makes a weighted
 * random pick of a pronoun and paradigm pair, and removes the chosen id from its list, so these
 * lists are consumed between rebuilds. Rhymes use a separate shuffled queue that refills itself
 * when it runs out.
 */
using TorriVo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorriVo.Core
{
    public class Queues
    {
        /// <summary>
        /// Reports true once more than 60 * 120 = 7200 TimeTools.UtcNow units have passed since the
        /// last rebuild, whatever the stored flag holds. Setting the property only changes the
        /// flag, so setting false cannot hide a rebuild that is overdue.
        /// </summary>
        public bool PracticeNeedsRebuilding
        {
            get
            {
                if ((TimeTools.UtcNow - _lastPracticeRebuild) > (60.0 * 120.0))
                {
                    return true;
                }

                return _practiceNeedsRebuilding;
            }
            set => _practiceNeedsRebuilding = value;
        }
        private bool _practiceNeedsRebuilding;

        /// <summary>
        /// True after PrepareNextVerb had to take its form from a cooldown bucket because nothing
        /// was untried or due to repeat.
        /// </summary>
        public bool UsingCooldownForms { get; private set; }

        /// <summary>
        /// Zero means no form is chosen yet. PrepareNextVerb also treats 0 as "not found", so 0 is
        /// never a valid form id here.
        /// </summary>
        public int CurrentVerbFormId { get; private set; }

        private readonly State _state;

        /// <summary>
        /// Pronoun, then paradigm key, then verb form ids. These are forms never rated, or all
        /// forms when answer rating is off.
        /// </summary>
        private readonly Dictionary<PronounType, Dictionary<string, List<int>>> _untriedVerbForms;
        /// <summary>
        /// Health (1 to 7), then pronoun, then paradigm key, then form ids whose cooldown has run
        /// out. The buckets for 1 to 7 exist only after a rebuild.
        /// </summary>
        private readonly Dictionary<uint, Dictionary<PronounType, Dictionary<string, List<int>>>> _verbFormsToRepeat;
        /// <summary>
        /// Same layout as the repeat buckets, holding forms still waiting out their cooldown.
        /// </summary>
        private readonly Dictionary<uint, Dictionary<PronounType, Dictionary<string, List<int>>>> _verbFormsOnCooldown;

        /// <summary>
        /// Pronouns of the last three picks, oldest first. The pair filter in PrepareNextVerb uses
        /// it so the same person does not come up again and again.
        /// </summary>
        private readonly Queue<PronounType> _lastPronouns;
        private readonly Queue<string> _rhymeQueue;

        /// <summary>
        /// Counts how many repeats may still be served before an untried form takes priority again.
        /// </summary>
        private int _newVerbFormCountdown;
        /// <summary>
        /// Zero means practice has never been built. PrepareNextVerb checks for this on its first
        /// call.
        /// </summary>
        private long _lastPracticeRebuild = 0;

        public Queues(State state)
        {
            _state = state;
            _untriedVerbForms = new Dictionary<PronounType, Dictionary<string, List<int>>>();
            _verbFormsToRepeat = new Dictionary<uint, Dictionary<PronounType, Dictionary<string, List<int>>>>();
            _verbFormsOnCooldown = new Dictionary<uint, Dictionary<PronounType, Dictionary<string, List<int>>>>();
            _lastPronouns = new Queue<PronounType>();
            _rhymeQueue = new Queue<string>();
        }

        /// <summary>
        /// The flag is cleared before the lists are rebuilt and the timestamp is set afterward. The
        /// elapsed-time checks in PrepareNextVerb and PracticeNeedsRebuilding are measured from
        /// this moment.
        /// </summary>
        public void RebuildPractice()
        {
            Dlog.Info("Rebuilding practice");

            PracticeNeedsRebuilding = false;
            FindAvailableVerbFormIds();
            _newVerbFormCountdown = RandomNewVerbFormCountdown();
            _lastPracticeRebuild = TimeTools.UtcNow;
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so this returns 3, 4 or 5.
        /// </summary>
        private int RandomNewVerbFormCountdown()
        {
            return (new Random()).Next(3, 6);
        }

        /// <summary>
        /// Picks the next form and stores it in CurrentVerbFormId. Returns false only when nothing
        /// could be chosen. rebuildIfUnsuccessful limits the first empty-queue rebuild to one
        /// recursive attempt.
        /// </summary>
        public bool PrepareNextVerb(bool rebuildIfUnsuccessful = true)
        {
            if (_lastPracticeRebuild == 0)
            {
                RebuildPractice();
            }

            UsingCooldownForms = false;
            Dictionary<PronounType, Dictionary<string, List<int>>> chosenPronounsAndParadigms = null;
            List<KeyValuePair<KeyValuePair<PronounType, string>, int>> chosenPronounParadigmPairs = null;

            // RemoveEmptyPronounsAndParadigms also prunes empty entries from the live
            // dictionaries. After these calls, every remaining pair has at least one form.
            List<KeyValuePair<KeyValuePair<PronounType, string>, int>> untriedPronounParadigmPairs = RemoveEmptyPronounsAndParadigms(_untriedVerbForms);
            Dictionary<uint, List<KeyValuePair<KeyValuePair<PronounType, string>, int>>> repeatableHealth = new Dictionary<uint, List<KeyValuePair<KeyValuePair<PronounType, string>, int>>>();
            Dictionary<uint, List<KeyValuePair<KeyValuePair<PronounType, string>, int>>> cooldownHealth = new Dictionary<uint, List<KeyValuePair<KeyValuePair<PronounType, string>, int>>>();

            for (uint health = 1; health <= 7; ++health)
            {
                if (_verbFormsToRepeat.ContainsKey(health))
                {
                    repeatableHealth.Add(health, RemoveEmptyPronounsAndParadigms(_verbFormsToRepeat[health]));
                }

                if (_verbFormsOnCooldown.ContainsKey(health))
                {
                    cooldownHealth.Add(health, RemoveEmptyPronounsAndParadigms(_verbFormsOnCooldown[health]));
                }
            }

            // Each pair's value is its form count, so this sum is the total number of untried
            // forms.
            int untriedFormCount = untriedPronounParadigmPairs.Sum((i) => { return i.Value; });

            // Repeats win while a countdown is running, or when nothing untried is left. For
            // example, with a countdown of 3, three repeats are served (3 to 2 to 1 to 0). On the
            // next call the countdown is 0, so an untried form is chosen if one exists, and the
            // countdown is drawn again.
            if ((repeatableHealth.Sum((i) => { return i.Value.Sum((j) => { return j.Value; }); }) > 0) && (untriedFormCount == 0 || _newVerbFormCountdown > 0))
            {
                Dlog.Info("Repeating a verb form");

                --_newVerbFormCountdown;

                // Scans from health 7 down to 1 and takes the first bucket with forms, so
                // higher-health forms are served first. Because health is a uint, the loop stops
                // when it reaches 0.
                for (uint health = 7; health >= 1; --health)
                {
                    if (repeatableHealth.ContainsKey(health))
                    {
                        if (repeatableHealth[health].Sum((j) => { return j.Value; }) > 0)
                        {
                            chosenPronounsAndParadigms = _verbFormsToRepeat[health];
                            chosenPronounParadigmPairs = repeatableHealth[health];
                            break;
                        }
                    }
                }
            }
            else if (untriedFormCount > 0)
            {
                Dlog.Info("Trying a new verb form");

                _newVerbFormCountdown = RandomNewVerbFormCountdown();
                chosenPronounsAndParadigms = _untriedVerbForms;
                chosenPronounParadigmPairs = untriedPronounParadigmPairs;
            }
            else
            {
                _newVerbFormCountdown = RandomNewVerbFormCountdown();

                // When nothing is untried or due, one rebuild is allowed if more than 300 units
                // have passed since the last one. The recursive call passes false, so it cannot
                // take this branch again.
                if (rebuildIfUnsuccessful && ((TimeTools.UtcNow - _lastPracticeRebuild) > (60 * 5)))
                {
                    Dlog.Error("No untried verb forms and no forms to repeat, rebuilding");
                    RebuildPractice();
                    return PrepareNextVerb(false);
                }

                // As a fallback, forms still on cooldown are served, again taking the highest
                // health bucket that is not empty.
                if (cooldownHealth.Sum((i) => { return i.Value.Sum((j) => { return j.Value; }); }) > 0)
                {
                    for (uint health = 7; health >= 1; --health)
                    {
                        if (cooldownHealth.ContainsKey(health))
                        {
                            if (cooldownHealth[health].Sum((j) => { return j.Value; }) > 0)
                            {
                                chosenPronounsAndParadigms = _verbFormsOnCooldown[health];
                                chosenPronounParadigmPairs = cooldownHealth[health];
                                UsingCooldownForms = true;
                                break;
                            }
                        }
                    }
                }
                else if ((TimeTools.UtcNow - _lastPracticeRebuild) > 20)
                {
                    Dlog.Info("No cooldown forms, rebuilding once");

                    RebuildPractice();
                    return PrepareNextVerb(false);
                }
                else
                {
                    Dlog.Info("No available verb forms even after rebuild");
                    return false;
                }
            }

            // Drops pairs whose pronoun is among the last three picks. If that removes every pair,
            // the unfiltered list is used so a pick is still possible.
            List<KeyValuePair<KeyValuePair<PronounType, string>, int>> dedupedPronounParadigmPairs =
                chosenPronounParadigmPairs.FindAll((item) => !_lastPronouns.Contains(item.Key.Key));

            Dlog.Info("Untried pairs:     " + untriedPronounParadigmPairs.Count.ToString() + "    | Total forms: " + untriedPronounParadigmPairs.Sum((i) => { return i.Value; }).ToString());
            Dlog.Info("Pairs to repeat:   " + repeatableHealth.Sum((i) => { return i.Value.Count; }).ToString() + "    | Total forms: " + repeatableHealth.Sum((i) => { return i.Value.Sum((j) => { return j.Value; }); }).ToString());
            Dlog.Info("Pairs on cooldown: " + cooldownHealth.Sum((i) => { return i.Value.Count; }).ToString() + "    | Total forms: " + cooldownHealth.Sum((i) => { return i.Value.Sum((j) => { return j.Value; }); }).ToString());

            Dlog.Info("Filtered pairs:    " + dedupedPronounParadigmPairs.Count.ToString() + "    | Total forms: " + dedupedPronounParadigmPairs.Sum((i) => { return i.Value; }).ToString());

            if (dedupedPronounParadigmPairs.Count == 0)
            {
                dedupedPronounParadigmPairs = chosenPronounParadigmPairs;
            }

            // Each pair is weighted by how many forms it holds. Any pair below 3% of the total is
            // raised to int(total * 0.03) so small pairs still appear. For example, with a total
            // of 200, a pair holding 2 forms (1%) gets weight 6. A weight of 1 only falls below 3%
            // once the total exceeds 33, so the raised weight is never 0.
            List<KeyValuePair<KeyValuePair<PronounType, string>, int>> weightAdjustedList = new List<KeyValuePair<KeyValuePair<PronounType, string>, int>>();
            int totalWeight = dedupedPronounParadigmPairs.Sum((item) => item.Value);

            foreach (KeyValuePair<KeyValuePair<PronounType, string>, int> item in dedupedPronounParadigmPairs)
            {
                KeyValuePair<PronounType, string> pronounParadigmPair = item.Key;
                int weight = item.Value;
                if (((float)weight / (float)totalWeight) < 0.03f)
                {
                    weight = (int)(totalWeight * 0.03f);
                    Dlog.Info("Adjusted weight: " + weight.ToString());
                }

                KeyValuePair<KeyValuePair<PronounType, string>, int> adjustedItem = new KeyValuePair<KeyValuePair<PronounType, string>, int>(pronounParadigmPair, weight);
                weightAdjustedList.Add(adjustedItem);
            }

            int weightAdjustedTotalWeight = weightAdjustedList.Sum((item) => item.Value);

            // This is a roulette pick: a number in [0, total) is drawn and the shuffled weights
            // are added up until the running sum exceeds it. For example, with weights 6, 10, 4
            // and a draw of 12, the running sums are 6 and then 16, so the second pair wins.
            int numberToTry = (new Random()).Next(0, weightAdjustedTotalWeight);
            int currentScan = 0;
            KeyValuePair<PronounType, string> chosenPronounParadigmPair = default(KeyValuePair<PronounType, string>);

            Tools.Shuffle(weightAdjustedList);
            foreach (KeyValuePair<KeyValuePair<PronounType, string>, int> item in weightAdjustedList)
            {
                currentScan += item.Value;
                if (numberToTry < currentScan)
                {
                    chosenPronounParadigmPair = item.Key;
                    break;
                }
            }

            // If the scan chose nothing, the pair keeps its default value. A pronoun of None is
            // rejected as "no pick".
            if (chosenPronounParadigmPair.Key == PronounType.None)
            {
                Dlog.Error("Can't find a random pair");
                return false;
            }

            // This is the live list inside the chosen bucket, so the shuffle and the later Remove
            // change the queue state itself.
            List<int> verbForms = chosenPronounsAndParadigms[chosenPronounParadigmPair.Key][chosenPronounParadigmPair.Value];
            Tools.Shuffle(verbForms);

            // Prefers a form of a different verb than the previous pick. Find returns 0 when every
            // form in the list belongs to that verb, and the code then falls back to the first
            // element.
            int lastVerbId = Conjugation.PropertiesFromId(CurrentVerbFormId).Item1;
            CurrentVerbFormId = verbForms.Find((item) => Conjugation.PropertiesFromId(item).Item1 != lastVerbId);

            if (CurrentVerbFormId == 0)
            {
                CurrentVerbFormId = verbForms.FirstOrDefault();
            }

            // Loads the verb and its conjugations through State before the form is shown.
            Verb verb = _state.VerbForId(Conjugation.PropertiesFromId(CurrentVerbFormId).Item1);
            _state.AddConjugationsToVerb(verb);
            Dlog.Info(">>>>> VERB: " + verb.Spanish + " | " + chosenPronounParadigmPair.ToString());

            // The queue is capped at three entries, matching the pronoun filter above.
            _lastPronouns.Enqueue(chosenPronounParadigmPair.Key);
            if (_lastPronouns.Count > 3)
            {
                _lastPronouns.Dequeue();
            }

            if (CurrentVerbFormId == 0)
            {
                Dlog.Error("Current verb form ID is 0");
                return false;
            }

            // Removing the id means this form is not offered again until the next rebuild puts it
            // back.
            verbForms.Remove(CurrentVerbFormId);
            return true;
        }

        /// <summary>
        /// Builds a ((pronoun, paradigm key), form count) entry for each list that is not empty,
        /// and deletes empty paradigms and pronouns from the dictionary passed in. Keys to delete
        /// are collected first and removed after each loop, because changing a Dictionary during
        /// foreach throws.
        /// </summary>
        private List<KeyValuePair<KeyValuePair<PronounType, string>, int>> RemoveEmptyPronounsAndParadigms(Dictionary<PronounType, Dictionary<string, List<int>>> pronounsAndParadigms)
        {
            List<KeyValuePair<KeyValuePair<PronounType, string>, int>> pronounParadigmPairCounts = new List<KeyValuePair<KeyValuePair<PronounType, string>, int>>();
            HashSet<PronounType> emptyPronouns = new HashSet<PronounType>();

            foreach (KeyValuePair<PronounType, Dictionary<string, List<int>>> pronounAndParadigms in pronounsAndParadigms)
            {
                bool hasVerbForm = false;
                PronounType pronounType = pronounAndParadigms.Key;
                Dictionary<string, List<int>> paradigms = pronounAndParadigms.Value;

                HashSet<string> emptyParadigms = new HashSet<string>();
                foreach (KeyValuePair<string, List<int>> paradigmAndVerbFormIds in paradigms)
                {
                    string paradigmKey = paradigmAndVerbFormIds.Key;
                    List<int> verbFormIds = paradigmAndVerbFormIds.Value;

                    if (verbFormIds.Count > 0)
                    {
                        hasVerbForm = true;
                        KeyValuePair<PronounType, string> pronounParadigmPair = new KeyValuePair<PronounType, string>(pronounType, paradigmKey);
                        KeyValuePair<KeyValuePair<PronounType, string>, int> pair = new KeyValuePair<KeyValuePair<PronounType, string>, int>(pronounParadigmPair, verbFormIds.Count);
                        pronounParadigmPairCounts.Add(pair);
                    }
                    else
                    {
                        emptyParadigms.Add(paradigmKey);
                    }
                }

                foreach (string emptyParadigmKey in emptyParadigms)
                {
                    paradigms.Remove(emptyParadigmKey);
                }

                if (!hasVerbForm)
                {
                    emptyPronouns.Add(pronounType);
                }
            }

            foreach (PronounType emptyPronoun in emptyPronouns)
            {
                pronounsAndParadigms.Remove(emptyPronoun);
            }

            return pronounParadigmPairCounts;
        }

        /// <summary>
        /// Rebuilds every queue from scratch using State's enabled endings, pronouns, regularity
        /// and paradigms, plus each form's stored health. Forms with a health of 0 are left out
        /// entirely.
        /// </summary>
        private void FindAvailableVerbFormIds()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();

            // When answer rating is off, every form with health above 0 goes to the untried lists,
            // whatever its timestamps say.
            bool useHealth = _state.RateAnswers;

            EndingType endings = _state.EnabledEndings;
            HashSet<PronounType> pronounTypes = _state.EnabledPronouns;
            RegularityType regularity = _state.EnabledRegularity;
            List<Paradigm> paradigms = _state.SelectEnabledAndPurchasedParadigms();

            _untriedVerbForms.Clear();
            _verbFormsToRepeat.Clear();
            _verbFormsOnCooldown.Clear();

            // Creates an empty list for every enabled pronoun and paradigm in each health bucket.
            // This lets CategorizeVerbForm index without any checks. The health == 5 test just
            // makes the untried lists get built once, not seven times.
            for (uint health = 1; health <= 7; ++health)
            {
                _verbFormsToRepeat[health] = new Dictionary<PronounType, Dictionary<string, List<int>>>();
                _verbFormsOnCooldown[health] = new Dictionary<PronounType, Dictionary<string, List<int>>>();

                foreach (PronounType pronoun in pronounTypes)
                {
                    if (health == 5)
                    {
                        _untriedVerbForms[pronoun] = new Dictionary<string, List<int>>();
                    }
                    _verbFormsToRepeat[health][pronoun] = new Dictionary<string, List<int>>();
                    _verbFormsOnCooldown[health][pronoun] = new Dictionary<string, List<int>>();

                    foreach (Paradigm paradigm in paradigms)
                    {
                        // Imperative has no yo form, so no yo lists are made for imperative
                        // paradigms.
                        if (paradigm.Mood == MoodType.Imperative && pronoun == PronounType.Yo)
                        {
                            continue;
                        }
                        if (health == 5)
                        {
                            _untriedVerbForms[pronoun][paradigm.Key] = new List<int>();
                        }
                        _verbFormsToRepeat[health][pronoun][paradigm.Key] = new List<int>();
                        _verbFormsOnCooldown[health][pronoun][paradigm.Key] = new List<int>();
                    }
                }
            }

            List<Verb> verbs = _state.SelectVerbs(!_state.IsProVersion, _state.PracticeRangeStart, _state.PracticeRangeEnd);

            foreach (Verb verb in verbs)
            {
                if (_state.VerbIsEnabled(verb) && endings.HasFlag(verb.Ending))
                {
                    // Verbs with no irregularity data are regular, so they are only included when
                    // regular forms are enabled.
                    if (regularity.HasFlag(RegularityType.Regular) || verb.Irregularity != null)
                    {
                        long now = TimeTools.UtcNow;

                        foreach (Paradigm paradigm in paradigms)
                        {
                            string paradigmKey = paradigm.Key;
                            MoodType mood = paradigm.Mood;
                            TenseType tense = paradigm.Tense;
                            bool isPerfect = paradigm.IsPerfect;

                            // Passing PronounType.None gives the base id for the verb and
                            // paradigm. Adding 1 to 6 gives the yo, tú, él, nosotros, vosotros and
                            // ellos forms, in that order.
                            int verbFormId = Conjugation.ResolveId(verb.Id, mood, tense, isPerfect, PronounType.None);
                            // Each pronoun's form is included only if its regularity for this
                            // paradigm is among the enabled regularity flags. Verbs with no
                            // irregularity data count as regular for every pronoun.
                            ConjugationRegularity conjugationRegularity = verb.Irregularity != null ? verb.Irregularity.RegularityForParadigm(paradigm) : ConjugationRegularity.CreateRegular();

                            if (mood != MoodType.Imperative)
                            {
                                if (pronounTypes.Contains(PronounType.Yo) && regularity.HasFlag(conjugationRegularity.Yo))
                                {
                                    int yoVerbFormId = verbFormId + 1;
                                    VerbFormHealth yoHealth = _state.HealthForVerbForm(yoVerbFormId);
                                    CategorizeVerbForm(yoHealth, PronounType.Yo, paradigmKey, now, useHealth);
                                }
                            }

                            if (pronounTypes.Contains(PronounType.Tu) && regularity.HasFlag(conjugationRegularity.Tu))
                            {
                                int tuVerbFormId = verbFormId + 2;
                                VerbFormHealth tuHealth = _state.HealthForVerbForm(tuVerbFormId);
                                CategorizeVerbForm(tuHealth, PronounType.Tu, paradigmKey, now, useHealth);
                            }

                            if (pronounTypes.Contains(PronounType.El) && regularity.HasFlag(conjugationRegularity.El))
                            {
                                int elVerbFormId = verbFormId + 3;
                                VerbFormHealth elHealth = _state.HealthForVerbForm(elVerbFormId);
                                CategorizeVerbForm(elHealth, PronounType.El, paradigmKey, now, useHealth);
                            }

                            if (pronounTypes.Contains(PronounType.Nosotros) && regularity.HasFlag(conjugationRegularity.Nosotros))
                            {
                                int nosotrosVerbFormId = verbFormId + 4;
                                VerbFormHealth nosotrosHealth = _state.HealthForVerbForm(nosotrosVerbFormId);
                                CategorizeVerbForm(nosotrosHealth, PronounType.Nosotros, paradigmKey, now, useHealth);
                            }

                            if (pronounTypes.Contains(PronounType.Vosotros) && regularity.HasFlag(conjugationRegularity.Vosotros))
                            {
                                int vosotrosVerbFormId = verbFormId + 5;
                                VerbFormHealth vosotrosHealth = _state.HealthForVerbForm(vosotrosVerbFormId);
                                CategorizeVerbForm(vosotrosHealth, PronounType.Vosotros, paradigmKey, now, useHealth);
                            }

                            if (pronounTypes.Contains(PronounType.Ellos) && regularity.HasFlag(conjugationRegularity.Ellos))
                            {
                                int ellosVerbFormId = verbFormId + 6;
                                VerbFormHealth ellosHealth = _state.HealthForVerbForm(ellosVerbFormId);
                                CategorizeVerbForm(ellosHealth, PronounType.Ellos, paradigmKey, now, useHealth);
                            }
                        }
                    }
                }
            }

            sw.Stop();
            Dlog.Info("Verb Queue rebuilt in " + sw.ElapsedMilliseconds.ToString() + "ms");
        }

        /// <summary>
        /// Health.Value must be within 1 to 7, and the pronoun and paradigm must be enabled,
        /// because the target lists are indexed directly.
        /// </summary>
        private void CategorizeVerbForm(VerbFormHealth health, PronounType pronounType, string paradigmKey, long now, bool useHealth)
        {
            if (health.Value > 0)
            {
                if (useHealth && health.LastChangeUtc != null)
                {
                    // The cooldown is 64800 units scaled by 2^(7 - health). Health 7 waits 64800
                    // units, health 5 waits 259200, and health 1 waits 4147200. A form moves to
                    // the repeat lists once more time than that has passed since its last change.
                    uint cooldownInterval = 60 * 60 * 18;

                    if ((now - (long)health.LastChangeUtc) > (cooldownInterval * Math.Pow(2, 7 - health.Value)))
                    {
                        _verbFormsToRepeat[health.Value][pronounType][paradigmKey].Add(health.Id);
                    }
                    else
                    {
                        _verbFormsOnCooldown[health.Value][pronounType][paradigmKey].Add(health.Id);
                    }
                }
                else
                {
                    _untriedVerbForms[pronounType][paradigmKey].Add(health.Id);
                }
            }
        }

        /// <summary>
        /// Writes the conjugated text of every repeat and cooldown form, grouped by health. The
        /// buckets 1 to 7 must exist, so this only works after a rebuild.
        /// </summary>
        private void Log()
        {
            Dlog.Info("=========================");
            Dlog.Info("==== FORMS TO REPEAT ====");
            Dlog.Info("=========================");
            Dlog.Info("");

            for (uint health = 1; health <= 7; ++health)
            {
                Dictionary<PronounType, Dictionary<string, List<int>>> dict = _verbFormsToRepeat[health];

                Dlog.Info("[+] HEALTH: " + health.ToString() + "[+]");

                foreach (KeyValuePair<PronounType, Dictionary<string, List<int>>> pronounTypeAndDict in dict)
                {
                    foreach (KeyValuePair<string, List<int>> keyAndList in pronounTypeAndDict.Value)
                    {
                        foreach (int id in keyAndList.Value)
                        {
                            (int verbId, MoodType mood, TenseType tense, bool isPerfect, PronounType pronoun) = Conjugation.PropertiesFromId(id);
                            Verb verb = _state.VerbForId(verbId);
                            _state.AddConjugationsToVerb(verb);

                            Dlog.Info(verb.GetConjugation(mood, tense, isPerfect).VerbFormForPronoun(pronoun));
                        }
                    }
                }
                Dlog.Info("");
            }

            Dlog.Info("");
            Dlog.Info("===========================");
            Dlog.Info("==== FORMS ON COOLDOWN ====");
            Dlog.Info("===========================");
            Dlog.Info("");

            for (uint health = 1; health <= 7; ++health)
            {
                Dictionary<PronounType, Dictionary<string, List<int>>> dict = _verbFormsOnCooldown[health];

                Dlog.Info("[+] HEALTH: " + health.ToString() + "[+]");

                foreach (KeyValuePair<PronounType, Dictionary<string, List<int>>> pronounTypeAndDict in dict)
                {
                    foreach (KeyValuePair<string, List<int>> keyAndList in pronounTypeAndDict.Value)
                    {
                        foreach (int id in keyAndList.Value)
                        {
                            (int verbId, MoodType mood, TenseType tense, bool isPerfect, PronounType pronoun) = Conjugation.PropertiesFromId(id);
                            Verb verb = _state.VerbForId(verbId);
                            _state.AddConjugationsToVerb(verb);

                            Dlog.Info(verb.GetConjugation(mood, tense, isPerfect).VerbFormForPronoun(pronoun));
                        }
                    }
                }
                Dlog.Info("");
            }
        }

        /// <summary>
        /// The rhyme id most recently taken from the queue by NextRhyme.
        /// </summary>
        public string CurrentRhyme { get; private set; }

        /// <summary>
        /// Refills the queue with a fresh shuffle whenever it has run dry, so rhyme ids cycle
        /// through the whole set before any one repeats.
        /// </summary>
        public void NextRhyme()
        {
            if (_rhymeQueue.Count == 0)
            {
                CreateRhymeQueue();
            }

            CurrentRhyme = _rhymeQueue.Dequeue();
        }

        /// <summary>
        /// Throws away the ids left in the queue, so new rhyme settings take effect at once. It
        /// then advances CurrentRhyme.
        /// </summary>
        public void RebuildRhymes()
        {
            CreateRhymeQueue();
            NextRhyme();
        }

        /// <summary>
        /// Collects the distinct rhyme ids allowed by the current settings, shuffles them and loads
        /// them into the queue. Medium and long rhymes need the pro version and their own setting.
        /// Short ids are always gathered as a fallback, so the queue is not left empty by settings
        /// alone when short rhymes exist.
        /// </summary>
        private void CreateRhymeQueue()
        {
            HashSet<string> fullRhymeIds = new HashSet<string>();
            HashSet<string> shortRhymeIds = new HashSet<string>();

            List<Verb> enabled = _state.SelectVerbs(false, 0, int.MaxValue);

            foreach (Verb verb in enabled)
            {
                if (!string.IsNullOrEmpty(verb.RhymeId))
                {
                    if (verb.RhymeLength == RhymeLength.Short)
                    {
                        shortRhymeIds.Add(verb.RhymeId);
                        if (_state.UseShortRhymes)
                        {
                            fullRhymeIds.Add(verb.RhymeId);
                        }
                    }
                    else if (verb.RhymeLength == RhymeLength.Medium && _state.UseMediumRhymes && _state.IsProVersion)
                    {
                        fullRhymeIds.Add(verb.RhymeId);
                    }
                    else if (verb.RhymeLength == RhymeLength.Long && _state.UseLongRhymes && _state.IsProVersion)
                    {
                        fullRhymeIds.Add(verb.RhymeId);
                    }
                }
            }

            List<string> rhymeIdList = fullRhymeIds.ToList();
            // This happens when no rhyme length is enabled, or when the enabled lengths have no
            // verbs. Short rhymes are then used anyway.
            if (rhymeIdList.Count == 0)
            {
                rhymeIdList = shortRhymeIds.ToList();
            }
            Tools.Shuffle(rhymeIdList);

            // The queue is cleared before filling, so a rebuild never mixes old and new rhyme ids.
            _rhymeQueue.Clear();

            foreach (string rhymeId in rhymeIdList)
            {
                _rhymeQueue.Enqueue(rhymeId);
            }
        }
    }
}
