// Stand-in for Unity UI Extensions (outside code): HorizontalScrollSnap, a pager whose pages are
// the children of its container, and SoftMaskScript. Pages change through GoToScreen; nothing
// scrolls on screen.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        /// <summary>The object whose children are the pages (this object when not set).</summary>
        [SerializeField] private Transform _screensContainer;
        [SerializeField] private int _currentPage;

        public int StartingScreen;

        public GameObject[] ChildObjects { get; private set; }

        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get; set; } = new SelectionPageChangedEvent();

        public int CurrentPage { get { return _currentPage; } }

        private Transform Container { get { return _screensContainer != null ? _screensContainer : transform; } }

        private void Awake()
        {
            var pages = new List<GameObject>();
            foreach (Transform child in Container) pages.Add(child.gameObject);
            ChildObjects = pages.ToArray();
        }

        private void Start()
        {
            if (ChildObjects.Length > 0 && StartingScreen != _currentPage) GoToScreen(StartingScreen);
        }

        public void AddChild(GameObject go)
        {
            go.transform.SetParent(Container, false);
            var pages = new List<GameObject>(ChildObjects ?? new GameObject[0]);
            pages.Add(go);
            ChildObjects = pages.ToArray();
        }

        /// <summary>Takes every page out of the container and hands them back.</summary>
        public void RemoveAllChildren(out GameObject[] childrenRemoved)
        {
            childrenRemoved = ChildObjects ?? new GameObject[0];
            foreach (var page in childrenRemoved)
                if (page != null) page.transform.SetParent(null, false);
            ChildObjects = new GameObject[0];
            _currentPage = 0;
        }

        public void GoToScreen(int screenIndex)
        {
            int count = ChildObjects != null ? ChildObjects.Length : 0;
            if (screenIndex < 0 || screenIndex >= count || screenIndex == _currentPage) return;
            _currentPage = screenIndex;
            OnSelectionPageChangedEvent.Invoke(screenIndex);
        }
    }

    /// <summary>Fades a graphic out at the edges of a mask area by giving it a soft-mask material.</summary>
    public class SoftMaskScript : MonoBehaviour
    {
        public RectTransform MaskArea;
        public Texture AlphaMask;

        public void Init()
        {
            var graphic = GetComponent<Graphic>();
            if (graphic == null) return;
            var material = new Material(Shader.Find("UI Extensions/SoftMaskShader"));
            material.SetTexture("_AlphaMask", AlphaMask);
            graphic.material = material;
        }
    }
}
