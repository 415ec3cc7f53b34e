/*
 * Helpers for joining string lists and for reading two environment variables: one naming the
 * install directory, from which the logs directory is derived, and one holding option text that is
 * searched for a debug flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IBM.StaticAnalyzer.DiscoveryBase
{
    public class DotNetUtils
    {
        private static string APPSCAN_INSTALL_DIR = "APPSCAN_INSTALL_DIR";
        private static string APPSCAN_OPTS = "APPSCAN_OPTS";
        private static string DEBUG_OPT = "-DDEBUG";
        private static string LOGS = "logs";
        private static string SPACE = " ";

        public static string convertToString(List<string> list)
        {
            return convertToDelimitedString(list, DotNetDiscoveryConstants.SPLITTER);
        }

        public static string convertToSpaceDelimitedString(List<string> list)
        {
            return convertToDelimitedString(list, SPACE);
        }

        /// <summary>
        /// Skips null and empty entries and puts the delimiter after every kept entry, e.g. ["a",
        /// "", "b"] with ";" gives "a;b;"; an empty list gives the empty string.
        /// </summary>
        public static string convertToDelimitedString(List<string> list, string delimiter)
        {
            var joined = String.Empty;
            foreach (var entry in list)
            {
                if (!String.IsNullOrEmpty(entry))
                {
                    joined += (entry + delimiter);
                }
            }

            return joined;
        }

        public static string getInstallDir()
        {
            var installDir = Environment.GetEnvironmentVariable(APPSCAN_INSTALL_DIR);
            if (installDir == null)
            {
                try
                {
                    // Goes two levels up from the entry assembly: for C:\tool\bin\run.exe the
                    // first call gives C:\tool\bin and the second gives C:\tool. Any failure falls
                    // back to the empty string, and getLogsDir then returns the relative path
                    // "logs".
                    installDir = Directory.GetParent(Assembly.GetEntryAssembly().Location).FullName;
                    installDir = Directory.GetParent(installDir).FullName;
                }
                catch (Exception)
                {
                    installDir = String.Empty;
                }
            }
            return installDir;
        }

        public static string getLogsDir()
        {
            return Path.Combine(getInstallDir(), LOGS);
        }

        public static bool isDebug()
        {
            // This is a substring match, so the flag also matches when it is part of a longer
            // option.
            return getAppScanOpts().Contains(DEBUG_OPT);
        }

        public static string getAppScanOpts()
        {
            var appscanOpts = Environment.GetEnvironmentVariable(APPSCAN_OPTS);
            if (appscanOpts != null)
            {
                return appscanOpts;
            }

            return String.Empty;
        }
    }
}
