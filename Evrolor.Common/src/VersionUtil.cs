using System;

namespace Evrolor.Common
{
    public static class VersionUtil
    {
        /// <summary>
        /// "Major.Minor.Build" of a version, e.g. 4.2.17 for 4.2.17.3.
        /// </summary>
        public static string GetVersionMajorMinorBuild(this Version version)
        {
            return version.Major + "." + version.Minor + "." + version.Build;
        }

        /// <summary>
        /// Whether the version text (a stored global parameter such as "4.3.0") is a later version
        /// than the given one. A blank or unreadable text is never later.
        /// </summary>
        public static bool IsVersionLarger(this string version, Version other)
        {
            Version parsed;
            if (string.IsNullOrWhiteSpace(version) || !Version.TryParse(version.Trim(), out parsed))
            {
                return false;
            }
            return parsed > other;
        }
    }
}
