// Stand-in for the namespace UnityEngine.Assertions.Must (Unity engine): src only names it in `using`.
namespace UnityEngine.Assertions.Must
{
    internal static class MustPlaceholder
    {
    }
}
