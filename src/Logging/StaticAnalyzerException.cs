using System;

namespace IBM.StaticAnalyzer.DiscoveryBase.Logging
{
    public class StaticAnalyzerException : System.Exception
    {
        public StaticAnalyzerException(string message) : base(message)
        {
        }

        public StaticAnalyzerException(string message, System.Exception e) : base(message, e)
        {
        }
    }
}
