/*
 * Fades the start location out and then fades the end location in, each taking half of the
 * configured duration. A duration of 2, for example, gives a one-second fade-out followed by a
 * one-second fade-in. The end's zone is set only between the two halves, while neither location is
 * visible. An interrupt flag lets an interrupted transition stop before its second half.
 */
using System;
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class FadeInOutLocationTransition : BaseGraphicNovelLocationTransition
    {
        private readonly float _duration;
        private readonly string _zoneAssetPropertyID;

        /// <summary>
        /// Set by InterruptTransition and cleared when a new transition begins; it is read only
        /// between the two halves.
        /// </summary>
        private bool _wasInterrupted = false;

        public FadeInOutLocationTransition(float duration, String zoneAssetPropertyID)
        {
            _duration = duration;
            _zoneAssetPropertyID = zoneAssetPropertyID;
        }

        public override void InterruptTransition()
        {
            base.InterruptTransition();
            // base.InterruptTransition has already hidden the start and shown the end. The flag
            // makes the pending chain reject at CheckInterruptStatus, so the end is not faded in
            // again and the base OnEndTransition chained on success is skipped. An interrupt
            // during the second half is not checked.
            _wasInterrupted = true;
        }

        protected override IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation)
        {
            _wasInterrupted = false;
            endLocation.Hide();

            float halfDuration = 0.5f * _duration;

            if (startLocation != null)
            {
                startLocation.SetSortingOrderForeground();
                return startLocation.FadeOutAsync(halfDuration)
                    .Then(CheckInterruptStatus)
                    .Then(() => endLocation.SetZone(_zoneAssetPropertyID))
                    .Then(() =>
                    {
                        endLocation.SetSortingOrderForeground();
                        // This fade-in is returned, so the transition resolves when the second
                        // half ends.
                        return endLocation.FadeInAsync(halfDuration);
                    });
            }

            // With no start location only the fade-in half runs, so the whole transition lasts
            // half the duration.
            endLocation.SetZone(_zoneAssetPropertyID);
            endLocation.SetSortingOrderBackground();

            return endLocation.FadeInAsync(halfDuration);
        }

        private IPromise CheckInterruptStatus()
        {
            if (_wasInterrupted)
            {
                return Promise.Rejected(new Exception("Fade in/out transition was interrupted"));
            }

            return Promise.Resolved();
        }
    }
}
