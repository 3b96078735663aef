using System;

namespace Evrolor.Common
{
    public static class VersionUtil
    {
        /// <summary>
        /// "Major.Minor.Build" of a version, e.g. 4.2.17 for 4.2.17.3.
        /// </summary>
        public static string GetVersionMajorMinorBuild(Version version)
        {
            return version.Major + "." + version.Minor + "." + version.Build;
        }
    }
}
