/*
 * Declares a saveable, loadable location asset that is shown, hidden, sorted in front or behind,
 * and moved between zones. Zone lookups take asset property IDs, except SetZoneCapability, which
 * takes a capability ID.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using RSG;

namespace ZALVITIX.GraphicNovel.Assets
{
	public interface IGraphicNovelLocation : ILocationAssetInstance, ISaveable, ILoadable
	{
		bool IsActive { get; set; }
		IGraphicNovelLocationPanningHelper PanningHelper { get; set; }

		LocationZoneAssetCapability CurrentZone { get; }

		void SetParentTransform( UnityEngine.Transform parentTransform );
		LocationZoneAssetCapability GetZone( string zoneAssetPropertyID );

		void SetZone( string zoneAssetPropertyID );
		void SetZoneCapability( string zoneCapabilityID );
		/// <summary>
		/// Returns an RSG promise, so the caller can chain the next step after the pan over the
		/// given duration.
		/// </summary>
		IPromise PanToZoneAsync( string zoneAssetPropertyID, float duration );

		bool HasZone( string zoneAssetPropertyID );
		void Show();
		void Hide();
		void SetSortingOrderForeground();
		void SetSortingOrderBackground();

		IPromise FadeInAsync( float duration );
		IPromise FadeOutAsync( float duration );
	}
}
