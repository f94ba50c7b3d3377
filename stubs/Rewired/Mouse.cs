// Stand-in for Rewired.Mouse (Rewired input): the pointer is where UnityEngine.Input puts it.
using UnityEngine;

namespace Rewired
{
    public sealed class Mouse
    {
        public Vector2 screenPosition => Input.mousePosition;
    }
}
