/*
 * Contracts behind the readers: project and solution providers supply the values readers store,
 * the C++ extension adds native build data and the isManaged switch, and the factory picks a
 * reader per item, with callers skipping items for which it returns null.
 */
using System.Collections.Generic;

namespace IBM.StaticAnalyzer.DiscoveryBase
{
    public interface ICppProjectProvider : IProjectProvider
    {
        string getProjectFile();
        string getCompilerOptions();
        string getMacros();
        string getIncludePaths();
        string getVisualStudioVersion();
        bool isManaged();
    }

    public interface ILoader
    {
        void load();
    }

    public interface IProjectProvider
    {
        string getName();
        string getOutput();
        string getFrameworkVersion();
        List<string> getReferences();
        string getSources();
        bool isValidProject();
    }

    public interface IReaderFactory
    {
        IReader getReader(string item);
    }

    public interface ISolutionProvider
    {
        List<string> getProjects();
        List<string> getWebSites();
        string getVersion();
    }
}
