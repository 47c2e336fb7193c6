/*
 * Holds the API version as a major and minor number and parses client version strings such as
 * "1.0" into those parts, giving 0 when a part is missing or not an integer. The comparison
 * methods check a parsed pair against the held version. GetRewardsRequest sends VersionNumber, and
 * Bonus.GetValidTypesForVersion parses a string with the two getters.
 */
using System;

namespace ElmeVik.ApiService
{
    internal static class Version
    {
        /// <summary>
        /// Major and Minor are formatted into VersionNumber, and every comparison below is measured
        /// against them.
        /// </summary>
        private static int Major = 1;
        private static int Minor = 0;

        /// <summary>
        /// With Major 1 and Minor 0 this yields "1.0".
        /// </summary>
        public static string VersionNumber {
            get {
                return string.Format("{0}.{1}", Major, Minor);
            }
        }

        /// <summary>
        /// Uses the text before the first dot: "2.5" gives 2 and "2" gives 2, while "x.5", null or
        /// blank gives 0.
        /// </summary>
        public static int GetMajorVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return 0;
            }

            var numbs = version.Split('.');
            if (numbs.Length < 1)
            {
                return 0;
            }

            int major = 0;
            if (int.TryParse(numbs[0], out major))
            {
                return major;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the text between the first and second dot: "1.2.3" gives 2, while "1" has no second
        /// part and gives 0.
        /// </summary>
        public static int GetMinorVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return 0;
            }

            var numbs = version.Split('.');
            if (numbs.Length < 2)
            {
                return 0;
            }

            int minor = 0;
            if (int.TryParse(numbs[1], out minor))
            {
                return minor;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// True only when both parts equal Major and Minor.
        /// </summary>
        public static bool IsVersion(int major, int minor)
        {
            if (major == Major && minor == Minor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Major is compared first and minor only on a tie: against 1.0, (2,0) and (1,1) are
        /// greater, but (0,9) is not.
        /// </summary>
        public static bool IsGreaterThanVersion(int major, int minor)
        {
            if (major > Major)
            {
                return true;
            }

            if (major == Major && minor > Minor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like IsGreaterThanVersion, but an equal pair also passes, so (1,0) is at least 1.0.
        /// </summary>
        public static bool IsAtLeastVersion(int major, int minor)
        {
            if (major > Major)
            {
                return true;
            }

            if (major == Major && minor >= Minor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A lower major wins whatever the minor, so (0,9) is less than 1.0.
        /// </summary>
        public static bool IsLessThanVersion(int major, int minor)
        {
            if (major < Major)
            {
                return true;
            }

            if (major == Major && minor < Minor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// As IsLessThanVersion, but also true for an equal pair.
        /// </summary>
        public static bool IsAtMostVersion(int major, int minor)
        {
            if (major < Major)
            {
                return true;
            }

            if (major == Major && minor <= Minor)
            {
                return true;
            }

            return false;
        }
    }
}
