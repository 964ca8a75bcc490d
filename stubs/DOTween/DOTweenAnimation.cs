// Stand-in for DOTween Pro (outside code): DOTweenAnimation, a tween set up on a component and made
// when the object starts (or by CreateTween); it plays at once when autoPlay is set.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { None = 0, LocalMove = 2, Scale = 3, Fade = 4 }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.LocalMove;
        /// <summary>The component animated; this object's transform (or its graphic or canvas
        /// group, for a fade) when not set.</summary>
        public Component target;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;

        [System.NonSerialized] public Tween tween;

        private void Start()
        {
            if (tween == null) CreateTween();
        }

        /// <summary>Makes the tween anew from the current settings (the old one is killed).</summary>
        public void CreateTween()
        {
            if (tween != null) tween.Kill();
            var t = target != null ? target.transform : transform;
            switch (animationType)
            {
                case DOTweenAnimationType.LocalMove:
                    tween = t.DOLocalMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    tween = t.DOScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Fade:
                    var group = (target as CanvasGroup) ?? t.GetComponent<CanvasGroup>();
                    var graphic = (target as Graphic) ?? t.GetComponent<Graphic>();
                    tween = group != null ? group.DOFade(endValueFloat, duration) : graphic != null ? graphic.DOFade(endValueFloat, duration) : null;
                    break;
                default:
                    tween = null;
                    break;
            }
            if (tween == null) return;
            tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill);
            if (!autoPlay) tween.Pause();
        }

        public void DOPlay()
        {
            if (tween == null) CreateTween();
            if (tween != null) tween.Play();
        }

        public void DOPause()
        {
            if (tween != null) tween.Pause();
        }

        private void OnDestroy()
        {
            if (tween != null) tween.Kill();
        }
    }
}
