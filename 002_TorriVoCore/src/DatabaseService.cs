/*
 * Manages two SQLite databases in the user's documents folder: a verb catalogue that this class
 * only reads, copied out of an embedded resource, and a user database for practice history,
 * per-verb-form health and disabled verbs. The constructor compares the copied catalogue's
 * user_version with kBundleVersion to decide whether to recopy it. It then opens both connections,
 * ensures their tables exist and migrates the legacy excluded-form table. All other methods run
 * synchronous queries on those two connections, so the constructor must complete before any of
 * them is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SQLite;
using Xamarin.Essentials;

namespace TorriVo.Core
{
    public class DatabaseService : IDatabaseService
    {
        public const int kBundleVersion = 200;

        /// <summary>
        /// Reassigned inside the constructor, so its final value is the connection opened after any
        /// recopy.
        /// </summary>
        private readonly SQLiteConnection _verbsData;
        /// <summary>
        /// Kept in a separate file, so replacing the catalogue never touches user data.
        /// </summary>
        private readonly SQLiteConnection _savedData;

        public DatabaseService()
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var verbsPath = Path.Combine(storagePath, "Verbs.sqlite");

            if (File.Exists(verbsPath))
            {
                _verbsData = new SQLiteConnection(verbsPath);
                // Reads the version stamp, then closes the connection before any delete so this
                // process no longer holds the file; the field is reopened below. Example: a stored
                // 150 is below 200, so the file is deleted and recopied; 200 or more is kept as
                // is.
                var version = _verbsData.ExecuteScalar<int>("PRAGMA user_version;");
                _verbsData.Close();
                _verbsData = null;
                if (version < kBundleVersion)
                {
                    Dlog.Info($"previously copied version {version} < {kBundleVersion} bundled version");
                    File.Delete(verbsPath);
                    CopyVerbsDatabase(verbsPath);
                }
            }
            else
            {
                // No copy exists yet, so the bundled catalogue is written out before it is opened.
                CopyVerbsDatabase(verbsPath);
            }
            _verbsData = new SQLiteConnection(verbsPath);
            // Ensures the mapped tables exist; on an already populated catalogue the existing rows
            // are kept.
            _verbsData.CreateTable<Verb>();
            _verbsData.CreateTable<Conjugation>();
            _verbsData.CreateTable<Irregularity>();

            _savedData = new SQLiteConnection(Path.Combine(storagePath, "UserData.sqlite"));
            _savedData.CreateTable<HistoryRecord>();
            _savedData.CreateTable<VerbFormHealth>();
            _savedData.CreateTable<DisabledVerb>();

            // Must run after the VerbFormHealth table is created, because the migration inserts
            // into it.
            AttemptMigratingExcludedVerbForms();
        }

        /// <summary>
        /// Streams the embedded catalogue into destinationPath in 2048-byte chunks. FileMode.Create
        /// overwrites any existing file, and the using declarations close both streams when the
        /// method returns.
        /// </summary>
        private void CopyVerbsDatabase(string destinationPath)
        {
            var assembly = Assembly.GetExecutingAssembly();
            using var bw = new BinaryReader(assembly.GetManifestResourceStream("TorriVo.Core.Resources.Verbs.sqlite"));
            using var bWrite = new BinaryWriter(new FileStream(destinationPath, FileMode.Create));
            var buffer = new byte[2048];
            int length;
            while ((length = bw.Read(buffer, 0, buffer.Length)) > 0)
            {
                bWrite.Write(buffer, 0, length);
            }
        }

        public List<Verb> SelectVerbs()
        {
            // Materialises the whole table into a new list, so the result stays valid after later
            // queries.
            var result = new List<Verb>();
            foreach (var item in _verbsData.Table<Verb>())
            {
                result.Add(item);
            }
            return result;
        }

        public List<Irregularity> SelectIrregularities()
        {
            var result = new List<Irregularity>();
            foreach (var item in _verbsData.Table<Irregularity>())
            {
                result.Add(item);
            }
            return result;
        }
        
        // conjugation:

        public List<Conjugation> ConjugationsForVerb(int verbId)
        {
            // sqlite-net turns this Where into an SQL WHERE clause, so only this verb's rows are
            // read; an unknown verbId yields an empty list.
            var result = new List<Conjugation>();
            foreach (var item in _verbsData.Table<Conjugation>().Where(item => item.VerbId == verbId))
            {
                result.Add(item);
            }
            return result;
        }

        // practice history:

        public List<HistoryRecord> SelectPracticeHistory()
        {
            var result = new List<HistoryRecord>();
            foreach (var item in _savedData.Table<HistoryRecord>())
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Inserts one history row stamped with the current UTC time, then trims the table via
        /// AutocleanHistoryRecords.
        /// </summary>
        public void AddPracticeHistoryRecord(int verbFormId, string verbForm, uint oldHealth, uint newHealth)
        {
            var record = new HistoryRecord
            {
                VerbFormId = verbFormId,
                VerbForm = verbForm,
                OldHealth = oldHealth,
                NewHealth = newHealth,
                Timestamp = TimeTools.UtcNow
            };
            _savedData.Insert(record);
            Dlog.Info($"ADDED TO HISTORY (health: {oldHealth} to {newHealth})");
            AutocleanHistoryRecords();
        }

        /// <summary>
        /// Keeps history between 300 and 330 rows. Nothing is deleted until the count exceeds 330;
        /// then the first Count - 300 rows, in the order the table query returns them, are removed.
        /// Example: 331 rows means 31 are deleted and 300 remain, so the next 30 inserts delete
        /// nothing.
        /// </summary>
        private void AutocleanHistoryRecords()
        {
            var history = SelectPracticeHistory();
            if (history.Count > 330)
            {
                var countToDelete = history.Count - 300;
                Dlog.Info("RUNNING HISTORY AUTOCLEAN");
                // All deletes share one transaction, so they commit together or are rolled back
                // together if one throws.
                _savedData.RunInTransaction(() =>
                {
                    for (int i = 0; i < countToDelete; ++i)
                    {
                        var item = history[i];
                        _savedData.Delete(item);
                    }
                });
            }
        }

        public void DeletePracticeHistory()
        {
            // Dropping and recreating the table empties it in one step instead of deleting rows
            // one by one.
            _savedData.DropTable<HistoryRecord>();
            _savedData.CreateTable<HistoryRecord>();
        }
        
        // verbs:

        public HashSet<int> SelectDisabledVerbIds()
        {
            // A verb is disabled exactly when a DisabledVerb row with its id exists; the set gives
            // constant-time lookups.
            var result = new HashSet<int>();
            foreach (var item in _savedData.Table<DisabledVerb>())
            {
                result.Add(item.Id);
            }
            return result;
        }

        /// <summary>
        /// InsertOrReplace makes disabling an already disabled verb a no-op. Delete matches by
        /// primary key, so enabling a verb that has no row changes nothing.
        /// </summary>
        public void DisableVerb(int verbId, bool disable)
        {
            var disabledVerb = new DisabledVerb {Id = verbId};
            if (disable)
            {
                _savedData.InsertOrReplace(disabledVerb);
            }
            else
            {
                _savedData.Delete(disabledVerb);
            }
        }

        /// <summary>
        /// Adds to the existing disabled set rather than replacing it, with all inserts in one
        /// transaction; an empty set writes nothing.
        /// </summary>
        public void DisableAllVerbs(HashSet<int> verbIds)
        {
            _savedData.RunInTransaction(() =>
            {
                foreach (var verbId in verbIds)
                {
                    _savedData.InsertOrReplace(new DisabledVerb{ Id = verbId });
                }
            });
        }

        public void EnableAllVerbs()
        {
            _savedData.DropTable<DisabledVerb>();
            _savedData.CreateTable<DisabledVerb>();
        }
        
        // Verb forms:

        public Dictionary<int, VerbFormHealth> SelectVerbFormsHealth()
        {
            // Keyed by each row's Id. Verb forms without a row are absent, and
            // ModifyVerbFormHealth starts them from CreateDefault.
            var result = new Dictionary<int, VerbFormHealth>();
            foreach (var item in _savedData.Table<VerbFormHealth>())
            {
                result[item.Id] = item;
            }
            return result;
        }

        /// <summary>
        /// Loads the row or a default, moves Value by one within 0 to 7, and saves only when Value
        /// changes. The returned object always carries a new LastChangeUtc, but that is stored only
        /// together with a Value change. Example: 3 raised becomes 4 and is saved; 7 raised stays 7
        /// and is only logged; 0 blocks raising and cannot be lowered.
        /// </summary>
        public VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase)
        {
            var verbFormHealth = _savedData.Table<VerbFormHealth>().Where(item => item.Id == verbFormId).FirstOrDefault();
            if (verbFormHealth == null)
            {
                verbFormHealth = VerbFormHealth.CreateDefault(verbFormId);
            }
            verbFormHealth.LastChangeUtc = TimeTools.UtcNow;
            if (increase)
            {
                if (verbFormHealth.Value == 0)
                {
                    Dlog.Error("Trying to increase an exluded verb form's health");
                }
                else if (verbFormHealth.Value < 7)
                {
                    ++verbFormHealth.Value;
                    _savedData.InsertOrReplace(verbFormHealth);
                }
                else
                {
                    Dlog.Info("Trying to increase verb form's health that is already at maximum");
                }
            }
            else
            {
                if (verbFormHealth.Value > 0)
                {
                    --verbFormHealth.Value;
                    _savedData.InsertOrReplace(verbFormHealth);
                }
                else
                {
                    Dlog.Error("Trying to decrease verb form's health that is already at minimum");
                }
            }

            Dlog.Info($"MODIFIED VERB FORM HEALTH: {verbFormHealth.Value}");

            return verbFormHealth;
        }

        /// <summary>
        /// Overwrites any existing health row for this form, so its earlier health value is
        /// replaced.
        /// </summary>
        public VerbFormHealth ExcludeVerbForm(int verbFormId)
        {
            var verbFormHealth = VerbFormHealth.CreateExcluded(verbFormId);
            _savedData.InsertOrReplace(verbFormHealth);
            Dlog.Info($"EXCLUDED VERB FORM: {verbFormId}");

            return verbFormHealth;
        }

        public void RestoreExcludedVerbForm(int verbFormId)
        {
            // Removing the row means the next ModifyVerbFormHealth for this form starts again from
            // CreateDefault.
            _savedData.Delete<VerbFormHealth>(verbFormId);
            Dlog.Info($"RESTORED VERB FORM: {verbFormId}");
        }

        public void ResetVerbFormsHealth()
        {
            // Also clears exclusions, because they are stored as rows of this same table.
            _savedData.DropTable<VerbFormHealth>();
            _savedData.CreateTable<VerbFormHealth>();
        }

        // Private migration logic:

        private void AttemptMigratingExcludedVerbForms()
        {
            // Legacy exclusions lived in a table named ExcludedVerbForm; after migration it is
            // dropped, so later starts return here.
            if (!TableExists<ExcludedVerbForm>(_savedData)) return;

            _savedData.CreateTable<ExcludedVerbForm>();

            var healthItems = new List<VerbFormHealth>();
            foreach (var item in _savedData.Table<ExcludedVerbForm>())
            {
                healthItems.Add(VerbFormHealth.CreateExcluded(item.Id));
            }
            // Rows are inserted before the legacy table is dropped, so a failing insert throws
            // before the old data is removed.
            _savedData.InsertAll(healthItems);
            _savedData.DropTable<ExcludedVerbForm>();

            Dlog.Info($"MIGRATED EXLUDED VERB FORMS: {healthItems.Count}");
        }

        private static bool TableExists<T>(SQLiteConnection connection)
        {
            var table_info_query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
            // Looks in sqlite_master for a table named exactly after T's class name, which is
            // sqlite-net's default table name; the scalar is null when no row matches.
            return connection.CreateCommand(table_info_query, typeof(T).Name).ExecuteScalar<string>() != null;
        }
    }

    // Public classes for user data:

    public class HistoryRecord
    {
        /// <summary>
        /// Assigned by SQLite on Insert, so new records leave it unset.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int VerbFormId { get; set; }
        public string VerbForm { get; set; }
        /// <summary>
        /// Health before and after the change this record logs, exactly as passed to
        /// AddPracticeHistoryRecord.
        /// </summary>
        public uint OldHealth { get; set; }
        public uint NewHealth { get; set; }
        public long Timestamp { get; set; }
    }

    // Private classes for user data:

    internal class DisabledVerb
    {
        /// <summary>
        /// The row carries nothing but this id; its presence alone marks the verb as disabled.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
    }

    /// <summary>
    /// Legacy table read only by the migration, which drops it afterwards.
    /// </summary>
    class ExcludedVerbForm
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
