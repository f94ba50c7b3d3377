// Stand-in for the namespace UnityEngine.TextCore (Unity engine): src only names it in `using`.
namespace UnityEngine.TextCore
{
    internal static class TextCorePlaceholder
    {
    }
}
