// Stand-in for UnityEngine.Display (Unity engine): one monitor.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public void Activate()
        {
        }
    }
}
