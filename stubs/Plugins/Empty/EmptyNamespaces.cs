// Stand-in for plugins whose namespaces src only names in using lines: CnControls, DG.Tweening, RentazaUnityPlugin.
namespace CnControls
{
    internal static class Placeholder
    {
    }
}

namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}

namespace RentazaUnityPlugin
{
    internal static class Placeholder
    {
    }
}
