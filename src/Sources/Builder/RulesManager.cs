/*
 * Holds the game's rules, read from the JSON resource named rules. The loading task fills them
 * asynchronously. If rules is read before that task finishes, the file is loaded synchronously
 * instead.
 */
using System.Collections;
using UnityEngine;

using Sources.Utilities.Loading;
using Sources.Builder.Entities;

namespace Sources.Builder
{
	public class RulesManager
	{
		static RulesManager instance = null;


		Rules rulesObject = null;


		/// <summary>
		/// While rulesObject is null, every access tries a blocking load again.
		/// </summary>
		public Rules rules
		{
			get
			{
				if (rulesObject == null)
					load();
				return rulesObject;
			}
		}



		public RulesManager()
		{
		}



		public LoadingTask getLoadingTask()
		{
			return new LoadingTaskCoroutineSimple(loadAsync);
		}
		void load()
		{
			rulesObject = JsonResource.readResouceFromFile<Rules>(FILE_NAME);
		}
		IEnumerator loadAsync(CallbackPercents progress)
		{
			var loadingResult = new JsonResource.Result<Rules>();
			yield return JsonResource.readResouceFromFileAsync<Rules>(FILE_NAME, progress, loadingResult);
			rulesObject = loadingResult.value;
		}



		const string FILE_NAME = "rules";

		public static RulesManager Instance
		{
			get
			{
				if (instance == null)
					instance = new RulesManager();
				return instance;
			}
		}
	}
}
