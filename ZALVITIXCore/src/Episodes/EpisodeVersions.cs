/*
 * Decides whether an episode file's format version string can be read by comparing it with
 * CurrentFormatVersion. Only an exact match or the same major number counts as compatible.
 */
using System;

namespace ZALVITIX.Core.Episodes
{
    public static class EpisodeVersions
    {
        public const string CurrentFormatVersion = "2.2";

        public enum VersionComparison
        {
            Equal,
            EqualMajor,
            TooOld,
            TooNew
        }

        public static bool IsVersionCompatible(string formatVersion)
        {
            VersionComparison comparison = CompareToCurrentVersion(formatVersion);
            return comparison == VersionComparison.Equal || comparison == VersionComparison.EqualMajor;
        }

        public static VersionComparison CompareToCurrentVersion(string formatVersion)
        {
            // Stays TooOld when either string fails to parse, including null, so an unreadable
            // version is rejected just like an old one.
            VersionComparison comp = VersionComparison.TooOld;

            if (Version.TryParse(CurrentFormatVersion, out Version currentVersion)
                && Version.TryParse(formatVersion, out Version newVersion))
            {
                // Version equality includes build and revision. So "2.2.0" is not equal to "2.2"
                // and is classed EqualMajor, as is "2.0", while "3.0" is TooNew and "1.9" is
                // TooOld.
                if (newVersion == currentVersion)
                {
                    comp = VersionComparison.Equal;
                }
                else if (newVersion.Major == currentVersion.Major)
                {
                    comp = VersionComparison.EqualMajor;
                }
                else if (newVersion > currentVersion)
                {
                    comp = VersionComparison.TooNew;
                }
                else
                {
                    comp = VersionComparison.TooOld;
                }
            }

            return comp;
        }
    }
}
