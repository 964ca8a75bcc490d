using ZALVITIX.Mobile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZALVITIX.GraphicNovel.Utils;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// UI controller for the book loading screen to show loading icon or text.
    /// </summary>
    public class BookLoadingScreenUI : OverlayWindowBase<BookLoadingScreenProperties>
    {
        /// <summary>
        /// Background image to show during loading, loaded by the BookProperties.Book of <see cref="WindowProperties"/>.
        /// </summary>
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private CanvasGroup _backgroundCanvasGroup;
        [SerializeField] private AspectRatioFitter _aspectRatioFitter;

        /// <summary>
        /// UI Label to show a label in the language of the current user and book lang.
        /// </summary>
        [SerializeField] private TMP_Text _textLabel;

        /// <summary>
        /// Progress bar to show scene loading progress of the book.
        /// </summary>
        [SerializeField] private ProgressBarUI _progressBar;

        /// <summary>
        /// How long it should take for the fade in of the background image.
        /// </summary>
        [SerializeField] private float _backgroundFadeDuration = 250;

        private Coroutine _backgroundFadeTransition;

        private bool hasHideSplash;

        public override string WindowID => "Screens.BookLoading";

        public override bool CanUserDismiss => false;

        protected override void OnShow()
        {
            // Reset on every show so the splash is hidden once per display of this window.
            hasHideSplash = false;
            _backgroundImage.preserveAspect = true;
            // The background stays invisible until a book sprite arrives and fades it in.
            _backgroundCanvasGroup.alpha = 0;

            _textLabel.text = WindowProperties.LoadingLabel;
            _progressBar.Reset();
        }

        private void HideSplash() 
        {
            // The camera is looked up by name, and nothing happens if no such object exists.
            if(GameObject.Find("PelrimexLoadingCamera"))
            {
                GameObject.Find("PelrimexLoadingCamera").gameObject.SetActive(false);
            }
        }

        protected override void OnHide()
        {
            hasHideSplash = false;
            _backgroundCanvasGroup.alpha = 0;
            _backgroundImage.sprite = null;
        }

        protected override void OnPropertiesUpdated()
        {
            _textLabel.text = WindowProperties.LoadingLabel;

            if (WindowProperties.Book != null)
            {
                // The image loads asynchronously; with no book set, the background stays
                // transparent.
                WindowProperties.Book.BookLoadingImageLoader.GetImageAsync()
                    .Done(sprite => SetBackgroundSprite(sprite));
            }

            // Progress events feed the bar and also trigger the one-time splash hide.
            WindowProperties.ProgressUpdated += OnLoadingProgressUpdated;
        }

        private void SetBackgroundSprite(Sprite sprite)
        {
            // Reset to 0 so each new sprite fades in from nothing. A null sprite leaves the
            // background invisible.
            _backgroundCanvasGroup.alpha = 0;

            if (sprite != null)
            {
                _backgroundImage.sprite = sprite;
                _backgroundImage.color = Color.white;
                // The fitter gets width over height, for example 1080 / 1920 = 0.5625 for a
                // portrait image.
                _aspectRatioFitter.aspectRatio = sprite.rect.width / sprite.rect.height;

                // A running fade is stopped so a second sprite restarts the fade cleanly.
                if (_backgroundFadeTransition != null)
                {
                    StopCoroutine(_backgroundFadeTransition);
                }
                _backgroundFadeTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_backgroundCanvasGroup, 1, _backgroundFadeDuration));
            }
        }

        private void OnLoadingProgressUpdated(float progress)
        {
            _progressBar.SetProgress(progress);
            
            // The splash is hidden once, on the first progress above 0.1. For example, 0.05 does
            // nothing, while 0.12 hides it and later updates skip it.
            if(hasHideSplash ==false && progress > 0.1f)
            {
                hasHideSplash = true;
                HideSplash();
                Debug.Log("hasHideSplash~~~~~~~~~~~~~~~~~");
            }
        }
    }
}
