/*
 * Returns the transition effect for a transition effect ID string.
 */
namespace ZALVITIX.Core {
    public interface ITransitionEffectSource {
        ITransitionEffect GetTransitionEffect(string transitionEffectID);
    }

}
