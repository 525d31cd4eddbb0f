/*
 * Loads a JSON text asset from Resources and turns it into a JSONSupport object. The object is
 * either new, built by JSONObject.read, or a given object filled in place through fromJSON. The
 * synchronous method returns the object. The coroutine reports progress at 10, 70 and 100 and
 * hands the object back through a Result holder, whose non-null value on entry is the object to
 * fill. Both unload the text asset once it has been parsed.
 */
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 1591
namespace Sources.Utilities.Loading
{
    public static class JsonResource
    {
        private const int STAGE_1 = 10;
        private const int STAGE_2 = 70;
        private const int STAGE_3 = 100;

        public static T readResouceFromFile<T>(string name, T baseObj = null) where T : JSONSupport, new()
        {
            TextAsset file = Resources.Load<TextAsset>(name);
            string json = file.text;
            JSONObject obj = new JSONObject(json);

            T result = new T();

            if (baseObj == null)
                result = JSONObject.read<T>(obj);
            else
            {
                result = baseObj;
                result.fromJSON(obj);
            }

            Resources.UnloadAsset(file);

            return result;
        }

        public static IEnumerator readResouceFromFileAsync<T>(string name, CallbackPercents percents, Result<T> outResult) where T : JSONSupport, new()
        {
            ResourceRequest request = Resources.LoadAsync<TextAsset>(name);
            yield return request;

            TextAsset file = request.asset as TextAsset;
            if (file != null)
            {
                string json = file.text;
                percents(STAGE_1);
                JSONObject obj = new JSONObject(json);

                percents(STAGE_2);
                // Gives up one frame between parsing the text and building the object.
                yield return null;

                T result = new T();
                if (outResult.value == null)
                    result = JSONObject.read<T>(obj);
                else
                {
                    result = outResult.value;
                    result.fromJSON(obj);
                }

                percents(STAGE_3);

                outResult.value = result;

                Resources.UnloadAsset(file);
            }
            else
            {
                // When the asset is missing, outResult keeps its value and no progress is
                // reported.
                Debug.LogException(new Exception("Can't load Resource " + name));
            }
        }

        public class Result<T>
        {
            public T value = default(T);
        }
    }
}
