/*
 * An effect that runs as an enumerator and signals completion through a callback, with a separate
 * cleanup call.
 */
namespace ZALVITIX.Core {
    using System.Collections;

    public interface ITransitionEffect {

        IEnumerator EffectPlaybackAsync(System.Action onFinish);

        void CleanUp();
    }
}
