/*
 * Checks the static mapping from compiler setting names to command-line switches, and the
 * conversion of platform toolset names to version strings. Each test calls a static method with
 * fixed input and compares the result. The toolset test also changes the thread culture and
 * restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using IBM.StaticAnalyzer.DiscoveryBase;
using Xunit;

namespace DiscoveryBase.Tests
{
    public class OptionTests
    {
        [Fact]
        public void CompilerSettingsMapToClOptions()
        {
            // Each recognised setting yields one switch. AdditionalOptions is split on spaces and
            // $(NOINHERIT) is dropped, which leaves /bigobj and /Zm200.
            var options = VSCompilerOptionsMapping.getOptionsString(new Dictionary<string, string>
            {
                { "CompileAs", "compileAsC" },
                { "StructMemberAlignment", "8Bytes" },
                { "ForceConformanceInForLoopScope", "False" },
                { "DefaultCharIsUnsigned", "True" },
                { "ForcedIncludeFiles", "stdafx.h" },
                { "AdditionalOptions", "/bigobj $(NOINHERIT) /Zm200" },
            });

            // Ordinal sorting makes the check independent of the order in which options are
            // returned.
            Assert.Equal(new[] { "/FI stdafx.h", "/J", "/TC", "/Zc:forScope-", "/Zm200", "/Zp8", "/bigobj" },
                options.OrderBy(option => option, StringComparer.Ordinal));
        }

        [Fact]
        public void DefaultSettingsAndUnknownKeysAddNoOption()
        {
            var options = VSCompilerOptionsMapping.getOptionsString(new Dictionary<string, string>
            {
                { "CompileAs", "compileAsDefault" },
                { "StructMemberAlignment", "Default" },
                { "ForceConformanceInForLoopScope", "True" },
                { "DefaultCharIsUnsigned", "False" },
                { "ForcedIncludeFiles", "" },
                { "WarningLevel", "Level4" },
            });

            // Default values and unknown keys such as WarningLevel may still leave entries in the
            // result, but each must be empty.
            Assert.All(options, option => Assert.Equal(String.Empty, option));
        }

        [Fact]
        public void PlatformToolsetGivesItsVisualStudioVersion()
        {
            // The leading v is optional and a suffix after an underscore is ignored: v141_xp gives
            // 14.1, the last digit set after a dot.
            Assert.Equal("14.0", CPPUtils.getVersionFromPlatformToolset("v140"));
            Assert.Equal("12.0", CPPUtils.getVersionFromPlatformToolset("120"));
            Assert.Equal("14.1", CPPUtils.getVersionFromPlatformToolset("v141_xp"));
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // fr-FR uses a comma as decimal separator, so this checks that the result still
                // uses a dot, giving 14.2 rather than 14,2.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                Assert.Equal("14.2", CPPUtils.getVersionFromPlatformToolset("v142"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Null, empty and non-numeric toolsets all give null instead of throwing.
            foreach (var toolset in new[] { null, "", "vabc" })
            {
                Assert.Null(CPPUtils.getVersionFromPlatformToolset(toolset));
            }
        }
    }
}
