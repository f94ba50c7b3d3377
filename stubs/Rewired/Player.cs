// Stand-in for Rewired.Player (Rewired input): an action is held in the frames the start holds it (EngineLoop.Press
// with the action's name), down in the first of them; an axis reads 1 while its action is held, -1 while "-" and its
// name is held, else 0.
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public sealed class ControllerHelper
        {
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(string actionName)
        {
            return EngineLoop.IsPressed(actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            return EngineLoop.IsPressedDown(actionName);
        }

        /// <summary>True in the frame after the last held one.</summary>
        public bool GetButtonUp(string actionName)
        {
            return EngineLoop.IsReleased(actionName);
        }

        public float GetAxis(string actionName)
        {
            return EngineLoop.IsPressed(actionName) ? 1f : EngineLoop.IsPressed("-" + actionName) ? -1f : 0f;
        }
    }
}
