/*
 * Base for components that run a window's show and hide transitions, each returning a promise that
 * settles when the transition ends.
 */
using UnityEngine;
using RSG;

namespace ZALVITIX.Mobile
{
    public abstract class WindowTransitionAnimator : MonoBehaviour
    {
        public abstract IPromise ShowAsync(bool animated = false);
        public abstract IPromise HideAsync(bool animated = false);
    }
}
