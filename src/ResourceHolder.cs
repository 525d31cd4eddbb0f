/*
 * Caches sprites by file name. addFile registers a key with a null sprite, and loading later fills
 * it with a sprite made from the Resources texture whose path is the key without its extension.
 * loadSync loads every missing entry at once. getLoadTask instead runs loadTextures as a coroutine
 * that reports percent progress and calls back once every request has finished. unload releases
 * each texture and resets its entry to null so it can be loaded again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceHolder {

	private bool isLoaded = false;
	private readonly Dictionary<string, Sprite> textures = new Dictionary<string, Sprite>();

	public ResourceHolder() {
	}

	public void addFile(string file) {
		// Adding a file that is already loaded resets its sprite to null.
		textures[file] = null;
	}

	public Sprite getTexture(string file) {
		if (textures.ContainsKey(file)) {
			return textures[file];
		}
		return null;
	}

	/**
	 * remove extension at the end
	 */
	private string getFileName(string file) {
		// The name is cut at the first dot: "dir/name.png" gives "dir/name", and a name starting
		// with a dot is kept whole.
		int j = file.IndexOf('.');
		if (j > 0) {
			return file.Substring(0, j);
		}
		return file;
	}

	private class TextureLoadingTask {
		public string key;
		public ResourceRequest request;
		public ResourceHolder parent;
		public bool isReady = false;

		public TextureLoadingTask() {
		}

		public void onReady() {
			Texture2D texture = request.asset as Texture2D;
			if (texture == null) {
				// On failure the entry stays null, yet the caller still counts it as loaded.
				Debug.LogException(new System.Exception("Can't load texture=" + key));
			} else {
				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				parent.textures[key] = sprite;
			}
		}
	}

	private IEnumerator loadTextures(CallbackPercents percents, CallbackVoid callback) {
		this.isLoaded = true;

		// total is a float so the percentage divides exactly: 1 of 3 reports 33. With no entries,
		// no progress is reported and the callback runs immediately.
		float total = textures.Count;
		int loaded = 0;

		List<string> keys = new List<string>(textures.Keys);

		List<TextureLoadingTask> tasksToProcess = new List<TextureLoadingTask>();
		foreach (string key in keys) {
			if (!isLoaded) {//terminate
				break;
			}

			Sprite sprite = textures[key];
			if (sprite == null) {

				//res/Levels/backs/k_b_003.png
				string localPath = getFileName(key);

				ResourceRequest request = Resources.LoadAsync(localPath);
				request.priority = 100;

				var task = new TextureLoadingTask();
				task.key = key;
				task.parent = this;
				task.request = request;

				tasksToProcess.Add(task);
			} else {
				loaded++;
				percents((int)(loaded * 100 / total));
			}
		}

		int readyTasks = 0;
		// Each sweep polls every pending request. When LoadingTimer gives no pause during a sweep,
		// one pause is yielded anyway, so the loop always hands control back between sweeps.
		while (readyTasks < tasksToProcess.Count) {
			bool pauseMade = false;
			foreach (var task in tasksToProcess) {
				if (LoadingTimer.isTimeForPause()) {
					yield return LoadingTimer.getPauseBreak();
					pauseMade = true;
				}
				// isReady ensures each task is finished and counted only once.
				if (!task.isReady && task.request.isDone) {
					task.isReady = true;
					readyTasks++;
					task.onReady();
					loaded++;
					percents((int)(loaded * 100 / total));
				}
			}
			if (!pauseMade) {
				yield return LoadingTimer.getPauseBreak();
			}
		}

		callback();
	}

	public void loadSync() {//KEY is a filename+extension
		List<string> keys = new List<string>(textures.Keys);

		// The keys are copied because textures is written inside this loop, which would break
		// enumeration of the live key collection.
		foreach (string key in keys) {
			Sprite sprite = textures[key];
			if (sprite == null) {
				string localPath = getFileName(key);
				Texture2D texture = Resources.Load<Texture2D>(localPath);
				if (texture == null) {
					Debug.LogError("Can't load texture=" + key);
					textures[key] = null;
				} else {
					Sprite sprite2d = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					textures[key] = sprite2d;
				}
			}
		}
	}

	public LoadingTask getLoadTask() {
		return new LoadingTaskSimple(delegate (CallbackPercents percents, CallbackVoid callback) {
			EachSecond.startCoroutine(loadTextures(percents, callback));
		}, null);
	}

	public void unload() {
		List<string> keys = new List<string>(textures.Keys);
		foreach (string key in keys) {
			Sprite sprite = textures[key];
			if (sprite != null) {
				// This releases the texture behind each loaded sprite.
				Resources.UnloadAsset(sprite.texture);
			}
			textures[key] = null;
		}
		isLoaded = false;
	}
}
