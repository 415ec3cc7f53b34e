/*
 * Runs a Visual Studio check and prints whether it returned 0. It then hands the command-line
 * arguments to a DiscoveryRunner, which gets an AssemblyReader for each argument from the factory.
 * A ConsoleWriter prints each target's name followed by its indented key=value properties.
 */
using System;
using System.Collections.Generic;
using DiscoveryBase;
using DiscoveryBase.Interfaces;
using IBM.StaticAnalyzer.DiscoveryBase;

namespace DiscoveryExample
{
    // A caller's part in its plainest form: prints the targets that an AssemblyReader finds in each file named.
    public class ConsoleWriter : IWriter
    {
        public void write(List<TargetData> targets)
        {
            foreach (var target in targets)
            {
                Console.WriteLine(target.Name);
                foreach (var property in target.Properties)
                {
                    Console.WriteLine("  " + property.Key + "=" + property.Value);
                }
            }
        }
    }

    public class AssemblyReaderFactory : IReaderFactory
    {
        public IReader getReader(string item)
        {
            return new AssemblyReader(item);
        }
    }

    public class Program
    {
        public static int Main(string[] args)
        {
            IRunner checker = new VSChecker();
            // A result of 0 means found; it is only printed, so discovery runs either way.
            Console.WriteLine("Visual Studio found: " + (checker.run() == 0));

            IRunner runner = new DiscoveryRunner(new ConsoleWriter(), new AssemblyReaderFactory());
            runner.setArgs(args);
            // The runner's result becomes the process exit code.
            return runner.run();
        }
    }
}
