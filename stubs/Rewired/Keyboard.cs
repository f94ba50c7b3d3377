// Stand-in for Rewired.Keyboard (Rewired input): a key is down only in the frame the start pressed it
// (EngineLoop.Press with the KeyCode's name, e.g. "Escape").
using UnityEngine;

namespace Rewired
{
    public sealed class Keyboard
    {
        public bool GetKey(KeyCode key)
        {
            return EngineLoop.IsPressed(key.ToString());
        }

        public bool GetKeyDown(KeyCode key)
        {
            return EngineLoop.IsPressed(key.ToString());
        }
    }
}
