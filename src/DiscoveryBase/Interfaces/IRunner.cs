namespace DiscoveryBase
{
    namespace Interfaces
    {
        public interface IRunner
        {
            int run();
            void setArgs(string[] args);
        }
    }
}
