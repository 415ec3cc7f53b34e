/*
 * Provides test doubles for the discovery library. A writer collects targets in a list, a factory
 * defers reader creation to a lambda, and providers give fixed answers for projects and solutions.
 * An xUnit collection fixture points APPSCAN_INSTALL_DIR at a fresh temporary folder before the
 * "Process" tests run, and deletes that folder afterwards. A helper reads the log file written
 * under it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IBM.StaticAnalyzer.DiscoveryBase;
using Xunit;

namespace DiscoveryBase.Tests
{
    // What the calling discovery program hands in: a writer, a factory and providers.
    public class ListWriter : IWriter
    {
        /// <summary>
        /// Accumulates across write calls, so targets from every call stay here in call order.
        /// </summary>
        public List<TargetData> Targets = new List<TargetData>();

        public void write(List<TargetData> targets)
        {
            Targets.AddRange(targets);
        }
    }

    public class Factory : IReaderFactory
    {
        private Func<string, IReader> m_reader;

        public Factory(Func<string, IReader> reader)
        {
            m_reader = reader;
        }

        public IReader getReader(string item)
        {
            // The lambda may return null or throw, and either goes straight to the caller; tests
            // use this to model items with no reader and items that fail.
            return m_reader(item);
        }
    }

    public class Project : ICppProjectProvider
    {
        public string Name;
        public bool Valid = true;
        public bool Managed;

        public Project(string name)
        {
            Name = name;
        }

        public string getName() { return Name; }
        public string getOutput() { return Name + ".dll"; }
        public string getFrameworkVersion() { return "v4.8"; }
        /// <summary>
        /// The empty entry lets tests check that joined references leave out empty names.
        /// </summary>
        public List<string> getReferences() { return new List<string> { "System", "", "System.Xml" }; }
        public string getSources() { return "a.cs;b.cs"; }
        public bool isValidProject() { return Valid; }
        public string getProjectFile() { return Name + ".vcxproj"; }
        public string getCompilerOptions() { return "/TP"; }
        public string getMacros() { return "WIN32;_DEBUG"; }
        public string getIncludePaths() { return "inc"; }
        public string getVisualStudioVersion() { return "14.0"; }
        public bool isManaged() { return Managed; }
    }

    public class Solution : ISolutionProvider
    {
        public List<string> Projects = new List<string>();
        public List<string> WebSites = new List<string>();

        public List<string> getProjects() { return Projects; }
        public List<string> getWebSites() { return WebSites; }
        public string getVersion() { return "12.00"; }
    }

    // LogManager and the environment are process-wide: the tests that touch them share one collection,
    // which runs serially, and the log goes to a temporary install folder set before anything logs.
    [CollectionDefinition("Process")]
    public class Process : ICollectionFixture<InstallDir>
    {
    }

    public class InstallDir : IDisposable
    {
        /// <summary>
        /// Static, so one GUID-named folder serves the whole test process and stays apart from logs
        /// of earlier runs.
        /// </summary>
        public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());

        public InstallDir()
        {
            Environment.SetEnvironmentVariable("APPSCAN_INSTALL_DIR", Path);
        }

        public void Dispose()
        {
            // Recursive delete also removes the logs subfolder and files that tests write there,
            // such as notes.txt.
            Directory.Delete(Path, true);
        }

        public static string readLog()
        {
            // FileShare.ReadWrite lets the log be read while the logger still has it open for
            // writing; a stricter share mode could fail with a sharing violation.
            using (var stream = new FileStream(System.IO.Path.Combine(Path, "logs", "vs.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
