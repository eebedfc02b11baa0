/*
 * Decides whether the program may run by tracking a fixed-length trial in five copies of one
 * encrypted record: two registry keys (current user and local machine) and three files (all-users
 * data, per-user local data, and a config folder beside the executable). Check derives a hashed
 * machine id, and CheckTrial reads every location, keeping only records that decrypt and match
 * that id and trial length. The earliest start and latest last-run time across the kept records
 * choose between a new trial, tampering, clock rollback, expiry or a running trial. New, expired
 * and running trials rewrite all five locations with one re-encrypted record, while tampering and
 * rollback write nothing. Records are protected with DPAPI in machine scope plus fixed entropy, so
 * only the machine that wrote them can unprotect them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MyApplication.Licensing
{
    /// <summary>
    /// Outcome returned by Check; DaysRemaining is 0 for every status except Trial, and Message is
    /// text meant to be shown to the user.
    /// </summary>
    public class LicenseResult
    {
        public LicenseStatus Status { get; set; }

        /// <summary>
        /// Only Trial and Licensed allow the program to run. Every other status, including Error,
        /// blocks it.
        /// </summary>
        public bool CanRun => Status == LicenseStatus.Trial || Status == LicenseStatus.Licensed;

        public int DaysRemaining { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Plain data decoded from one storage location; ValidateRecord decides whether it is usable,
    /// and EncryptRecord and DecryptRecord convert it to and from the five-field text.
    /// </summary>
    internal class TrialRecord
    {
        public string MachineId { get; set; }

        public DateTime StartUtc { get; set; }

        public DateTime LastRunUtc { get; set; }

        public int TrialDays { get; set; }
    }

    public static class LocalLicenseManager
    {
        // Change if your trial must be longer.
        private const int TrialDays = 7;

        /// <summary>
        /// These two names form the two folder levels under the all-users and per-user data
        /// folders; GetRegistryPath spells out its own path separately.
        /// </summary>
        private const string CompanyName = "Draritra";
        private const string ProductName = "ELLEVO Multiview";
        private const string ProductCode = "MVVIEW";

        // Only update this when you want to force existing installations
        // to generate a brand-new locked trial.
        private const string RegistryValueName = "SystemData";

        // Prevent small clock jitter issues.
        private static readonly TimeSpan ClockRollbackTolerance =
            TimeSpan.FromMinutes(10);

        // Additional entropy makes decryption harder by simply copying
        // a protected file from another machine.
        // It is not "uncopyable", but it raises the difficulty significantly.
        private static readonly byte[] AdditionalEntropy =
            Encoding.UTF8.GetBytes("TRIAL-DATA-ENTROPY-PLACEHOLDER");

        /// <summary>
        /// Any exception from computing the machine id or from the trial logic becomes an Error
        /// result whose message carries the exception text, so callers get a result rather than an
        /// exception, and CanRun is false in that case.
        /// </summary>
        public static LicenseResult Check()
        {
            try
            {
                string machineId = GetMachineId();

                return CheckTrial(machineId);
            }
            catch (Exception ex)
            {
                return new LicenseResult
                {
                    Status = LicenseStatus.Error,
                    DaysRemaining = 0,
                    Message = "License verification failed.\r\n" + ex.Message
                };
            }
        }

        // =========================================================
        // Trial Logic
        // =========================================================

        private static LicenseResult CheckTrial(string machineId)
        {
            // One UTC reading is used for every comparison and every record written in this call,
            // so the stored times and the decision agree.
            DateTime now = DateTime.UtcNow;

            // records holds only copies that decrypted and validated, while existingLocations
            // counts locations where any data was present, readable or not; the gap between the
            // two separates a fresh install from tampering.
            var records = new List<TrialRecord>();

            int existingLocations = 0;

            // Look in all storage locations.
            ReadRegistryRecord(
                Registry.CurrentUser,
                GetRegistryPath(),
                machineId,
                records,
                ref existingLocations
            );

            ReadRegistryRecord(
                Registry.LocalMachine,
                GetRegistryPath(),
                machineId,
                records,
                ref existingLocations
            );

            ReadFileRecord(
                GetProgramDataFile(),
                machineId,
                records,
                ref existingLocations
            );

            ReadFileRecord(
                GetLocalAppDataFile(),
                machineId,
                records,
                ref existingLocations
            );
            // The file beside the executable counts exactly like the other four locations.
            ReadFileRecord(
                GetApplicationDirectoryFile(),
                machineId,
                records,
                ref existingLocations
            );
            

            // Brand-new installation.
            if (existingLocations == 0)
            {
                var newRecord = new TrialRecord
                {
                    MachineId = machineId,
                    StartUtc = now,
                    LastRunUtc = now,
                    TrialDays = TrialDays
                };

                // All five locations receive the same record so later runs find agreeing copies; a
                // location that cannot be written is skipped without error.
                WriteAllRecords(newRecord);

                return new LicenseResult
                {
                    Status = LicenseStatus.Trial,
                    DaysRemaining = TrialDays,
                    Message =
                        "Trial started. " +
                        TrialDays +
                        " days remaining."
                };
            }

            // Files existed but all of them were damaged/deleted/modified.
            if (records.Count == 0)
            {
                // Reached when at least one location held data but none passed, for example a copy
                // from another machine whose id differs, or records written with a different
                // TrialDays value.
                return new LicenseResult
                {
                    Status = LicenseStatus.Tampered,
                    DaysRemaining = 0,
                    Message =
                        "Trial information is damaged or has been modified."
                };
            }

            // Use the EARLIEST start date found.
            //
            // This protects against users restoring old registry/file records.
            var startUtc = records.Min(x => x.StartUtc);

            // Find the latest recorded time.
            //
            // If the system clock moved backwards, this will stop functioning.
            var lastSeenUtc = records.Max(x => x.LastRunUtc);

            // Example: if the latest last run was 12:00, a current time of 11:55 passes because it
            // is not before 11:50, but 11:45 fails. Rollback is checked before expiry, so a clock
            // moved backwards reports ClockRollback even if the trial has also run out, and no
            // record is rewritten.
            if (now < lastSeenUtc - ClockRollbackTolerance)
            {
                return new LicenseResult
                {
                    Status = LicenseStatus.ClockRollback,
                    DaysRemaining = 0,
                    Message = "System clock rollback detected."
                };
            }

            // Expiry counts from the earliest start: a start on the 1st at 09:00 with 7 days
            // expires on the 8th at 09:00.
            DateTime expiryUtc = startUtc.AddDays(TrialDays);

            if (now >= expiryUtc)
            {
                var expired = new TrialRecord
                {
                    MachineId = machineId,
                    StartUtc = startUtc,
                    LastRunUtc = now,
                    TrialDays = TrialDays
                };

                // The expired record is still written back with the earliest start and this run's
                // time, so copies that were missing are restored and a later clock rollback below
                // this time is still caught.
                WriteAllRecords(expired);

                return new LicenseResult
                {
                    Status = LicenseStatus.TrialExpired,
                    DaysRemaining = 0,
                    Message = "Your 7-day trial has expired."
                };
            }

            var updated = new TrialRecord
            {
                MachineId = machineId,
                StartUtc = startUtc,
                LastRunUtc = now,
                TrialDays = TrialDays
            };

            // Rewriting refreshes LastRunUtc and restores any location that was deleted or
            // unreadable, always carrying forward the earliest start found.
            WriteAllRecords(updated);

            double remainingDays = (expiryUtc - now).TotalDays;

            // Partial days round up and the display never drops below 1: 2.1 days left shows 3,
            // and 0.2 days left shows 1; zero cannot occur here because now is before expiryUtc.
            int displayDays =
                Math.Max(1, (int)Math.Ceiling(remainingDays));

            return new LicenseResult
            {
                Status = LicenseStatus.Trial,
                DaysRemaining = displayDays,
                Message =
                    "Trial version. " +
                    displayDays +
                    " day(s) remaining."
            };
        }

        // =========================================================
        // Registry Storage
        // =========================================================

        private static void ReadRegistryRecord(
            RegistryKey root,
            string path,
            string machineId,
            List<TrialRecord> records,
            ref int existingLocations)
        {
            // The location counts as existing as soon as the value is present, before decryption,
            // so an undecryptable or mismatched value raises existingLocations without adding a
            // record. If an exception is thrown before the increment, such as when opening the key
            // is denied, the location looks absent.
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    if (key == null)
                        return;

                    object value = key.GetValue(RegistryValueName);

                    if (value == null)
                        return;

                    existingLocations++;

                    string encrypted = value.ToString();

                    TrialRecord record =
                        DecryptRecord(encrypted);

                    if (ValidateRecord(record, machineId))
                    {
                        records.Add(record);
                    }
                }
            }
            catch
            {
            }
        }

        // =========================================================
        // File Storage
        // =========================================================

        private static void ReadFileRecord(
            string file,
            string machineId,
            List<TrialRecord> records,
            ref int existingLocations)
        {
            // Same rule as the registry reader: an existing file counts even when empty or
            // garbled, because DecryptRecord returns null instead of throwing and ValidateRecord
            // rejects null.
            try
            {
                if (!File.Exists(file))
                    return;

                existingLocations++;

                string encrypted =
                    File.ReadAllText(file);

                TrialRecord record =
                    DecryptRecord(encrypted);

                if (ValidateRecord(record, machineId))
                {
                    records.Add(record);
                }
            }
            catch
            {
            }
        }

        // =========================================================
        // Record Validation
        // =========================================================

        private static bool ValidateRecord(
            TrialRecord record,
            string currentMachineId)
        {
            // Rejects records from another machine (ordinal comparison of the hashed id), start
            // dates before 2020, and records whose last run precedes their start.
            if (record == null)
                return false;

            if (!string.Equals(
                    record.MachineId,
                    currentMachineId,
                    StringComparison.Ordinal))
            {
                return false;
            }

            // Changing the TrialDays constant therefore invalidates every stored record, which
            // CheckTrial reports as Tampered on installations that already have data.
            if (record.TrialDays != TrialDays)
                return false;

            if (record.StartUtc.Year < 2020)
                return false;

            if (record.LastRunUtc < record.StartUtc)
                return false;

            return true;
        }
        // =========================
        // Write
        // =========================

        private static void WriteAllRecords(TrialRecord record)
        {
            // Encrypts once and writes identical text to the same five locations CheckTrial reads;
            // each writer swallows its own errors, so a failure in one does not stop the rest.
            string encrypted =
                EncryptRecord(record);

            WriteRegistry(
                Registry.CurrentUser,
                GetRegistryPath(),
                encrypted
            );

            WriteRegistry(
                Registry.LocalMachine,
                GetRegistryPath(),
                encrypted
            );

            WriteFile(
                GetProgramDataFile(),
                encrypted
            );

            WriteFile(
                GetLocalAppDataFile(),
                encrypted
            );
            WriteFileapp(
            GetApplicationDirectoryFile(),
            encrypted
        );
            
        }

        private static void WriteRegistry(
            RegistryKey root,
            string path,
            string encrypted)
        {
            try
            {
                // CreateSubKey opens the key writable or creates it with any missing parents; the
                // Base64 text is stored as a plain string value.
                using (RegistryKey key =
                    root.CreateSubKey(path))
                {
                    if (key != null)
                    {
                        key.SetValue(
                            RegistryValueName,
                            encrypted,
                            RegistryValueKind.String
                        );
                    }
                }
            }
            catch
            {
            }
        }

        private static void WriteFile(
            string file,
            string encrypted)
        {
            try
            {
                string directory =
                    Path.GetDirectoryName(file);

                // Creates the whole folder chain on the first write.
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // A hidden/system file cannot be overwritten directly.
                if (File.Exists(file))
                    File.SetAttributes(file, FileAttributes.Normal);

                // Encoding.UTF8 writes a byte-order mark, which File.ReadAllText in ReadFileRecord
                // detects and strips, so the Base64 text round-trips unchanged.
                File.WriteAllText(
                    file,
                    encrypted,
                    Encoding.UTF8
                );

                // Optional: hides the file from normal view.
                try
                {
                    // A failure to hide the file is ignored so that the write itself still stands.
                    File.SetAttributes(
                        file,
                        FileAttributes.Hidden |
                        FileAttributes.System
                    );
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writer for the file beside the executable; before overwriting it clears only the Hidden
        /// and System flags and keeps any other attributes.
        /// </summary>
        private static void WriteFileapp(
           string file,
           string encrypted)
        {
            try
            {
                string directory = Path.GetDirectoryName(file);

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // If file already exists, remove HIDDEN + SYSTEM first
                if (File.Exists(file))
                {
                    FileAttributes attrs = File.GetAttributes(file);

                    // Clearing two bits leaves other flags, such as Archive, as they were.
                    attrs &= ~FileAttributes.Hidden;
                    attrs &= ~FileAttributes.System;

                    File.SetAttributes(file, attrs);
                }

                File.WriteAllText(
                    file,
                    encrypted,
                    Encoding.UTF8
                );

                // Optional: hide again after writing
                try
                {
                    File.SetAttributes(
                        file,
                        FileAttributes.Hidden |
                        FileAttributes.Normal
                    );
                }
                catch
                {
                }
            }
            catch
            {
            }
        }
        // =========================================================
        // Encryption
        // =========================================================

        // Data is now:
        //
        // 1|MachineId|StartTicks|LastRunTicks|Days
        //
        // Version number included so we can change
        // formats later without losing compatibility.
        private static string EncryptRecord(
            TrialRecord record)
        {
            // Example: an id ABC…, start ticks 638000000000000000, last-run ticks one day later
            // 638000864000000000 and 7 days give "1|ABC…|638000000000000000|638000864000000000|7".
            // The id is hex from GetMachineId, so it contains no separator.
            string text =
                "1|" +
                record.MachineId + "|" +
                record.StartUtc.Ticks + "|" +
                record.LastRunUtc.Ticks + "|" +
                record.TrialDays;

            byte[] clear =
                Encoding.UTF8.GetBytes(text);

            // Machine scope lets any account on this machine unprotect the data, so both the
            // per-user and machine-wide copies can be read by whoever runs the program; the
            // entropy must match exactly on Unprotect.
            byte[] encrypted =
                ProtectedData.Protect(
                    clear,
                    AdditionalEntropy,
                    DataProtectionScope.LocalMachine
                );

            // Base64 lets the binary blob be stored as a registry string or a text file.
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Returns null for anything unusable: bad Base64, data protected on another machine or
        /// with other entropy, the wrong field count, a version other than 1, or non-numeric
        /// fields. The catch also covers tick values outside the DateTime range.
        /// </summary>
        private static TrialRecord DecryptRecord(string encrypted)
        {
            try
            {
                byte[] raw =
                    Convert.FromBase64String(encrypted);

                byte[] clear =
                    ProtectedData.Unprotect(
                        raw,
                        AdditionalEntropy,
                        DataProtectionScope.LocalMachine
                    );

                string text =
                    Encoding.UTF8.GetString(clear);

                string[] parts =
                    text.Split('|');

                if (parts.Length != 5)
                    return null;

                // Only format version 1 is accepted; any other version is treated like damaged
                // data.
                if (parts[0] != "1")
                    return null;

                if (!long.TryParse(parts[2], out long startTicks))
                    return null;

                if (!long.TryParse(parts[3], out long lastRunTicks))
                    return null;

                if (!int.TryParse(parts[4], out int trialDays))
                    return null;

                return new TrialRecord
                {
                    MachineId = parts[1],
                    StartUtc = new DateTime(
                        startTicks,
                        DateTimeKind.Utc
                    ),
                    LastRunUtc = new DateTime(
                        lastRunTicks,
                        DateTimeKind.Utc
                    ),
                    TrialDays = trialDays
                };
            }
            catch
            {
                return null;
            }
        }

        // =========================================================
        // Machine ID
        // =========================================================

        // Much more stable than MAC/volume.
        //
        // MachineGuid survives:
        //
        // - disconnecting LAN cable
        // - disabling Wi-Fi
        // - USB adapter changes
        // - virtual network changes
        // - most hardware changes
        public static string GetMachineId()
        {
            // Reads the Windows MachineGuid, falls back to the computer name when it is missing or
            // unreadable, and hashes it with SHA-256 after a fixed prefix, returning 64 uppercase
            // hex characters.
            string machineGuid = "";

            try
            {
                // Matching the view to the OS bitness keeps a 32-bit process on 64-bit Windows
                // from being redirected to the WOW6432Node copy of the key.
                RegistryView view =
                    Environment.Is64BitOperatingSystem
                        ? RegistryView.Registry64
                        : RegistryView.Registry32;

                using (RegistryKey baseKey =
                        RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine,
                            view))
                using (RegistryKey key =
                        baseKey.OpenSubKey(
                            @"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key != null)
                    {
                        object value =
                            key.GetValue("MachineGuid");

                        if (value != null)
                            machineGuid =
                                value.ToString();
                    }
                }
            }
            catch
            {
            }

            // A value that is present but empty or whitespace also triggers the fallback.
            if (string.IsNullOrWhiteSpace(machineGuid))
            {
                // Very unlikely fallback.
                machineGuid =
                    Environment.MachineName;
            }

            string raw =
                "MVVIEW|" +
                machineGuid;

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash =
                    sha.ComputeHash(
                        Encoding.UTF8.GetBytes(raw)
                    );

                var sb =
                    new StringBuilder();

                // X2 gives two uppercase hex digits per byte, so 32 bytes yield 64 characters.
                // This exact text is stored in records and compared ordinally, so changing the
                // prefix or the format invalidates every existing record.
                foreach (byte b in hash)
                {
                    sb.Append(
                        b.ToString("X2")
                    );
                }

                return sb.ToString();
            }
        }

        // =========================================================
        // Paths
        // =========================================================

        private static string GetRegistryPath()
        {
            // The same relative path is used under both the current-user and local-machine hives.
            return
                @"Software\Draritra\ELLEVO Multiview";
        }

        private static string GetProgramDataFile()
        {
            // Shared by all users of the machine, unlike the per-user file below.
            return Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder
                               .CommonApplicationData),
                 CompanyName,
                ProductName,
                "system.dat"
            );
        }

        private static string GetLocalAppDataFile()
        {
            return Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder
                               .LocalApplicationData),
                CompanyName,
                ProductName,
                "cache.dat"
            );
        }
        private static string GetApplicationDirectoryFile()
        {
           // BaseDirectory ends with a separator, so plain concatenation yields a config subfolder
           // next to the executable.
           return AppDomain.CurrentDomain.BaseDirectory + @"config\APP.dat";
        }
        
    }
}
