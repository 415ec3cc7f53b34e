/*
 * Tests process-wide services: the registry probe behind VSChecker, LogManager writing vs.log
 * under the install folder and forwarding to registered loggers, and DotNetUtils helpers driven by
 * environment variables. The class sits in the "Process" collection, so the fixture's temporary
 * install folder is in place and these tests never run alongside others that change the same
 * global state. Registry keys and environment variables the tests change are put back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiscoveryBase.Interfaces;
using IBM.StaticAnalyzer.DiscoveryBase;
using IBM.StaticAnalyzer.DiscoveryBase.Logging;
using Microsoft.Win32;
using Xunit;

namespace DiscoveryBase.Tests
{
    [Collection("Process")]
    public class PlatformTests
    {
        /// <summary>
        /// Records only each message's text, plus the exception's own message when one is given, so
        /// assertions see exactly what LogManager passes on.
        /// </summary>
        private class ListLogger : IBM.StaticAnalyzer.DiscoveryBase.Interfaces.ILogger
        {
            public List<string> Lines = new List<string>();
            public bool Disposed;

            public void log(Message message) { Lines.Add(message.MessageText); }
            public void log(Message message, Exception e) { Lines.Add(message.MessageText + " " + e.Message); }
            public void Dispose() { Disposed = true; }
        }

        [Fact]
        public void VSCheckerFindsAServicingKeyOfAKnownVersionUnderEitherPath()
        {
            IRunner checker = new VSChecker();
            // The test assumes no known servicing key exists on the machine at the start; -1 means
            // none found.
            Assert.Equal(-1, checker.run());

            // Maps each key to the result expected when only that key exists: 14.0 and 10.0 count
            // under either the plain or the Wow6432Node path, 9.0 does not.
            var found = new Dictionary<string, int>
            {
                { "SOFTWARE\\Microsoft\\DevDiv\\VS\\Servicing\\14.0", 0 },
                { "SOFTWARE\\Wow6432Node\\Microsoft\\DevDiv\\VS\\Servicing\\10.0", 0 },
                { "SOFTWARE\\Microsoft\\DevDiv\\VS\\Servicing\\9.0", -1 },
            };
            foreach (var key in found.Keys)
            {
                // the test removes the keys it creates, from the first that was missing
                var parts = key.Split('\\');
                // For key A\B\C the candidates are A, A\B and A\B\C; the first that cannot be
                // opened is the top of what CreateSubKey adds. First throws if the whole key
                // already exists.
                var created = Enumerable.Range(1, parts.Length).Select(count => String.Join("\\", parts, 0, count))
                    .First(path => Registry.LocalMachine.OpenSubKey(path) == null);
                Registry.LocalMachine.CreateSubKey(key).Close();
                try
                {
                    Assert.Equal(found[key], checker.run());
                }
                finally
                {
                    // Deleting from that top removes every level the test created and nothing that
                    // was there before.
                    Registry.LocalMachine.DeleteSubKeyTree(created);
                }
            }
            // With all test keys removed, the probe is back to not found.
            Assert.Equal(-1, checker.run());
        }

        [Fact]
        public void LogManagerWritesMessagesToVsLogAndToRegisteredLoggers()
        {
            var logger = new ListLogger();
            LogManager.Instance.registerLogger(logger);
            LogManager.Instance.log(new Message(MessageType.WARNING, "first message"));
            LogManager.Instance.log(new Message(MessageType.ERROR, "failed:"),
                new StaticAnalyzerException("outer cause", new IOException("inner cause")));
            // Unregistering disposes the logger and stops forwarding, so the INFO message reaches
            // only the file.
            LogManager.Instance.unregisterLogger(logger);
            LogManager.Instance.log(new Message(MessageType.INFO, "after unregistering"));

            // Registered loggers get the message text plus the outer exception's message; the
            // inner cause does not reach them.
            Assert.Equal(new[] { "first message", "failed: outer cause" }, logger.Lines);
            Assert.True(logger.Disposed);

            var log = InstallDir.readLog();
            var start = log.IndexOf("**********START LOG SESSION");
            // The session header must come before the first message; passing the whole log as the
            // failure message shows its content when this fails.
            Assert.True(start >= 0 && start < log.IndexOf("WARNING: first message"), log);
            // In the file, the inner exception's message follows on the next line.
            Assert.Contains("ERROR: failed: outer cause" + Environment.NewLine + "inner cause", log);
            Assert.Contains("INFO: after unregistering", log);

            LogManager.Instance.shutdown();
            // shutdown writes the closing footer, so the log is read again, because the earlier
            // copy was taken before it.
            Assert.EndsWith("**********END LOG SESSION**********" + Environment.NewLine, InstallDir.readLog());
        }

        [Fact]
        public void DotNetUtilsJoinsListsAndFollowsTheEnvironment()
        {
            var list = new List<string> { "a", "", null, "b" };
            // Empty and null items are skipped, and each kept item is followed by a semicolon or a
            // space.
            Assert.Equal("a;b;", DotNetUtils.convertToString(list));
            Assert.Equal("a b ", DotNetUtils.convertToSpaceDelimitedString(list));

            // Saved so that the fixture's temporary folder stays the log location for the tests
            // that run after this one.
            var installDir = Environment.GetEnvironmentVariable("APPSCAN_INSTALL_DIR");
            try
            {
                Environment.SetEnvironmentVariable("APPSCAN_INSTALL_DIR", "/opt/analyzer");
                Assert.Equal("/opt/analyzer", DotNetUtils.getInstallDir());
                Assert.Equal(Path.Combine("/opt/analyzer", "logs"), DotNetUtils.getLogsDir());

                Environment.SetEnvironmentVariable("APPSCAN_OPTS", "-Xmx512m -DDEBUG");
                // A -DDEBUG among the APPSCAN_OPTS options turns debug on; with the variable
                // unset, debug is off.
                Assert.True(DotNetUtils.isDebug());
                Environment.SetEnvironmentVariable("APPSCAN_OPTS", null);
                Assert.False(DotNetUtils.isDebug());
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPSCAN_INSTALL_DIR", installDir);
            }
        }
    }
}
