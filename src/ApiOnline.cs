/*
 * Tracks whether the backend can be reached by caching the result of a ping, re-running that ping
 * in the background when the cached answer is negative or the device loses its network, and stores
 * an offline player record under the device id. hasInternetConnection goes through isOnlineSync,
 * which reads the cache and may call planNetworkCheck, which in turn starts runOnlineCheck. The
 * is_online flag is kept apart from the ping cache, and setOnlineMode is what sets it here.
 */
using UnityEngine;

public class ApiOnline  {

    private static bool extended_check_done = false;
    private static bool extneded_check_online;
    private static bool extended_check_running;
    private static bool is_online;

    public static bool isOnline {
        get {
            return is_online;
        }
    }

    public static bool hasInternetConnection {
        get {
            // Each read may schedule a background ping with timeout 8.0 but returns at once with
            // the cached answer.
            return isOnlineSync(8.0f);
        }
    }

    private static bool hasNetwork() {
        NetworkReachability network = Application.internetReachability;
        if (network == NetworkReachability.NotReachable) {
            return false;
        }
        return true;
    }

    static private bool isOnlineSync(float timeout) {
        // Before the first ping has reported, the answer is an optimistic true, so early callers
        // are never told they are offline until a ping actually fails.
        if (extended_check_done) {
            // A cached positive result is reused without a new ping while the device still reports
            // a network. A negative result or a lost network schedules a new check, but this call
            // still returns the old cached value.
            if (!extneded_check_online || !hasNetwork()) {
                planNetworkCheck(timeout);
            }
            return extneded_check_online;
        } else {
            planNetworkCheck(timeout);
            return true;
        }
    }

    private static void planNetworkCheck(float timeout) {
        // With no network at all the cache is set to offline at once, without a ping.
        if (!hasNetwork()) {
            extended_check_done = true;
            extneded_check_online = false;
        } else if (!extended_check_running) {
            extended_check_running = true;

            runOnlineCheck(timeout, success => {
                extended_check_running = false;
            });
        }
    }

    public static void setOnlineMode() {
        Debug.Log("[ONLINE] entering online mode");
        is_online = true;
    }

    /// <summary>
    /// The cache is updated before the caller's callback runs, so isOnlineSync already reflects the
    /// new result inside that callback.
    /// </summary>
    public static void runOnlineCheck(float timeout, CallbackSuccess callback) {
        Api.Instance.apiPing(timeout, (success) => {
            extended_check_done = true;
            extneded_check_online = success;

            if (success) {
                Debug.Log("[ONLINE] network ready");
            }
            callback.Invoke(success);
        });
    }

    public static LoadingTask loadingCheckOnline() {
        // The loading task completes whatever the ping result is.
        return LoadingTaskSimple.create(callback => runOnlineCheck(8.0f, success=>callback()));
    }

    //----------------------OFFLINE-----------------------//
    static private string _offline_key;
    static public string offlineKey {
        get {
            // The device id is read once and then reused for the lifetime of the process.
            if (_offline_key == null) {
                _offline_key = ApiUserId.getUserDeviceId();
            }
            return _offline_key;
        }
    }


    private const string STORAGE_PLAYER = "off_player";

    /// <summary>
    /// The new player is marked as already in local time, so convertToLocalTime will leave its
    /// timestamps alone; created, lastUpdateTime and previousLaunch all share the same current
    /// time.
    /// </summary>
    public static Player createOfflinePlayer() {
        Player player = new Player();
        player.isLocalTime = true;
        player.playerId = offlineKey;
        player.photo = string.Empty;
        player.coins = 0;
        player.level = new System.Collections.Generic.List<int>();

        player.isMe = true;
        player.created = TimeUtilsMS.Now;
        player.lastUpdateTime = player.created;
        player.previousLaunch = player.created;

        return player;
    }

    public static Player offlinePlayer {
        get {
            // Both accessors pass the device id from offlineKey, so a stored player is found again
            // only while that id stays the same.
            return SecuredKeyValue.read<Player>(STORAGE_PLAYER, null, offlineKey);
        }
        set {
            SecuredKeyValue.write(STORAGE_PLAYER, value, offlineKey);
        }
    }
}
