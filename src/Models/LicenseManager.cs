/*
 * Tracks activation and a three-day trial through marker files in the user's roaming application
 * data folder. Any existing license file counts as activation, and the first trial check records
 * the start time.
 */
using System;
using System.IO;

namespace SocketQ.Models
{
    public static class LicenseManager
    {
        private static readonly string AppFolder =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "SocketQ");

        private static readonly string LicenseFile =
            Path.Combine(AppFolder, "license.key");

        private static readonly string TrialFile =
            Path.Combine(AppFolder, "trial.dat");

        public static bool IsActivated()
        {
            return File.Exists(LicenseFile);
        }

        public static void Activate()
        {
            Directory.CreateDirectory(AppFolder);
            File.WriteAllText(LicenseFile, "ACTIVATED");
        }

        public static bool IsTrialExpired()
        {
            if (IsActivated())
                return false;

            Directory.CreateDirectory(AppFolder);

            if (!File.Exists(TrialFile))
            {
                // The round-trip format keeps the offset, so the later Parse restores the same
                // instant.
                File.WriteAllText(TrialFile, DateTime.Now.ToString("O"));
                return false;
            }

            DateTime startDate =
                DateTime.Parse(File.ReadAllText(TrialFile));

            // A trial started at 09:00 on day one turns expired just after 09:00 three days later.
            return DateTime.Now > startDate.AddDays(3);
        }
    }
}
