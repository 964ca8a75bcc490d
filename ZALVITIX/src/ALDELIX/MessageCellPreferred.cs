/*
 * Caps a text bubble at 300 wide and then turns its ContentSizeFitters back on, one every 0.005 s,
 * before activating the object. Awake caches the RectTransform, Text and fitter on this object,
 * plus every ContentSizeFitter on it and its parents; Unity's GetComponentsInParent includes this
 * object's own fitter in that array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class MessageCellPreferred : MonoBehaviour
    {
        ContentSizeFitter sizeFitter;
        ContentSizeFitter[] parSizeFitter;
        RectTransform rectTransform;
        float width = 300f;
        bool bHorizontal = false;
        Text text;
        private void Awake()
        {
            rectTransform = transform.GetComponent<RectTransform>();
            sizeFitter = transform.GetComponent<ContentSizeFitter>();
            parSizeFitter = transform.GetComponentsInParent<ContentSizeFitter>();
            text = transform.GetComponent<Text>();
        }
        // Use this for initialization
        void Start()
        {

        }

        private void OnEnable()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Enables the fitters in the order GetComponentsInParent returns them (this object first,
        /// then outward), so inner sizes settle before outer ones.
        /// </summary>
        IEnumerator PartentSizeFitterShow()
        {
            for (int i = 0; i < parSizeFitter.Length; i++)
            {
                yield return new WaitForSeconds(0.005f);
                parSizeFitter[i].enabled = true;
            }
            gameObject.SetActive(true);
        }
        public void SetPartentSizeFitter()
        {
            // Example: a preferred width of 420 sets sizeDelta to (300, preferred height) and
            // stops horizontal fitting, so the text wraps at 300; a width of 200 keeps the
            // preferred-size fit.
            if (LayoutUtility.GetPreferredSize(rectTransform, 0) > width)
            {
                rectTransform.sizeDelta = new Vector2(width, LayoutUtility.GetPreferredSize(rectTransform, 1));
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            else
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            StartCoroutine(PartentSizeFitterShow());
        }
    }
}
