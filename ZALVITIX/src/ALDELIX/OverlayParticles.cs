using System.Collections;
using PELRIMEX.Common;
using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// Particle effects over the whole UI. Effect n is the prefab "Particles/OverlayParticles_n" in
    /// Resources, put under the UI root. A continuous effect runs until the next continuous one
    /// replaces it; a one-off effect is removed after the given number of frames.
    /// </summary>
    public static class OverlayParticles
    {
        private const string EffectPath = "Particles/OverlayParticles_";

        private static GameObject continuous;

        public static void ShowContinuousParticles(int index)
        {
            if (continuous != null)
            {
                Object.Destroy(continuous);
            }
            continuous = Create(index);
        }

        public static void ShowParticles(int index, int frames)
        {
            GameObject effect = Create(index);
            if (effect != null)
            {
                CoroutineUtil.StartCoroutine(RemoveAfter(effect, frames));
            }
        }

        private static GameObject Create(int index)
        {
            GameObject prefab = Resources.Load<GameObject>(EffectPath + index);
            if (prefab == null)
            {
                Debug.LogWarning("OverlayParticles: no effect " + EffectPath + index);
                return null;
            }
            GameObject effect = Object.Instantiate(prefab, UIController.UIRoot, false);
            ParticlesDisplayer displayer = effect.GetComponent<ParticlesDisplayer>();
            if (displayer != null && displayer.imageTransform != null)
            {
                displayer.ResetPosition();
            }
            return effect;
        }

        private static IEnumerator RemoveAfter(GameObject effect, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (effect != null)
            {
                Object.Destroy(effect);
            }
        }
    }
}
