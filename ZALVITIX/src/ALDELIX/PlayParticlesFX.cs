/*
 * Provides a flowchart command that shows one of eight overlay particle effects. It converts the
 * chosen ParticleType into a numeric index for OverlayParticles. It plays the effect continuously
 * when loop is set, or otherwise as a single showing. The flowchart continues straight away in
 * both cases.
 */
using Fungus;
using UnityEngine;

namespace ALDELIX
{
    public enum ParticleType
    {
        ShootingStar,
        CherryBlossom,
        Fireflies,
        HeartsCharacter,
        BrokenHeart,
        Surprise,
        ArrowLightYellow,
        ArrowLightGreen
    }

    [CommandInfo("ALDELIX/Particles FX",
                 "Play Particles",
                 "Play ParticlesFX")]
    public class PlayParticlesFX : ControlWithDisplay<ParticleType>
    {
        [SerializeField]
        protected bool loop = false;

        public override void OnEnter()
        {
            int index = 0;
            // Each enum value maps to its declaration position, from ShootingStar at 0 to
            // ArrowLightGreen at 7. A value outside the enum matches no case and keeps the initial
            // index of 0.
            switch (display)
            {
                case ParticleType.ShootingStar:
                    index = 0;
                    break;
                case ParticleType.CherryBlossom:
                    index = 1;
                    break;
                case ParticleType.Fireflies:
                    index = 2;
                    break;
                case ParticleType.HeartsCharacter:
                    index = 3;
                    break;
                case ParticleType.BrokenHeart:
                    index = 4;
                    break;
                case ParticleType.Surprise:
                    index = 5;
                    break;
                case ParticleType.ArrowLightYellow:
                    index = 6;
                    break;
                case ParticleType.ArrowLightGreen:
                    index = 7;
                    break;
            }
            // Both branches pass the same index, so loop changes only which OverlayParticles call
            // is made.
            if (loop)
            {
                OverlayParticles.ShowContinuousParticles(index);
            }
            else
            {
                OverlayParticles.ShowParticles(index, 100);
            }
            // Execution continues right after starting the effect and does not wait for the
            // particles to finish.
            Continue();
        }

        public override string GetSummary()
        {
            return display.ToString();
        }
    }
}
