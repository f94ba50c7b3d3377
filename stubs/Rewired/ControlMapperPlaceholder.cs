// Stand-in for the namespace Rewired.UI.ControlMapper (Rewired): src only names it in `using`.
namespace Rewired.UI.ControlMapper
{
    internal static class ControlMapperPlaceholder
    {
    }
}
