using System;
using UnityEngine;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// Data model for a tier of premium content, which correspond to a premium IAP package. A tier includes one or more
	/// premium options.
	/// </summary>
	[Serializable]
	public class PremiumTier
	{
		// This needs to be kept backwards-compatible with the attributes in the current file format. To add new
		// attributes, we'll want to create a new class with the new set of attributes.

		// The exact case of these needs to match the attribute name in the file.
		public string ID;
		public string Name;
		public string chargingPoint;     // channel storage name/payment promotion code
		public int Cost;                 // the cost in "currency" units
		public int Cost1;                // alternate/openIAP cost
		public string Currency;
		public string Currency1;         // alternate/openIAP cost
	}
}
