/*
 * Turns a map of C++ compiler setting names to values into a list of command-line switches. Each
 * recognized setting goes through its own converter; additional options are split on whitespace
 * and stripped of $(NOINHERIT); and a set merges everything, so repeated switches appear once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IBM.StaticAnalyzer.DiscoveryBase
{
    /// <summary>
    /// Inheriting the constants lets the case labels use their names unqualified.
    /// </summary>
    public class VSCompilerOptionsMapping : VSCompilerConstants
    {
        /// <summary>
        /// Unrecognized keys are ignored. A converter that finds no switch adds the empty string,
        /// which the set keeps once, and the order of the result is not guaranteed. Example:
        /// CompileAs=compileAsC with AdditionalOptions="/W4 /W4" gives "/TC" and "/W4".
        /// </summary>
        public static List<string> getOptionsString(Dictionary<string, string> options)
        {
            HashSet<string> optionsSet = new HashSet<string>();
            foreach (var option in options.Keys)
            {
                switch (option)
                {
                    case COMPILE_AS:
                        optionsSet.Add(getCompileAsOpt(options[option]));
                        break;
                    case STRUCT_MEMBER_ALIGNMENT:
                        optionsSet.Add(getStructMemberAlignment(options[option]));
                        break;
                    case FORCE_CONFORMANCE_IN_FOR_LOOP_SCOPE:
                        optionsSet.Add(getForceConformanceInForLoopScope(options[option]));
                        break;
                    case DEFAULT_CHAR_IS_UNSIGNED:
                        optionsSet.Add(getDefaultCharIsUnsigned(options[option]));
                        break;
                    case FORCED_INCLUDE_FILES:
                        optionsSet.Add(getForceIncludeFiles(options[option]));
                        break;
                    case ADDITIONAL_OPTIONS:
                        var additionalOptions = getAdditionalOptions(options[option]);
                        // Only exact, case-sensitive matches are removed.
                        additionalOptions.RemoveAll(delegate(string value)
                        {
                            return value.Equals(NO_INHERIT);
                        });

                        optionsSet.UnionWith(additionalOptions);
                        break;
                }
            }

            return optionsSet.ToList();
        }

        private static string getCompileAsOpt(string value)
        {
            switch (value)
            {
                case COMPILE_AS_C:
                    return OPT_TC;
                case COMPILE_AS_CPP:
                    return OPT_TP;
                case COMPILE_AS_DEFAULT:
                default:
                    break;
            }

            return String.Empty;
        }

        private static string getStructMemberAlignment(string value)
        {
            switch (value)
            {
                case ALIGN_SINGLE_BYTE:
                case ONE_BYTE:
                    return OPT_ZP1;
                case ALIGN_TWO_BYTES:
                case TWO_BYTES:
                    return OPT_ZP2;
                case ALIGN_FOUR_BYTES:
                case FOUR_BYTES:
                    return OPT_ZP4;
                case ALIGN_EIGHT_BYTES:
                case EIGHT_BYTES:
                    return OPT_ZP8;
                case ALIGN_SIXTEEN_BYTES:
                case SIXTEEN_BYTES:
                    return OPT_ZP16;
                case ALIGN_NOT_SET:
                case DEFAULT:
                default:
                    break;
            }

            return String.Empty;
        }

        private static string getForceConformanceInForLoopScope(string value)
        {
            // Only the exact string "False" yields the switch; "false" or any other value yields
            // the empty string.
            if (!value.Equals(bool.FalseString))
            {
                return String.Empty;
            }

            return ZC_FOR_SCOPE;
        }

        private static string getDefaultCharIsUnsigned(string value)
        {
            // Likewise, only the exact string "True" yields /J.
            if (!value.Equals(bool.TrueString))
            {
                return String.Empty;
            }

            return OPT_J;
        }

        private static string getForceIncludeFiles(string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                // E.g. "pch.h" becomes "/FI pch.h"; the value is used whole, so several files stay
                // in one switch.
                return OPT_FI + value;
            }

            return String.Empty;
        }

        private static List<string> getAdditionalOptions(string value)
        {
            // Split() with no arguments splits on any whitespace and keeps empty pieces, so "/W4
            // /O2" with two spaces gives "/W4", "" and "/O2".
            return value.Split().ToList();
        }
    }
}
