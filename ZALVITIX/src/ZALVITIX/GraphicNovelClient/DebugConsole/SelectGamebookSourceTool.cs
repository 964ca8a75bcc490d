/*
 * Keeps the chosen gamebook portal as an integer index in player preferences and maps that index
 * to a portal, with 1 as the default.
 */
using UnityEngine;
using ZALVITIX.GraphicNovelClient;

namespace ZALVITIX.GraphicNovelClient.DebugConsole
{
	public class SelectGamebookSourceTool
	{
		static readonly string GamebookPortalPrefKey = "GamebookPortalPrefKey";
		/// <summary>
		/// Index 1 maps to ProductPELRIMEX.
		/// </summary>
		static readonly int DefaultIndex = 1;


		public SelectGamebookSourceTool()
		{
		}


		/// <summary>
		/// Any index other than 0 or 1 falls back to ProductPELRIMEX. Each call returns a new
		/// Portal.
		/// </summary>
		public static GamebookSources.Portal GetPortalFromPref()
		{
			var portalIndex = GetProtalIndex();
			switch (portalIndex)
			{
				case 0:
					return GamebookConstants.PortalType.DevelopPELRIMEX;
				case 1:
					return GamebookConstants.PortalType.ProductPELRIMEX;
				default:
					return GamebookConstants.PortalType.ProductPELRIMEX;
			}
		}


		public static int GetProtalIndex()
		{
			var index = DefaultIndex;
			if(PlayerPrefs.HasKey(GamebookPortalPrefKey))
	        {
				index = PlayerPrefs.GetInt(GamebookPortalPrefKey);
	        }
	        else
	        {
				// A missing key is written with the default on the first read, so later reads find
				// index 1.
				PlayerPrefs.SetInt(GamebookPortalPrefKey, index);
			}

			return index;
		}


		public static void SetProtalIndex(int idx)
		{

			PlayerPrefs.SetInt(GamebookPortalPrefKey, idx);
			// Logs the portal read back from preferences, which confirms the stored value.
			Debug.Log("Set GamebookPortal:" + GetPortalFromPref().SectionName);
		}
	}
}
