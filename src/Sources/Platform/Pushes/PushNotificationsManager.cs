/*
 * Builds push notifications from content tables, queues them in memory and hands the queue to the
 * backend once a push token exists. Each schedule method picks a PushInfo entry;
 * createNotification turns it into a PushNotification with content and an absolute schedule;
 * schedule replaces any queued notification of the same type and optionally flushes. sendAll does
 * nothing without a token, so the static constructor subscribes to the token signal to flush
 * later. Failed sends go back into the queue unless a newer notification of that type has replaced
 * them.
 */
using Sources.api.entities;
using Sources.Managers.PushNotifications;
using System.Collections.Generic;
using UnityEngine;


namespace Sources.Platform.Pushes
{

    public static class PushNotificationsManager
    {
        private const string SYSTEM_ID_ANDROID = "gp";
        private const string SYSTEM_ID_IPHONE = "ios";
        private const string SYSTEM_ID_FACEBOOK = "fb";

        private const string PLAYER_NAME_KEY = "name";
        private const string PET_NAME_KEY = "dog";

        /// <summary>
        /// Every notification built here targets all three platform ids, and the same list instance
        /// is passed to each PushNotification.
        /// </summary>
        private static readonly List<string> allPlatforms = new()
        {
            SYSTEM_ID_ANDROID ,
            SYSTEM_ID_IPHONE  ,
            SYSTEM_ID_FACEBOOK,
        };

        /// <summary>
        /// Queue of notifications not yet accepted by the backend; schedule keeps at most one entry
        /// per pushTypeId, and the failure path in sendAll only re-adds a type that is not already
        /// queued.
        /// </summary>
        private static readonly List<PushNotification> pendingNotifications = new();

        #region Constructor

        /// <summary>
        /// Runs before the first use of the class, so queued notifications are flushed as soon as
        /// the native layer reports a push token.
        /// </summary>
        static PushNotificationsManager()
        {
            MireRaNative.Instance.signalOnTokenReceived.AddListener(onTokenReceived);
        }

        #endregion

        #region Notifications ids mapping

        /// <summary>
        /// Maps known construction task ids to their push ids; any other id, such as 20, falls
        /// through to buildingX, which is also the key used when cancelling it.
        /// </summary>
        private static string constructionTaskIdToPushId(int taskId)
        {
            if (taskId == 14) return "building1";
            if (taskId == 19) return "building2";
            if (taskId == 31) return "building3";
            if (taskId == 37) return "building4";
            return "buildingX"; //To reveal issue with notification scheduling.
        }

        #endregion

        #region Send/Schedule notifications

        private static void onTokenReceived()
        {
            sendAll();
        }

        public static void scheduleNotificationsOnAppLaunch()
        {
            Debug.Log("[PushNotifications] scheduleNotificationsOnAppLaunch");

            // Queues one notification per launch entry without sending, then adds the day0
            // notification, so the final sendAll submits them all in one batch.
            var allPushes = NotificationsInfoHolder.OnAppLaunchInfo;
            foreach (string pushId in allPushes.Keys)
            {
                PushInfo pushInfo = allPushes[pushId];
                
                createNotification(pushId, pushInfo, false, PushNotification.NightMode.morning);
            }
            
            // day 0
            createNotification("day0", NotificationsInfoHolder.day0Pushes, false,PushNotification.NightMode.morning);
            
            sendAll();
        }

