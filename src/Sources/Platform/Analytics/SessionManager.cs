/*
 * Counts app launches on the device: init reads the stored count, adds one and writes it back, so
 * getLaunchOnTheDevice returns 0 until init has run.
 */
using UnityEngine;

namespace Sources.Platform.Analytics
{
    public static class SessionManager
    {
        private static int _launch_number = 0;

        private const string _STORAGE_LAUNCH_ID_KEY = "launch_id";
        # region Public methods

        public static int getLaunchOnTheDevice()
        {
            return _launch_number;
        }

        public static void init()
        {
            _launch_number = KeyValue.readInt(_STORAGE_LAUNCH_ID_KEY, 0);
            _launch_number += 1;
            KeyValue.writeInt(_STORAGE_LAUNCH_ID_KEY, _launch_number);
        }

        # endregion
    }
}
