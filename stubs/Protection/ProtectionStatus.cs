// Stand-in for the maker's licence protection: no licence can be had here, so the program always runs in
// demo mode. No key, argument or setting turns demo mode off.
namespace Mars.quariVia.Core.Protection
{
    public static class ProtectionStatus
    {
        public static bool DemoMode
        {
            get { return true; }
        }
    }
}
