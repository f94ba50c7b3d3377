// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>OnEnable was called and OnDisable not since.</summary>
        internal bool onEnabled;

        /// <summary>Start was called.</summary>
        internal bool started;

        /// <summary>Changing it on an active object calls OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (value == enabledFlag)
                {
                    return;
                }
                enabledFlag = value;
                if (go != null && go.activeInHierarchy && !destroyed)
                {
                    if (value)
                    {
                        Lifecycle.Enable(this);
                    }
                    else
                    {
                        Lifecycle.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }
}
