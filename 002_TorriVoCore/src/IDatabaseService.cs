/*
 * Declares the data access contract: reading verbs, irregularities and one verb's conjugations,
 * plus reading and changing practice history, the set of disabled verb ids and health records for
 * each verb form, keyed by verb form id.
 */
using System.Collections.Generic;

namespace TorriVo.Core
{
    public interface IDatabaseService
    {
        List<Verb> SelectVerbs();
        List<Irregularity> SelectIrregularities();
        List<Conjugation> ConjugationsForVerb(int verbId);

        // Practice History CRUD
        List<HistoryRecord> SelectPracticeHistory();
        void AddPracticeHistoryRecord(int verbFormId, string verbFor, uint oldHealth, uint newHealth);
        void DeletePracticeHistory();

        // Disable Verbs
        HashSet<int> SelectDisabledVerbIds();
        void DisableVerb(int verbId, bool disable);
        void DisableAllVerbs(HashSet<int> verbIds);
        void EnableAllVerbs();

        // Verb Forms Health CRUD
        Dictionary<int, VerbFormHealth> SelectVerbFormsHealth();
        /// <summary>
        /// The increase flag picks which way the form's health moves, and the resulting record is
        /// returned.
        /// </summary>
        VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase);
        VerbFormHealth ExcludeVerbForm(int verbFormId);
        void RestoreExcludedVerbForm(int verbFormId);
        void ResetVerbFormsHealth();
    }
}
