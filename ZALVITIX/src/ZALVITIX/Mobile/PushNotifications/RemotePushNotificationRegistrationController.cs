/*
 * Keeps backend push registration in step with a settings toggle. Register starts native
 * registration and turns the token listener on. When a token arrives it becomes a string device ID
 * and is sent to the backend, and the returned registration ID is saved in PlayerPrefs; whether
 * that key exists is all IsRegistered checks. Deregister stops native registration and the
 * listener. If an ID is stored, it then asks the backend to drop it and deletes the key on
 * success. Registration failures restart the cycle while the setting is on.
 */
using UnityEngine;

namespace ZALVITIX.Mobile.PushNotifications
{
	// Registers for push with the admin backend.
	// Also handles deregistration.
	public class RemotePushNotificationRegistrationController : IPushNotificationRegistrationController
	{
		public RemotePushNotificationRegistrationController(IPushNotificationRegistrationController nativeRegistrationController,
		                                                   AdminBackendPushNotificationRegistrator remoteRegistrator,
                                                           AdminBackendPushNotificationDeregistrator remoteDeregistrator,
                                                           IPushNotificationRegistrationListener listener,
		                                                   PushNotificationSettings settings,
		                                                   string playerPrefsRemoteRegistrationId = "ZALVITIX.Mobile.PushNotifications.RemoteRegistrationID")
		{
			_nativeRegistrationController = nativeRegistrationController;
			_listener = listener;
			_remoteRegistrator = remoteRegistrator;
            _remoteDeregistrator = remoteDeregistrator;
            _settings = settings;
			_playerPrefsRemoteRegistrationId = playerPrefsRemoteRegistrationId;

			// From construction on, both a new token and a change of the setting can drive
			// registration.
			_listener.GotDeviceToken += OnGotDeviceToken;
			_settings.IsOnValueChanged += OnSettingsValueChange;
		}
		
		public bool IsRegistered
		{
			get
			{
				return PlayerPrefs.HasKey(_playerPrefsRemoteRegistrationId);
			}
		}

		public void Register()
		{
			_nativeRegistrationController.Register();
			_listener.SetActive(true);
		}
		
		public void Deregister()
		{
			_nativeRegistrationController.Deregister();
			_listener.SetActive(false);
			
			// Backend deregistration is sent only when an ID is stored; native deregistration and
			// the listener are stopped either way.
			if (IsRegistered)
			{
				_remoteDeregistrator.DeregisterPushNotificationsAsync(RegistrationId)
				    .Done( () => OnDeregistrationSuccess(), 
				           ex => OnDeregistrationFail( ex != null ? ex.Message : null));
			}
		}

		private string RegistrationId
		{
			get
			{
				// Shouldn't be able to read this value null unless Register/Deregister are incorrectly called!
				return IsRegistered ? PlayerPrefs.GetString(_playerPrefsRemoteRegistrationId) : null; 
			}
			set
			{
				// Null, empty or whitespace deletes the key, which makes IsRegistered false.
				if (string.IsNullOrWhiteSpace(value))
				{
					PlayerPrefs.DeleteKey(_playerPrefsRemoteRegistrationId);
				}
				else
				{
					PlayerPrefs.SetString(_playerPrefsRemoteRegistrationId, value);
					PlayerPrefs.Save();
				}
			}
		}
		
		private void OnGotDeviceToken(byte[] token)
		{
			_deviceId = PushNotificationUtils.GetStringIdFromByteArray(token);

			// A token that yields no usable ID restarts native registration from scratch instead
			// of sending anything.
			if (string.IsNullOrWhiteSpace(_deviceId))
			{
				Deregister();
				Register();
			}
			else
			{
                Debug.LogFormat("{0}: Sending device push id = {1}", GetType().Name, _deviceId);

				_remoteRegistrator.RegisterPushNotificationsAsync(_deviceId)
				    .Done( registrationID => OnRegistrationSuccessWithRegistrationID(registrationID),
				           ex => OnFailedToRegisterWithErrorMessage( ex != null ? ex.Message : null));
			}
		}

		private void OnSettingsValueChange(bool isOn)
		{
			if (isOn)
			{
				Register();
			}
			else
			{
				Deregister();
			}
		}

		private void OnRegistrationSuccessWithRegistrationID(string id)
		{
			RegistrationId = id;
			Debug.LogFormat("{0}: Successfully registered with remote notifications with registration id {1}", GetType().Name, id);
			// The listener is switched off once an ID is saved, until Register runs again.
			_listener.SetActive(false);
		}

		private void OnFailedToRegisterWithErrorMessage(string errorMessage)
		{
			Debug.LogWarningFormat("{0}: failed to register with remote with error = {1}", GetType().Name, 
				errorMessage);

            // With the setting on, each failure runs Deregister and then Register again, with no
            // count or delay in this class. With the setting off, only Deregister runs.
            if (_settings.PushNotificationsIsOn)
            {
                Deregister();
                Register();
            }
            else
            {
                Deregister();
            }
		}
        
        private void OnDeregistrationSuccess()
        {
            RegistrationId = null;
            Debug.LogFormat("{0}: Successfully deregistered with remote notifications.", GetType().Name);
        }

		/// <summary>
		/// The stored ID is kept on failure, so IsRegistered stays true and the next Deregister
		/// sends it again.
		/// </summary>
		private void OnDeregistrationFail(string errorMessage)
		{
			Debug.LogWarningFormat("{0}: failed to register with remote with error = {1}", GetType().Name, 
				errorMessage);
		}

		private readonly IPushNotificationRegistrationListener _listener;
		private readonly IPushNotificationRegistrationController _nativeRegistrationController;
		private readonly AdminBackendPushNotificationRegistrator _remoteRegistrator;
        private readonly AdminBackendPushNotificationDeregistrator _remoteDeregistrator;
        private readonly PushNotificationSettings _settings;

        private string _deviceId;
		private readonly string _playerPrefsRemoteRegistrationId;
	}
}
