/*
 * Plain data holder for an emotion asset property: an ID, a display name and a capability ID, all
 * settable.
 */
using ZALVITIX.Core.Assets;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class EmotionAssetProperty : IAssetProperty
    {
        #region IAssetProperty implementation

        public string ID { get; set; }
        public string Name { get; set; }
        public string CapabilityID { get; set; }

        #endregion
    }
}
