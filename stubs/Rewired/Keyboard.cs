// Stand-in for Rewired.Keyboard (Rewired input): a key is held in the frames the start holds it (EngineLoop.Press
// with the KeyCode's name, e.g. "Escape"), down in the first of them.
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
            return EngineLoop.IsPressedDown(key.ToString());
        }
    }
}
