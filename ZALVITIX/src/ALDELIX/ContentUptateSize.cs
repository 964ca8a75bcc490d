/*
 * Re-lays out a scroll content panel by toggling its ContentSizeFitter off and back on after a
 * short delay. LateUpdate watches two things each frame: a change in child count, and the content
 * being scrolled past 100 and then back near the top (below 10). Either one sets needRefresh, and
 * RefreshSizeFitter then disables the fitter and schedules SizeFitterShow 0.1 s later to enable it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class ContentUptateSize : MonoBehaviour
    {

        float childLength;
        ContentSizeFitter sizeFitter;
        float y;
        bool needRefresh;
        /// <summary>
        /// Armed once anchoredPosition.y goes above 100; the next frame with y below 10 spends it
        /// on one refresh.
        /// </summary>
        bool needTopRefresh;
        private void Awake()
        {
            childLength = transform.childCount;
            sizeFitter = transform.GetComponent<ContentSizeFitter>();
            y = transform.GetComponent<RectTransform>().anchoredPosition.y;
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void LateUpdate()
        {
            y = transform.GetComponent<RectTransform>().anchoredPosition.y;
            // For example, going from 5 to 6 children triggers a refresh that same frame and
            // stores 6 as the new baseline.
            if (childLength != transform.childCount)
            {
                needRefresh = true;
                childLength = transform.childCount;
            }
            else
            {
                Vector2 v2 = transform.GetComponent<RectTransform>().anchoredPosition;
                // The top-return refresh only fires when no child-count refresh is pending, and it
                // disarms needTopRefresh so scrolling near the top does not refresh every frame.
                if (v2.y < 10f && !needRefresh && needTopRefresh)
                {
                    needRefresh = true;
                    needTopRefresh = false;
                }
                else if (transform.GetComponent<RectTransform>().anchoredPosition.y > 100)
                {
                    needTopRefresh = true;
                }
            }
            if (needRefresh)
            {
                needRefresh = false;
                RefreshSizeFitter();
            }
        }

        void SizeFitterShow()
        {
            if (sizeFitter == null)
            {
                return;
            }
            if (!sizeFitter.enabled)
                sizeFitter.enabled = true;
        }
        public void RefreshSizeFitter()
        {
            if (sizeFitter == null)
            {
                return;
            }
            sizeFitter.enabled = false;
            // Invoke finds the method by name, so renaming SizeFitterShow breaks the re-enable
            // silently.
            Invoke("SizeFitterShow", 0.1f);
        }
    }
}
