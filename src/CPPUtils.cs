/*
 * Turns a platform toolset name into a dotted version string, returning null when the result does
 * not parse as a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IBM.StaticAnalyzer.DiscoveryBase
{
    public class CPPUtils
    {
        public static string getVersionFromPlatformToolset(string toolset)
        {
            // will take the form of vxxx or xxx
            if (toolset != null && !toolset.Equals(String.Empty))
            {
                if (toolset.ToLower().StartsWith("v"))
                {
                    toolset = toolset.Remove(0, 1);
                }

                if (toolset.Length > 3)
                {
                    toolset = toolset.Substring(0, 3);
                }

                // Example: "v141_xp" loses its "v", is cut to "141" and gets a dot before its last
                // digit, giving "14.1"; null or empty input skips this block and fails the parse
                // below.
                toolset = toolset.Insert(toolset.Length - 1, ".");
            }

            double version;
            if (double.TryParse(toolset, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out version))
            {
                return toolset;
            }

            return null;
        }

    }
}
