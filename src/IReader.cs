using System.Collections.Generic;

namespace IBM
{
    namespace StaticAnalyzer
    {
        namespace DiscoveryBase
        {
            public interface IReader
            {
                void read();
                List<TargetData> getData();
            }
        }
    }
}
