/*
 * Builds a dictionary of device and session details, with a session ID fixed per process and a
 * count of sessions that rises lazily.
 */
using ZALVITIX.Mobile.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile.GameSparks
{
	public static class GameSparksApiUtils
	{
		/// <summary>
		/// Generated once when the class is initialised, so it stays fixed for the life of the
		/// process.
		/// </summary>
		public static readonly string SessionId = Guid.NewGuid().ToString("D");
		
		/// <summary>
		/// Held only in memory, so it starts at 0 in each process.
		/// </summary>
		private static int _sessionCount = 0;
		private static bool _isNewSession = true;

		public static int SessionCount => _sessionCount;
		
		public static bool IsNewSession => _isNewSession;

		public static void SetToNewSession()
		{
			_isNewSession = true;
		}

		/// <summary>
		/// Starting with the flag true, the first call sets the count to 1. Later calls keep 1
		/// until SetToNewSession is called, after which the next call makes it 2.
		/// </summary>
		public static IDictionary<string, object> GetDeviceInfo()
		{
			if (_isNewSession)
			{
				_sessionCount++;
				_isNewSession = false;
			}

			var json = new Dictionary<string, object>();
			json.Add("sessionId", SessionId);
			json.Add("sessionNumber", _sessionCount);
			json.Add("osVersion", DeviceInfoUtil.OsVersion);
			json.Add("platform", DeviceInfoUtil.Platform);
			json.Add("device", DeviceInfoUtil.Device);
			json.Add("deviceId", DeviceInfoUtil.ID);
			json.Add("unityOperatingSystem", SystemInfo.operatingSystem);
			json.Add("unityDeviceName", SystemInfo.deviceName);
			json.Add("unityInternetReachability", Application.internetReachability.ToString());
			json.Add("unityInstallMode", Application.installMode.ToString());
			json.Add("unityIsGenuine", Application.genuine.ToString());
			json.Add("build", DeviceInfoUtil.Build);
			json.Add("buildNumber", Application.version);
			json.Add("installedFromAppStore", DeviceInfoUtil.InstalledFromAppstore);
			
			return json;
		}
	}
}
