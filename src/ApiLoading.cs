/*
 * Signs in for one loading step. Without internet it goes straight to offline play. Otherwise it
 * authenticates with the stored social data plus the device identity, and falls back to offline
 * play if that fails. onEnd calls the stored callback once and clears it.
 */
using System.Collections.Generic;
using Sources;

public class ApiLoading
{
	CallbackVoid _callback;

	public void performApiAuth(CallbackVoid callback)
	{
		_callback = callback;
		tryToAuthenticate();
	}

	void authenticateUsingData(CallbackSuccess callback)
	{
		Api.Instance.authenticate(ApiAuth.getFbData(), callback);
	}

	const string DeviceIdKey = "DEVICE_ID_KEY_PLACEHOLDER";

	static SocialAuthData getDeviceInfo()
	{
		string deviceId = ApiUserId.getUserDeviceId();
		// The token is a hash of the device id joined with a fixed key.
		string hashedDeviceId = Crypto.hash64(deviceId + DeviceIdKey);
		return new SocialAuthData()
		{
			providerId = "device",
			userId = deviceId,
			token = hashedDeviceId
		};
	}

	public static List<SocialAuthData> getAuthData(SocialAuthData fbData)
	{
		List<SocialAuthData> list = new List<SocialAuthData>();
		if(fbData is not null)
		{
			list.Add(fbData);
		}
		list.Add(getDeviceInfo());

		return list;
	}

	void startOfflineMode()
	{
		Api.Instance.authenticateOffline(delegate ()
		{
			onEnd();
		});
	}

	void onEnd()
	{
		if (_callback != null)
		{
			_callback();
			_callback = null;
		}
	}

	void tryToAuthenticate()
	{
		if (!ApiOnline.hasInternetConnection)
		{
			startOfflineMode();
		}
		else
		{
			authenticateUsingData(delegate (bool success)
			{
				if (!success)
				{
					startOfflineMode();
				}
				else
				{
					ApiOnline.setOnlineMode();
					onEnd();
				}
			});
		}
	}
}