        /// <summary>
        /// Named variants come first in the result, followed by every unnamed variant, and named
        /// ones are produced only when the player has a non-empty dialog name. A missing pet name
        /// maps the placeholder to the key text itself, so a player called Ann without a pet gets
        /// {name: Ann, dog: dog}.
        /// </summary>
        private static List<NotificationContent> getNotificationContent(PushInfo pushInfo)
        {
            List<NotificationContent> notificationContents = new();
            bool hasNamedVariants = pushInfo.namedVariants != null && pushInfo.namedVariants.Count > 0;
            if (hasNamedVariants)
            {
                //Construct names.
                string playerName = Api.Instance.currentPlayer.dialogName;
                string petName = Api.Instance.currentPlayer.petName;

                Dictionary<string, string> names = new();
                bool hasPlayerName = playerName != null && playerName.Length > 0;
                bool hasPetName = petName != null && petName.Length > 0;
                
                if (hasPlayerName)
                {
                    names.Add(PLAYER_NAME_KEY, playerName);
                }
                
                if (hasPetName)
                {
                    names.Add(PET_NAME_KEY, petName);
                }
                else
                {
                    names.Add(PET_NAME_KEY, PET_NAME_KEY);
                }
                
                if (hasPlayerName)
                {
                    //Named variants are used only if player name is present.
                    List<NotificationContent> namedContent = convertToNamed(pushInfo.namedVariants, names);
                    notificationContents.AddRange(namedContent);
                }
            }

            List<NotificationContent> unnamedContent = convert(pushInfo.unnamedVariants);
            notificationContents.AddRange(unnamedContent);

            return notificationContents;
        }

        /// <summary>
        /// The first delivery time is absolute: with Now at 1,000,000 ms and an interval of
        /// 3,600,000 ms, the notification is due at 4,600,000 ms. Repeat settings and night mode
        /// pass through unchanged.
        /// </summary>
        private static void createNotification(string pushId, PushInfo pushInfo, bool tryToSendImmediately, PushNotification.NightMode mode)
        {
            List<NotificationContent> notificationContents = getNotificationContent(pushInfo);

            PushNotification pushNotification = new(pushId, allPlatforms, notificationContents);
            long interval = TimeUtilsMS.Now + pushInfo.pushInfoParams.interval;
            long pushInterval = pushInfo.pushInfoParams.pushInterval;
            long repeatDiff = pushInfo.pushInfoParams.repeatDiff;
            pushNotification.setSchedule(interval, pushInfo.pushInfoParams.repeatTimes, pushInterval, repeatDiff, mode);
            schedule(pushNotification, tryToSendImmediately);
        }

        private static List<NotificationContent> convert(List<VariantInfo> variants)
        {
            List<NotificationContent> variantContent = new();
            foreach (VariantInfo variantInfo in variants)
            {
                variantContent.Add(variantInfo.assembleContent());
            }
            return variantContent;
        }

        private static List<NotificationContent> convertToNamed(List<VariantInfo> variants, Dictionary<string, string> names)
        {
            List<NotificationContent> variantContent = new();
            foreach (VariantInfo variantInfo in variants)
            {
                variantContent.Add(variantInfo.assembleContent(names));
            }
            return variantContent;
        }

        /// <summary>
        /// Overwrites the parameters on the PushInfo taken from the construction table before
        /// building the notification; the lookup uses the dictionary indexer, so a push id with no
        /// entry throws KeyNotFoundException.
        /// </summary>
        public static void scheduleConstructionNotification(PushInfo.PushInfoParams infoParams)
        {
            Debug.Log("[PushNotifications] scheduleConstructionNotification");

            Dictionary<string, PushInfo> constructionInfo = NotificationsInfoHolder.ConstructionInfo;

            string pushId = constructionTaskIdToPushId(infoParams.taskId);
            PushInfo pushInfo = constructionInfo[pushId];
            pushInfo.pushInfoParams = infoParams;
            createNotification(pushId, pushInfo, true, PushNotification.NightMode.morning);
        }

        /// <summary>
        /// Uses the same task-id mapping as scheduling, so the cancelled id matches the one that
        /// was queued and sent.
        /// </summary>
        public static void cancelConstructionPushNotification(int taskId)
        {
            string pushId = constructionTaskIdToPushId(taskId);
            cancelNotification(pushId);
        }

