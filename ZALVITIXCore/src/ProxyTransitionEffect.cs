/*
 * Passes playback and cleanup straight to the effect given to the constructor, adding no behaviour
 * and holding no state beyond that one reference.
 */
using System;
using System.Collections;

namespace ZALVITIX.Core
{
    public class ProxyTransitionEffect : ITransitionEffect
    {
        private ITransitionEffect _realTransitionEffect;

        public ProxyTransitionEffect(ITransitionEffect realTransitionEffect)
        {
            _realTransitionEffect = realTransitionEffect;
        }

        public void CleanUp()
        {
            _realTransitionEffect.CleanUp();
        }

        public IEnumerator EffectPlaybackAsync(Action onFinish)
        {
            return _realTransitionEffect.EffectPlaybackAsync(onFinish);
        }

    }
}
