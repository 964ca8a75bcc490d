/*
 * Moves within one location by panning to a zone when possible, and otherwise hands the whole
 * transition to a fallback transition. A pan needs a start location that is the same instance as
 * the end, or shares its AssetID, and that has the requested end zone. Every other case, including
 * a null start, takes the fallback.
 */
using System;
using ZALVITIX.Core.Assets;
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class PanLocationTransition : BaseGraphicNovelLocationTransition
    {
        private readonly float _duration;
        private readonly string _endZoneAssetPropertyID;
        private readonly ILocationTransition _fallbackTransition;

        public PanLocationTransition(float duration, String endZoneAssetPropertyID,
            ILocationTransition fallbackTransition)
        {
            _duration = duration;
            _endZoneAssetPropertyID = endZoneAssetPropertyID;
            _fallbackTransition = fallbackTransition;
        }

        protected override IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation)
        {
            bool isPan = startLocation != null && (startLocation == endLocation || startLocation.AssetID == endLocation.AssetID);

            // RawImageLocation reports no zones, so for it this test is always false and the
            // fallback is used.
            if (isPan && startLocation.HasZone(_endZoneAssetPropertyID))
            {
                if (startLocation != endLocation)
                {
                    // The end is a separate instance of the same asset. It takes over the start's
                    // current zone (null if there is none) and replaces the start on screen before
                    // panning.
                    endLocation.SetZoneCapability(startLocation.CurrentZone?.ID);
                    startLocation.Hide();
                    endLocation.Show();
                }

                return StartPanTransitionAsync(endLocation);
            }

            return StartFallbackTransitionAsync();
        }

        private IPromise StartPanTransitionAsync(IGraphicNovelLocation endGraphicNovelLocation)
        {
            return endGraphicNovelLocation.PanToZoneAsync(_endZoneAssetPropertyID, _duration);
        }

        private IPromise StartFallbackTransitionAsync()
        {
            // The fallback runs its own StartTransitionAsync on these locations. When it resolves,
            // this transition's OnEndTransition still runs, because the base class chains it.
            _fallbackTransition.StartLocation = StartLocation;
            _fallbackTransition.EndLocation = EndLocation;

            return _fallbackTransition.StartTransitionAsync();
        }
    }
}
