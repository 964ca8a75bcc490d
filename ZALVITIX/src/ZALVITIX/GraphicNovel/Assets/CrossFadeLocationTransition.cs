/*
 * Cross-fades between locations over one shared duration. The end location is moved to the target
 * zone, hidden and placed behind the start. The start then fades out on top while the end fades in
 * beneath it.
 */
using System;
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class CrossFadeLocationTransition : BaseGraphicNovelLocationTransition
    {
        private readonly float _duration;
        private readonly string _zoneAssetPropertyID;

        public CrossFadeLocationTransition(float duration, String zoneAssetPropertyId)
        {
            _zoneAssetPropertyID = zoneAssetPropertyId;
            _duration = duration;
        }

        protected override IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation)
        {
            endLocation.SetZone(_zoneAssetPropertyID);
            endLocation.Hide();

            if (startLocation != null)
            {
                startLocation.SetSortingOrderForeground();
                startLocation.FadeOutAsync(_duration);
            }

            endLocation.SetSortingOrderBackground();
            // The start's fade-out is not awaited, so the transition resolves when the end's
            // fade-in finishes; both fades last _duration.
            return endLocation.FadeInAsync(_duration);
        }
    }
}
