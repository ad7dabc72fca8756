// Stand-in for the start-up hook the name-hiding tool added; it has nothing to set up.
namespace Bootstrap
{
    internal static class StartupState
    {
        internal static void Initialize() { }
    }
}
