/*
 * Dissolves the start location away to reveal the end. The end is set to the target zone, placed
 * at the back and shown fully. The start, placed in front, then fades out over the duration.
 */
using System;
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class DissolveLocationTransition : BaseGraphicNovelLocationTransition
    {
        private readonly String _zoneAssetPropertyID;
        private readonly float _duration;

        public DissolveLocationTransition(float duration, String zoneAssetPropertyId)
        {
            _duration = duration;
            _zoneAssetPropertyID = zoneAssetPropertyId;
        }

        protected override IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation)
        {
            endLocation.SetZone(_zoneAssetPropertyID);
            endLocation.SetSortingOrderBackground();
            endLocation.Show();

            if (startLocation != null)
            {
                startLocation.SetSortingOrderForeground();
                return startLocation.FadeOutAsync(_duration);
            }

            // With no start location there is nothing to fade out: the end is already fully shown,
            // and the transition resolves at once.
            return Promise.Resolved();
        }
    }
}
