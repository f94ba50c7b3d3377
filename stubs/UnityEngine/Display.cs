// Stand-in for UnityEngine.Display (Unity engine): one monitor; the list is a field, as the engine's, so a test can plug in a second.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays = { new Display() };

        public void Activate()
        {
        }
    }
}
