/*
 * Turns input items into target data: the runner asks a factory for a reader per item and hands
 * that reader's list to a writer, skipping items that get no reader. Readers share a base that
 * collects TargetData entries, which a subclass read method fills and getData fetches lazily. The
 * solution reader sends each of its projects and web sites back through the factory.
 */
using System;
using System.Collections.Generic;
using DiscoveryBase.Interfaces;
using IBM.StaticAnalyzer.DiscoveryBase.Logging;

namespace IBM.StaticAnalyzer.DiscoveryBase
{
    public class DiscoveryRunner : IRunner
    {
        private IWriter m_writer;
        private IReaderFactory m_factory;
        private string[] m_items;

        public DiscoveryRunner(IWriter writer, IReaderFactory factory)
        {
            m_writer = writer;
            m_factory = factory;

            // Starts empty so that calling run before setArgs writes nothing yet still shuts
            // logging down.
            m_items = new string[0];
        }

        int IRunner.run()
        {
            foreach (var item in m_items)
            {
                var reader = m_factory.getReader(item);
                if (reader != null)
                {
                    m_writer.write(reader.getData());
                }
            }
            // Runs once every item is written, disposing each registered logger.
            LogManager.Instance.shutdown();

            return 0;
        }

        void IRunner.setArgs(string[] args)
        {
            // The array is kept as given; it must not be null, because run iterates over it.
            m_items = args;
        }
    }

    /// <summary>
    /// Subclasses fill the list by calling addData from read; IReader.read appends without
    /// clearing, so reading twice yields duplicate entries.
    /// </summary>
    public abstract class AbstractReader : IReader
    {
        private List<TargetData> m_data = null;

        protected AbstractReader()
        {
            m_data = new List<TargetData>();
        }

        protected abstract void read();

        void IReader.read()
        {
            read();
        }

        List<TargetData> IReader.getData()
        {
            // Lazy read: only an empty list triggers it, so a reader that adds nothing reads again
            // on every getData call.
            if (m_data.Count == 0)
            {
                read();
            }

            return m_data;
        }

        protected void addData(TargetData data)
        {
            m_data.Add(data);
        }

    }

    /// <summary>
    /// Produces one target named by the file path, with "assembly" set to "true" plus a framework
    /// version when the assembly name can be read, otherwise "false".
    /// </summary>
    public class AssemblyReader : AbstractReader
    {
        private string m_assembly;

        public AssemblyReader(string assembly)
        {
            m_assembly = assembly;
        }

        protected override void read()
        {
            TargetData target = new TargetData(m_assembly);
            if (loadAssembly() == 0)
            {
                target.addProperty(DotNetDiscoveryConstants.ASSEMBLY_PROP, "true");
                target.addProperty(DotNetDiscoveryConstants.FRAMEWORK_PROP, getVersion());
            }
            else
            {
                target.addProperty(DotNetDiscoveryConstants.ASSEMBLY_PROP, "false");
            }

            addData(target);
        }

