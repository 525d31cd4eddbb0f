using UnityEngine;

public static class ApiUserId {

    private const string _USER_ID_KEY = "UID4";

    // Insert code into AdId string to make it different from google_id (even if AdId has same value as Google Id).
    // We need to do this because user with same AdId on different countries can have different ids.
    private const string AD_ID_INSERT_CODE = "K8O5c4aBwY";
    private const int AD_ID_INSERT_CODE_INDEX = 6;

    private static string adIdBasedDeviceId = null;
    private static string _device_user_id;

    public static void init(CallbackVoid callback) {
        string userId = KeyValue.readString(_USER_ID_KEY, null);

        bool adPromiseScheduled = false;
        if (string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(adIdBasedDeviceId)) {
            adPromiseScheduled = requestAndSaveAdIdAsync(callback);
            if (!adPromiseScheduled) {
                Debug.Log("[DeviceID] Application.RequestAdvertisingIdentifierAsync is NOT supported on this platform");
            }
        }

        if (!adPromiseScheduled) {
            callback();
        }
    }

    static bool requestAndSaveAdIdAsync(CallbackVoid callback) {
        return Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, error) => {
            Debug.Log("[DeviceID] advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
            if (string.IsNullOrEmpty(advertisingId) || !trackingEnabled) {
                callback();
                return;
            }
            string generatedDeviceId = generateDeviceIdFromAdId(advertisingId);
            Debug.Log("[DeviceID] generatedDeviceId " + generatedDeviceId);
            adIdBasedDeviceId = generatedDeviceId;
            callback();
        });
    }

    static string generateDeviceIdFromAdId(string advertisingId) {
        // added identifier insertion with reversing string, so that new id will be unique and won't match with google_id
        char[] charArray = advertisingId.ToCharArray();
        System.Array.Reverse(charArray);
        string adIdStr = new string(charArray);

        string newId = adIdStr.Insert(AD_ID_INSERT_CODE_INDEX, AD_ID_INSERT_CODE);
        newId = Crypto.hash64(newId);

        return newId;
    }

    public static string getUserDeviceId() {
        if (_device_user_id == null) {
            _device_user_id = readUserDeviceId();
        }
        return _device_user_id;
    }

    private static string readUserDeviceId() {
        string userId = KeyValue.readString(_USER_ID_KEY, null);

        if (string.IsNullOrEmpty(userId)) {
            userId = getHardwareDeviceIndentifier();

            // Generate once for all games. If we generate it every time the game starts, and player restarts the game
            // frequently then he can trigger big amount of executing Mystery or Daily events.
            if (string.IsNullOrEmpty(userId)) {
                userId = generateRandomDeviceId();
            }
            saveDeviceId(userId);
        }

        return userId;
    }

    static void saveDeviceId(string id) {
        KeyValue.writeString(_USER_ID_KEY, id);
        KeyValue.flush();
    }

    static string getHardwareDeviceIndentifier() {
        string generatedDeviceId = adIdBasedDeviceId;

        if (generatedDeviceId != null) {
            Debug.Log("[DeviceID] Hardware Device ID=" + generatedDeviceId);
        }
        return generatedDeviceId;
    }

    private static string generateRandomDeviceId() {
        int rand_id = UnityEngine.Random.Range(10000000, 90000000);
        long timestamp = TimeUtilsMS.Now;
        string generatedDeviceId = "mb-" + rand_id + "-" + timestamp;
        Debug.Log("[DeviceID] Generate random Device ID=" + generatedDeviceId);
        return generatedDeviceId;
    }
}
