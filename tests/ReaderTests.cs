/*
 * Tests each reader's output through the IReader interface, and the runner that drives readers
 * over its arguments. Readers are built over the fixed-answer providers from the test doubles, so
 * each expected property map follows directly from those answers. Invalid items are checked to
 * produce no targets. Failures inside a solution are checked by reading the shared vs.log, which
 * is why the class joins the "Process" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiscoveryBase.Interfaces;
using IBM.StaticAnalyzer.DiscoveryBase;
using Xunit;

namespace DiscoveryBase.Tests
{
    [Collection("Process")]
    public class ReaderTests
    {
        private static List<TargetData> read(IReader reader)
        {
            return reader.getData();
        }

        /// <summary>
        /// Single throws unless exactly one target is produced, so this also checks the count.
        /// </summary>
        private static Dictionary<string, string> only(IReader reader)
        {
            return read(reader).Single().Properties;
        }

        [Fact]
        public void RunnerWritesEachItemsTargetsInOrderAndSkipsItemsWithoutReader()
        {
            var writer = new ListWriter();
            // The factory gives null for "none", which is how an item with no reader is modelled.
            IRunner runner = new DiscoveryRunner(writer, new Factory(item => item == "none" ? null : new ProjectReader(new Project(item))));
            runner.setArgs(new[] { "first", "none", "second" });

            // Items are handled in argument order, the item without a reader is skipped instead of
            // failing the run, and run still returns 0.
            Assert.Equal(0, runner.run());
            Assert.Equal(new[] { "first", "second" }, writer.Targets.Select(target => target.Name));
        }

        [Fact]
        public void AssemblyReaderTellsAssembliesFromOtherFiles()
        {
            // The library's own assembly is a real assembly, so it must be reported as one, with a
            // framework version of the form vX.Y.Z.
            var assembly = typeof(TargetData).Assembly.Location;
            var properties = only(new AssemblyReader(assembly));
            Assert.Equal("true", properties[DotNetDiscoveryConstants.ASSEMBLY_PROP]);
            Assert.Matches(@"^v\d+\.\d+\.\d+$", properties[DotNetDiscoveryConstants.FRAMEWORK_PROP]);

            var text = Path.Combine(InstallDir.Path, "notes.txt");
            File.WriteAllText(text, "not an assembly");
            // A text file and a path that does not exist both give one target, named by the path,
            // whose only property is assembly=false.
            foreach (var file in new[] { text, text + ".missing.dll" })
            {
                var target = read(new AssemblyReader(file)).Single();
                Assert.Equal(file, target.Name);
                Assert.Equal(new Dictionary<string, string> { { DotNetDiscoveryConstants.ASSEMBLY_PROP, "false" } }, target.Properties);
            }
        }

        [Fact]
        public void ProjectReaderDescribesValidProjectsOnly()
        {
            var target = read(new ProjectReader(new Project("app"))).Single();
            Assert.Equal("app", target.Name);
            // The references value drops the empty entry and ends with a semicolon, the same
            // joining DotNetUtils.convertToString uses.
            Assert.Equal(new Dictionary<string, string>
            {
                { "output", "app.dll" }, { "framework_version", "v4.8" }, { "references", "System;System.Xml;" }, { "sources", "a.cs;b.cs" }
            }, target.Properties);

            // An invalid project gives no target at all, not an empty one.
            Assert.Empty(read(new ProjectReader(new Project("broken") { Valid = false })));
        }

        [Fact]
        public void CppProjectReaderDescribesNativeProjectsAndReadsManagedOnesAsProjects()
        {
            Assert.Equal(new Dictionary<string, string>
            {
                { "project_file", "lib.vcxproj" }, { "compiler_opts", "/TP" }, { "macros", "WIN32;_DEBUG" },
                { "include_paths", "inc" }, { "sources", "a.cs;b.cs" }, { "vs_version", "14.0" }
            }, only(new CppProjectReader(new Project("lib"))));

            // When isManaged is true, the C++ reader gives exactly the properties that
            // ProjectReader gives for the same project.
            Assert.Equal(only(new ProjectReader(new Project("clr"))), only(new CppProjectReader(new Project("clr") { Managed = true })));
        }

        [Fact]
        public void WebSiteReaderGivesOutputAndReferencesOfValidSitesOnly()
        {
            // A web site gives only output and references, without framework version or sources.
            Assert.Equal(new Dictionary<string, string> { { "output", "site.dll" }, { "references", "System;System.Xml;" } },
                only(new WebSiteReader(new Project("site"))));

            Assert.Empty(read(new WebSiteReader(new Project("site") { Valid = false })));
        }

        [Fact]
        public void SolutionReaderReadsProjectsThenWebSitesAndLogsThoseThatFail()
        {
            var solution = new Solution();
            solution.Projects.AddRange(new[] { "nested", "broken", "app" });
            solution.WebSites.Add("site");
            var nested = new Solution();
            nested.Projects.AddRange(new[] { "inner1", "inner2" });

            // Declared as null first so that the lambda can capture the variable and reach the
            // factory it is assigned to, which lets the nested solution reuse it.
            IReaderFactory factory = null;
            factory = new Factory(item =>
            {
                switch (item)
                {
                    case "nested": return new SolutionReader(nested, factory);
                    case "broken": throw new InvalidOperationException("cannot open broken");
                    case "site": return new WebSiteReader(new Project(item));
                    default: return new ProjectReader(new Project(item));
                }
            });

            var targets = read(new SolutionReader(solution, factory));

            // Projects come before web sites. The broken project throws from the factory and is
            // skipped, and reading carries on with app.
            Assert.Equal(new[] { "inner1", "app", "site" }, targets.Select(target => target.Name));
            // The thrown exception's message is logged at ERROR level in vs.log.
            Assert.Contains("ERROR: cannot open broken", InstallDir.readLog());
        }
    }
}
