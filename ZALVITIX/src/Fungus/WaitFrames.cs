/*
 * Fungus command that delays the block by a number of frames through a coroutine, then continues.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Fungus
{
    [CommandInfo("Flow", 
                 "Wait Frames", 
                 "Waits for a number of frames before executing the next command in the block.")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class WaitFrames : Command
    {
        [Tooltip("Number of frames to wait for")]
        [SerializeField] protected IntegerData frameCount = new IntegerData(1);

        protected virtual IEnumerator WaitForFrames()
        {
            // Each pass waits for the end of one frame, so a frameCount of 3 yields three times. A
            // value of zero or less skips the loop and continues in the coroutine's first step.
            for (int count = frameCount.Value; count > 0; count--)
            {
                yield return new WaitForEndOfFrame();
            }
            Continue();
        }

        #region Public members

        public override void OnEnter()
        {
            StartCoroutine(WaitForFrames());
        }

        public override string GetSummary()
        {
            return frameCount.Value + " frames";
        }

        public override Color GetButtonColor()
        {
            return new Color32(235, 191, 217, 255);
        }

        #endregion
    }
}
