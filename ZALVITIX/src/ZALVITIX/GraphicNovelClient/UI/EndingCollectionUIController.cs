/*
 * Shows a panel listing one item per given achievement marker. Each Show call deletes the previous
 * items and builds new ones from a prefab, and the back button hides the panel by turning off its
 * canvas group. A playback controller can be stored through a setter, but nothing here reads it.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    using Core;

    using PELRIMEX.Adapter;

    public class EndingCollectionUIController : MonoBehaviour
    {
        [SerializeField] CanvasGroup _canvasGroup;
        [SerializeField] GameObject _prefabEndingItemUI;
        [SerializeField] Transform _endingUIContainer;

        [SerializeField] Button _backBtn;

        private PELRIMEXEpisodePlaybackController _episodePlaybackController;
        
        public void SetEpisodePlaybackController(PELRIMEXEpisodePlaybackController controller) {
            _episodePlaybackController = controller;
        }

        /// <summary>
        /// The panel becomes visible before the items are rebuilt. An item is created from the
        /// prefab for each marker, in list order, and initialised with that marker.
        /// </summary>
        public void Show(List<AchievementMarker> achievements)
        {
            Show();

            // Clear the current items.
            ClearItems();
            
            // Instantiate and fill up the current items.
            foreach (var eachAchievement in achievements)
            {
                var endingItemUI = Instantiate(_prefabEndingItemUI, _endingUIContainer)
                                      .GetComponent<EndingItemUI>();

                endingItemUI.Init(eachAchievement);
            }
        }

        public void Hide()
        {
            Debug.Log("EndingCollectionUIController hide~~~~~~~~~~~~~");
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// The back button is wired to Hide, and the panel starts hidden and ignores raycasts until
        /// Show is called.
        /// </summary>
        void Awake()
        {
            _backBtn.onClick.AddListener(Hide);
            Hide();
        }

        private void Show()
        {
            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }


        /// <summary>
        /// The child count is read once, before the loop. Unity's Destroy runs at the end of the
        /// frame, so indices stay valid while the loop runs.
        /// </summary>
        private void ClearItems()
        {
            var childCount = _endingUIContainer.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Destroy(_endingUIContainer.GetChild(i).gameObject);
            }
        }
    }
}
