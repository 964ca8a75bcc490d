/*
 * Declares a meta-information source for graphic novel locations that can also list the asset
 * capabilities they offer.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;

namespace ZALVITIX.GraphicNovel.Assets
{
	public interface IGraphicNovelLocationMetaInformationSource : IAssetMetaInformationSource
	{
		IEnumerable<IAssetCapability> GetAssetCapabilities();
	}
}
