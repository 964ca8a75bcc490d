/*
 * Wraps Unity PlayerPrefs with a stored schema version and string migrations that upgrade saved
 * values when the version rises. Migrations are registered first, each covering one key for one
 * step from version N to N+1. Init then compares the saved version with the current one, runs
 * every step in order, and stores the new version. The get, set and delete wrappers throw until
 * Init has run, so Init must come after all RegisterMigration calls and before any other use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public static class VersionedPlayerPrefs
    {
        /// <summary>
        /// The version lives in PlayerPrefs under this key, so DeleteAll removes it too and Init on
        /// a later launch sees version 0.
        /// </summary>
        public const string VersionNumberKey = "ZALVITIX.Core.Client.VersionedPlayerPrefs.VersionNumber";

        private static List<IPlayerPrefsStringMigration> _migrations;
        private static bool _isInitialized;

        public static void Init(int versionNumber)
        {
            // Init runs once per process; later calls return at once, even with a different
            // version number.
            if (_isInitialized) {
                return;
            }

            int savedVersionNumber = GetVersionNumber();
            // A saved version above the current one, for example 3 read by code at version 2, is
            // rejected rather than downgraded.
            if (savedVersionNumber > versionNumber) {
                throw new ArgumentException("Saved " + typeof(VersionedPlayerPrefs) + " version number " + savedVersionNumber + " is greater than argument value " + versionNumber);
            }

            if (savedVersionNumber < versionNumber) {
                MigratePlayerPrefs(savedVersionNumber, versionNumber);
            }

            // The version is written and saved even when nothing migrated, so a fresh install with
            // no key records the current version.
            PlayerPrefs.SetInt(VersionNumberKey, versionNumber);
            PlayerPrefs.Save();
            _isInitialized = true;
        }

        public static int GetVersionNumber()
        {
            // A missing key counts as version 0, so migrations from 0 to 1 run on installs that
            // never stored a version.
            if (PlayerPrefs.HasKey(VersionNumberKey)) {
                return PlayerPrefs.GetInt(VersionNumberKey);
            }
            else {
                return 0;
            }
        }

        public static void RegisterMigration(IPlayerPrefsStringMigration migration)
        {
            if (_isInitialized) {
                throw new Exception("All migrations must be registered before calling  " + typeof(VersionedPlayerPrefs) + ".Init");
            }

            // Uniqueness is per source key and step; several migrations for the same step with
            // different keys are allowed.
            if (HasMigration(migration.SrcKey, migration.SrcVersionNumber, migration.DestVersionNumber)) {
                throw new Exception("A migration has already been registered for key: " + migration.SrcKey
                    + ", src version: " + migration.SrcVersionNumber + ", dest version: " + migration.DestVersionNumber);
            }

            // Only single steps are accepted, so a jump from 1 to 3 must be registered as 1 to 2
            // and 2 to 3.
            if (migration.DestVersionNumber != (migration.SrcVersionNumber + 1)) {
                throw new ArgumentException(typeof(VersionedPlayerPrefs) + ".RegisterMigration only accepts migrations with single increment version numbers e.g. 1 -> 2");
            }

            if (_migrations == null) {
                _migrations = new List<IPlayerPrefsStringMigration>();
            }

            _migrations.Add(migration);
        }

        public static int GetInt(string key)
        {
            CheckInitialization();
            return PlayerPrefs.GetInt(key);
        }

        public static float GetFloat(string key)
        {
            CheckInitialization();
            return PlayerPrefs.GetFloat(key);
        }

        public static string GetString(string key)
        {
            CheckInitialization();
            return PlayerPrefs.GetString(key);
        }

        public static void SetInt(string key, int value)
        {
            CheckInitialization();
            PlayerPrefs.SetInt(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            CheckInitialization();
            PlayerPrefs.SetFloat(key, value);
        }

        public static void SetString(string key, string value)
        {
            CheckInitialization();
            PlayerPrefs.SetString(key, value);
        }

        public static bool HasKey(string key)
        {
            CheckInitialization();
            return PlayerPrefs.HasKey(key);
        }

        public static void Save()
        {
            CheckInitialization();
            PlayerPrefs.Save();
        }

        public static void DeleteKey(string key)
        {
            CheckInitialization();
            PlayerPrefs.DeleteKey(key);
        }

        public static void DeleteAll()
        {
            CheckInitialization();
            PlayerPrefs.DeleteAll();
        }

        private static void MigratePlayerPrefs(int srcVersionNumber, int destVersionNumber)
        {
            if (_migrations == null) {
                return;
            }

            if (srcVersionNumber >= destVersionNumber) {
                return;
            }

            // Larger ranges are split into single steps from the low end; for example, 1 to 4 runs
            // 1 to 2 first, then 2 to 4, which splits again into 2 to 3 and 3 to 4, so steps
            // execute in ascending order.
            if ((destVersionNumber - srcVersionNumber) > 1) {
                // Intermediate version upgrade, recurse
                int intermediateVersion = srcVersionNumber + 1;
                MigratePlayerPrefs(srcVersionNumber, intermediateVersion);
                MigratePlayerPrefs(intermediateVersion, destVersionNumber);
                return;
            }

            // Migrations for one step run in registration order; a step with none registered does
            // nothing.
            var migrationsForVersion = _migrations.FindAll(
                obj => obj.SrcVersionNumber == srcVersionNumber
                && obj.DestVersionNumber == destVersionNumber);

            foreach (var migration in migrationsForVersion) {
                ExecuteMigration(migration);
            }
        }

        private static void ExecuteMigration(IPlayerPrefsStringMigration migration)
        {
            string srcKey = migration.SrcKey;
            // A missing source key is logged as a warning and that migration is skipped; the other
            // migrations still run.
            if (!PlayerPrefs.HasKey(srcKey)) {
                Debug.LogWarning(typeof(VersionedPlayerPrefs) + "  can't find source key " + srcKey + " in PlayerPrefs, for src version number: " + migration.SrcVersionNumber
                    + ", dest: " + migration.DestVersionNumber);
                return;
            }
            // Source values are always read with GetString and results written with SetString.
            string srcString = PlayerPrefs.GetString(srcKey);
            string destString = migration.Migrate(srcString);
            string destKey = migration.DestKey;
            PlayerPrefs.SetString(destKey, destString);
            // When the key name changes, the old key is removed; a migration that keeps the same
            // key just overwrites its value.
            if (srcKey != destKey) {
                Debug.Log("Migrating PlayerPrefs key: " + srcKey + " --> " + destKey);
                PlayerPrefs.DeleteKey(srcKey);
            }
            // Each migration saves immediately, so steps already done stay persisted even if a
            // later one throws.
            PlayerPrefs.Save();
        }

        private static bool HasMigration(string srcKey, int srcVersion, int destVersion)
        {
            return _migrations != null && _migrations.Any(m => m.SrcKey == srcKey
                && m.SrcVersionNumber == srcVersion && m.DestVersionNumber == destVersion);
        }

        private static void CheckInitialization()
        {
            if (!_isInitialized) {
                throw new Exception(string.Format("Call {0}.{1}.() before using any of the PlayerPrefs wrapper methods.", typeof(VersionedPlayerPrefs), "Init"));
            }
        }
    }
}
