/*
 * Holds an asset ID string that can change at runtime, and Reset restores the value it was
 * constructed with.
 */
using UnityEngine;

namespace ZALVITIX.Core
{
	/// <summary>
	/// Marker for managing AssetIDs
	/// </summary>
	public class AssetIdMarker : BaseMarker<string>, IResettable
	{
		private readonly string _initialValue;

		public AssetIdMarker(string id, string title, string assetID) : base(id, title)
		{
			_initialValue = assetID;
			Value = assetID;
		}

		public void Reset()
		{
			Value = _initialValue;
		}
	}
}