        /// <summary>
        /// Reads only the assembly name from the file; returns 0 on success, -1 for a missing file,
        /// -2 for a bad image format and -3 for an IndexOutOfRangeException, while other exceptions
        /// propagate to the caller.
        /// </summary>
        private int loadAssembly()
        {
            try
            {
                System.Reflection.AssemblyName.GetAssemblyName(m_assembly);
            }
            catch (System.IO.FileNotFoundException)
            {
                return -1;
            }
            catch (System.BadImageFormatException)
            {
                return -2;
            }
            catch (IndexOutOfRangeException)
            {
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Loads the assembly into the process and returns its ImageRuntimeVersion; any failure
        /// leaves the empty string, which read then stores as the framework value.
        /// </summary>
        private string getVersion()
        {
            string version = String.Empty;

            try
            {
                version = System.Reflection.Assembly.LoadFrom(m_assembly).ImageRuntimeVersion;
            }
            catch (Exception)
            {
            }

            return version;
        }

    }

    /// <summary>
    /// Managed projects take the ProjectReader path; native ones get a target holding the project
    /// file, compiler options, macros, include paths, sources and Visual Studio version. The
    /// provider is kept here with its C++ type while the base class holds the same object as
    /// IProjectProvider.
    /// </summary>
    public class CppProjectReader : ProjectReader
    {
        private ICppProjectProvider m_provider;

        public CppProjectReader(ICppProjectProvider provider) : base(provider)
        {
            m_provider = provider;
        }

        protected override void read()
        {
            if (m_provider.isManaged())
            {
                base.read();
                return;
            }

            TargetData target = new TargetData(m_provider.getName());
            target.addProperty(DotNetDiscoveryConstants.PROJECT_FILE_PROP, m_provider.getProjectFile());
            target.addProperty(DotNetDiscoveryConstants.COMPILER_OPTS_PROP, m_provider.getCompilerOptions());
            target.addProperty(DotNetDiscoveryConstants.MACROS_PROP, m_provider.getMacros());
            target.addProperty(DotNetDiscoveryConstants.INCLUDES_PROP, m_provider.getIncludePaths());
            target.addProperty(DotNetDiscoveryConstants.SOURCES_PROP, m_provider.getSources());
            target.addProperty(DotNetDiscoveryConstants.VS_VERSION_PROP, m_provider.getVisualStudioVersion());

            addData(target);
        }

    }

    /// <summary>
    /// An invalid project adds no target, so getData returns an empty list and reads again on each
    /// call.
    /// </summary>
    public class ProjectReader : AbstractReader
    {
        private IProjectProvider m_provider;

        public ProjectReader(IProjectProvider provider)
        {
            m_provider = provider;
        }

        protected override void read()
        {
            if (m_provider.isValidProject())
            {
                TargetData target = new TargetData(m_provider.getName());
                target.addProperty(DotNetDiscoveryConstants.OUTPUT_PROP, m_provider.getOutput());
                target.addProperty(DotNetDiscoveryConstants.FRAMEWORK_PROP, m_provider.getFrameworkVersion());
                // References are joined with ";" and each one is followed by the delimiter, e.g.
                // "a;b;".
                target.addProperty(DotNetDiscoveryConstants.REFERENCES_PROP, DotNetUtils.convertToString(m_provider.getReferences()));
                target.addProperty(DotNetDiscoveryConstants.SOURCES_PROP, m_provider.getSources());

                addData(target);
            }
        }

    }

    public class SolutionReader : AbstractReader
    {
        private ISolutionProvider m_provider;
        private IReaderFactory m_factory;

        public SolutionReader(ISolutionProvider provider, IReaderFactory factory)
        {
            m_provider = provider;
            m_factory = factory;
        }

        /// <summary>
        /// Projects are read before web sites, so their targets come first in the list.
        /// </summary>
        protected override void read()
        {
            readProjects(m_provider.getProjects());
            readProjects(m_provider.getWebSites());
        }

        private void readProjects(List<string> projects)
        {
            foreach (var project in projects)
            {
                try
                {
                    // Each entry is dispatched by the same factory rules as a top-level item; a
                    // null reader means the entry is skipped.
                    IReader reader = m_factory.getReader(project);
                    if (reader != null)
                    {
                        // After this explicit read, getData finds data and does not read again; if
                        // read added nothing, the getData check triggers a second read. Only the
                        // first target of each sub-reader is kept.
                        reader.read();
                        if (reader.getData().Count > 0)
                        {
                            addData(reader.getData()[0]);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing entry is logged with the exception's own message only, and the
                    // loop goes on to the next entry.
                    LogManager.Instance.log(new Message(MessageType.ERROR, e.Message));
                }
            }
        }

    }

    /// <summary>
    /// Like ProjectReader, but records only output and references, without framework version or
    /// sources.
    /// </summary>
    public class WebSiteReader : AbstractReader
    {
        private IProjectProvider m_provider;

        public WebSiteReader(IProjectProvider provider)
        {
            m_provider = provider;
        }

        protected override void read()
        {
            if (m_provider.isValidProject())
            {
                TargetData target = new TargetData(m_provider.getName());
                target.addProperty(DotNetDiscoveryConstants.OUTPUT_PROP, m_provider.getOutput());
                target.addProperty(DotNetDiscoveryConstants.REFERENCES_PROP, DotNetUtils.convertToString(m_provider.getReferences()));

                addData(target);
            }
        }

    }
}
