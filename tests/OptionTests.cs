using System;
using System.Collections.Generic;
using System.Linq;
using IBM.StaticAnalyzer.DiscoveryBase;
using Xunit;

namespace DiscoveryBase.Tests
{
    public class OptionTests
    {
        [Fact]
        public void CompilerSettingsMapToClOptions()
        {
            var options = VSCompilerOptionsMapping.getOptionsString(new Dictionary<string, string>
            {
                { "CompileAs", "compileAsC" },
                { "StructMemberAlignment", "8Bytes" },
                { "ForceConformanceInForLoopScope", "False" },
                { "DefaultCharIsUnsigned", "True" },
                { "ForceDIncludeFiles", "stdafx.h" },
                { "AdditionalOptions", "/bigobj $(NOINHERIT) /Zm200" },
            });

            Assert.Equal(new[] { "/FI stdafx.h", "/J", "/TC", "/ZcForScope-", "/Zm200", "/Zp8", "/bigobj" },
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
                { "ForceDIncludeFiles", "" },
                { "WarningLevel", "Level4" },
            });

            Assert.All(options, option => Assert.Equal(String.Empty, option));
        }

        [Fact]
        public void PlatformToolsetGivesItsVisualStudioVersion()
        {
            Assert.Equal("14.0", CPPUtils.getVersionFromPlatformToolset("v140"));
            Assert.Equal("12.0", CPPUtils.getVersionFromPlatformToolset("120"));
            Assert.Equal("14.1", CPPUtils.getVersionFromPlatformToolset("v141_xp"));
            foreach (var toolset in new[] { null, "", "vabc" })
            {
                Assert.Null(CPPUtils.getVersionFromPlatformToolset(toolset));
            }
        }
    }
}