        public static void scheduleFullLivesNotification(PushInfo.PushInfoParams infoParams)
        {
            Debug.Log("[PushNotifications] scheduleFullLivesNotification");

            Dictionary<string, PushInfo> fullLivesInfo = NotificationsInfoHolder.FullLivesInfo;
            PushInfo pushInfo = fullLivesInfo["lives"];
            pushInfo.pushInfoParams = infoParams;
            createNotification("lives", pushInfo, true, PushNotification.NightMode.morning);
        }

        public static void scheduleUnlimitedLivesNotification(PushInfo.PushInfoParams infoParams)
        {
            Debug.Log("[PushNotifications] scheduleUnlimitedLivesNotification");

            Dictionary<string, PushInfo> unlimitedLivesInfo = NotificationsInfoHolder.UnlimitedLivesInfo;
            PushInfo pushInfo = unlimitedLivesInfo["unlimLives"];
            pushInfo.pushInfoParams = infoParams;
            createNotification("unlimLives", pushInfo, true, PushNotification.NightMode.cancel);
        }

        /// <summary>
        /// Drops the type from the local queue so a later flush does not resend it, and asks the
        /// backend to cancel it as well; the backend's result is ignored.
        /// </summary>
        public static void cancelNotification(string pushId)
        {
            pendingNotifications.RemoveAll(n => n.pushTypeId == pushId);
            Api.Instance.cancelNotification(pushId, success =>
            {
                //Do nothing.
            });
        }

        public static void scheduleDailyBonusNotification()
        {
            Debug.Log("[PushNotifications] scheduleDailyBonusNotification");

            Dictionary<string, PushInfo> dailyBonusInfo = NotificationsInfoHolder.DailyBonusInfo;
            PushInfo pushInfo = dailyBonusInfo["dailyBonus"];
            createNotification("dailyBonus", pushInfo, true, PushNotification.NightMode.deliver);
        }

        /// <summary>
        /// Replace-then-append keeps one queued entry per push type: rescheduling the lives push
        /// removes the older lives entry and puts the new one at the end.
        /// </summary>
        private static void schedule(PushNotification notification, bool tryToSendImmediately = true)
        {
            //Remove notification with the same pushTypeId.
            int index = -1;
            for (int i = 0; i < pendingNotifications.Count; i++)
            {
                if (pendingNotifications[i].pushTypeId == notification.pushTypeId)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                pendingNotifications.RemoveAt(index);
            }

            //Add notification to the list.
            pendingNotifications.Add(notification);
            if (tryToSendImmediately)
            {
                sendAll();
            }
        }

        private static void sendAll()
        {
            // Without a token nothing is sent and the queue stays intact until onTokenReceived
            // calls again.
            string pushToken = MireRaNative.Instance.getPushNotificationToken();
            Debug.Log($"[PushNotifications] sendAll hasPushToken={!string.IsNullOrEmpty(pushToken)}");
            if (string.IsNullOrEmpty(pushToken))
            {
                return;
            }

            if (pendingNotifications.Count == 0)
            {
                return;
            }

            // The queue is copied and cleared before the asynchronous request, so notifications
            // scheduled while it is in flight stay queued for the next flush.
            List<PushNotification> ToSend = new List<PushNotification>(pendingNotifications);
            pendingNotifications.Clear();
            
            Debug.Log($"[PushNotifications] start Schedule Push Notifications count={ToSend.Count}");
            Api.Instance.scheduleNotifications(ToSend, success =>
            {
                Debug.Log($"[PushNotifications] Schedule Push Notifications callback success={success}");
                if (!success)
                {
                    //Keep unsent notifications for the next attempt unless a newer one replaced them.
                    foreach (PushNotification n in ToSend)
                    {
                        // A notification of the same type scheduled during the request is newer,
                        // so the failed one is dropped rather than restoring a stale schedule.
                        if (!pendingNotifications.Exists(p => p.pushTypeId == n.pushTypeId))
                        {
                            pendingNotifications.Add(n);
                        }
                    }
                }
            });
        }

        #endregion
    }
}
