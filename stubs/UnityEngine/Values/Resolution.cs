// Stand-in for UnityEngine.Resolution (Unity engine): a screen size in pixels.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
