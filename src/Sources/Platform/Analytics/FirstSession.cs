/*
 * Tracks a one-time, ordered funnel of onboarding steps and sends each step to Statistics2 at most
 * once across runs. init must run first, because it loads the persisted done mask through
 * KeyValue. Until then doneMask is null and every step report is ignored. A report backfills lower
 * unmarked steps as skipped, saves the mask, and logs the step with the time since the previous
 * one. The last step also logs completion and closes the funnel for good.
 */
namespace Sources.Platform.Analytics
{
    public static class FirstSession
    {
        public static void logFirstSessionStep(FirstSessionEvent.Info sessionEvent)
        {
            if (isFirstSessionFinished())
                return;

            int stepId = sessionEvent.id;
            // Only ids from 1 to MAX_EVENT_ID - 1 that are not yet marked get through, so repeated
            // and out-of-range ids are dropped without a message.
            if (doneMask != null && stepId > 0 && stepId < MAX_EVENT_ID && doneMask[stepId] == 0)
            {
                // Index 0 is never used. For example, reporting 5 after 2 logs 3 and 4 as
                // "SkippedTo_5" with duration -1.
                for (int i = 1; i < stepId; ++i)
                {
                    if (doneMask[i] == 0)
                    {
                        doneMask[i] = 1;
                        Statistics2.logFirstSessionStep(i, "SkippedTo_" + stepId, -1);
                    }
                }

                if (stepId > lastReportedStep)
                    lastReportedStep = stepId;

                doneMask[stepId] = 1;
                saveDoneMask();

                var now = TimeUtilsMS.Now;
                eventTime[stepId] = now;
                long duration = -1;
                // eventTime lives only in memory, so a duration is sent only when the previous id
                // was reported in this run. A step right after a skipped one gets -1.
                if (stepId > 1 && eventTime[stepId - 1] != 0)
                {
                    duration = now - eventTime[stepId - 1];
                }
                duration = roundMiliseconds(duration);
                Statistics2.logFirstSessionStep(stepId, sessionEvent.title, duration);

                // With MAX_EVENT_ID at 51 this is id 50, the same mask slot isFirstSessionFinished
                // checks.
                if (stepId + 1 == MAX_EVENT_ID)
                {
                    Statistics2.logFirstSessionFinish(FirstSessionFinishReason.Completed, stepId, sessionEvent.title);
                }
            }
        }

        private static System.Collections.Generic.List<int> doneMask = null;
        private static readonly System.Collections.Generic.List<long> eventTime = fillWithZeroes(MAX_EVENT_ID, 0L);

        private const int MAX_EVENT_ID = FirstSessionEvent.LastId;
        private const string STORAGE_ID = "firstSession";

        private static bool isInitDone = false;
        private static int lastReportedStep = 0;

        private static bool isFirstSessionFinished()
        {
            if (doneMask != null && doneMask[FirstSessionEvent.LastId - 1] == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Truncates positive values down to whole 100 ms, so 1234 becomes 1200; 0 and -1 pass
        /// through unchanged.
        /// </summary>
        private static long roundMiliseconds(long ms)
        {
            if (ms > 0)
            {
                ms /= 100;
                ms *= 100;
            }

            return ms;
        }

        public static void init()
        {
            // The guard keeps repeated calls from reloading the mask over progress already made in
            // memory.
            if (!isInitDone)
            {
                isInitDone = true;
                readDoneMask();
            }
        }

        private static void readDoneMask()
        {
            string jsonString = KeyValue.readString(STORAGE_ID, null);
            if (jsonString == null)
            {
                doneMask = createEmptyDoneMask();
            }
            else
            {
                var jsonArray = new JSONArray(jsonString);
                doneMask = JSONArray.readInt(jsonArray);
                if (doneMask == null)
                {
                    doneMask = createEmptyDoneMask();
                }
                else
                {
                    // A stored array shorter than MAX_EVENT_ID is padded with zeros; a longer one
                    // is kept as is.
                    ensureSize(doneMask, MAX_EVENT_ID, 0);
                }
            }

            // Restores lastReportedStep as the highest marked index, or 0 when no index is marked.
            for (var i = 0; i < doneMask.Count; ++i)
            {
                if (doneMask[i] == 1)
                {
                    lastReportedStep = i;
                }
            }
        }

        private static System.Collections.Generic.List<int> createEmptyDoneMask()
        {
            return fillWithZeroes(MAX_EVENT_ID, 0);
        }

        private static void saveDoneMask()
        {
            if (doneMask != null)
            {
                var jsonArray = JSONArray.toArray(doneMask);
                var jsonString = jsonArray.ToString();
                KeyValue.writeString(STORAGE_ID, jsonString);
            }
        }

        /// <summary>
        /// Builds a list of length copies of value. It is used for the mask with 0 and for the
        /// timestamps with 0L.
        /// </summary>
        private static System.Collections.Generic.List<T> fillWithZeroes<T>(int length, T value)
        {
            var result = new System.Collections.Generic.List<T>(length);
            for (var i = 0; i < length; ++i)
            {
                result.Add(value);
            }

            return result;
        }

        private static void ensureSize<T>(System.Collections.Generic.ICollection<T> arr, int length, T defaultValue)
        {
            while (arr.Count < length)
            {
                arr.Add(defaultValue);
            }
        }
    }
}
