// Stand-in for the namespace Rewired.Integration.UnityUI (Rewired): src only names it in `using`.
namespace Rewired.Integration.UnityUI
{
    internal static class UnityUIPlaceholder
    {
    }
}
