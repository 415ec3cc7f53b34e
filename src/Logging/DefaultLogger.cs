/*
 * Writes timestamped messages to vs.log in a logs directory, by default under the install
 * directory, and creates that directory when it is missing. The constructor opens a trace listener
 * and writes a start marker, each log call writes and flushes at once, and Dispose writes the end
 * marker before closing the listener.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace IBM.StaticAnalyzer.DiscoveryBase.Logging
{
    public class DefaultLogger : Interfaces.ILogger
    {
        private static string LOG_NAME = "vs.log";
        private static string START_SESSION = "**********START LOG SESSION";
        private static string END_SESSION = "**********END LOG SESSION**********";

        private TextWriterTraceListener m_writer;

        public DefaultLogger() : this(getLogsDir())
        {
        }

        public DefaultLogger(string logDir)
        {
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            var logPath = Path.Combine(logDir, getLogName());
            m_writer = new TextWriterTraceListener(logPath);

            writeStartSession();
        }

        void Interfaces.ILogger.log(Message message)
        {
            m_writer.WriteLine("\n" + getTimeStamp());
            // The two-argument WriteLine treats the message type as the category, giving a line
            // such as "ERROR: text".
            m_writer.WriteLine(message.MessageText, message.Type);
            m_writer.Flush();
        }

        void Interfaces.ILogger.log(Message message, Exception e)
        {
            m_writer.WriteLine("\n" + getTimeStamp());
            m_writer.WriteLine(message.MessageText + " " + e.Message, message.Type);
            // The message of each nested inner exception follows on its own line, without a
            // category.
            while (e.InnerException != null)
            {
                e = e.InnerException;
                m_writer.WriteLine(e.Message);
            }
            m_writer.Flush();
        }

        public void Dispose()
        {
            if (m_writer != null)
            {
                m_writer.WriteLine(String.Empty);
                m_writer.WriteLine(END_SESSION);
                m_writer.Flush();
                m_writer.Dispose();
            }
        }

        private static string getLogsDir()
        {
            // The directory is created here as well, so the constructor's own check finds it
            // present.
            var logDir = Path.Combine(DotNetUtils.getInstallDir(), "logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            return logDir;
        }

        private string getLogName()
        {
            return LOG_NAME;
        }

        private string getTimeStamp()
        {
            // Local time, formatted with the current culture.
            return DateTime.Now.ToString();
        }

        private void writeStartSession()
        {
            // The marker is passed as the category, so the line reads the start marker, a colon,
            // then the timestamp.
            m_writer.WriteLine(getTimeStamp(), START_SESSION);
            m_writer.Flush();
        }
    }
}
