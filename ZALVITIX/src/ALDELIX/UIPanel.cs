using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// What pages, windows and popups share: the animations they play when they open and close.
    /// </summary>
    public abstract class UIPanel : MonoBehaviour
    {
        protected List<UIAnimation> OpenAnimation = new List<UIAnimation>();
        protected List<UIAnimation> CloseAnimation = new List<UIAnimation>();

        private Coroutine transition;

        protected RectTransform UIRectTransform
        {
            get
            {
                return this.GetOrAddComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Plays the open animations, then calls done. A transition still running is cut short.
        /// </summary>
        internal void PlayOpen(Action done)
        {
            Play(OpenAnimation, done);
        }

        internal void PlayClose(Action done)
        {
            Play(CloseAnimation, done);
        }

        private void Play(List<UIAnimation> animations, Action done)
        {
            if (transition != null)
            {
                StopCoroutine(transition);
                transition = null;
            }
            // An inactive object runs no coroutine, so it skips the animations.
            if (!gameObject.activeInHierarchy)
            {
                if (done != null)
                {
                    done();
                }
                return;
            }
            transition = StartCoroutine(Transition(animations, done));
        }

        private IEnumerator Transition(List<UIAnimation> animations, Action done)
        {
            yield return UIAnimation.PlayAll(animations);
            transition = null;
            if (done != null)
            {
                done();
            }
        }
    }
}
