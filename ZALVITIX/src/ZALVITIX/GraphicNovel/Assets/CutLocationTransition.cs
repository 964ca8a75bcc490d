/*
 * Switches location almost at once, using the same sorting and fade calls as the other transitions
 * but with a fixed 0.01-second duration.
 */
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class CutLocationTransition : BaseGraphicNovelLocationTransition
    {
        private const float _cutDuration = 0.01f;
        private readonly string _zoneAssetPropertyID;

        public CutLocationTransition(string zoneAssetPropertyID)
        {
            _zoneAssetPropertyID = zoneAssetPropertyID;
        }

        protected override IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation)
        {
            if (startLocation != null)
            {
                startLocation.SetSortingOrderForeground();
                startLocation.FadeOutAsync(_cutDuration);
            }

            endLocation.SetZone(_zoneAssetPropertyID);
            endLocation.SetSortingOrderBackground();

            // The end is not hidden first, and for RawImageLocation a fade starts from the current
            // alpha. An end that is already opaque therefore stays opaque, and only the start
            // disappears.
            return endLocation.FadeInAsync(_cutDuration);
        }
    }
}
