using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public static class IsPackageInstalled
{
    /// <summary>
    /// Set once at class load: Amazon when Unity IAP reports the Amazon store, and GooglePlay for
    /// every other store.
    /// </summary>
    public static GameStore CurrentGameStore = getCurrentGameStore();

    private static GameStore getCurrentGameStore()
    {
        var module = StandardPurchasingModule.Instance();
        AppStore store = module.appStore;

        switch (store)
        {
            case AppStore.AmazonAppStore:
                return GameStore.Amazon;

            default:
                return GameStore.GooglePlay;
        }
    }

    public enum OpenMode
    {
        StoreListing,
        Review
    }

	/// <summary>
	/// Returns false for any input, so the iosSchema branch of isPackageInstalled never reports an
	/// app as installed.
	/// </summary>
	public static bool canUseUrlSchema(string url)
    {
		return false;
    }

    private static List<string> _packages = null;

    /// <summary>
    /// The list is filled on the first read and kept for the rest of the process, so apps installed
    /// or removed afterwards are not reflected.
    /// </summary>
    private static List<string> installedPackages
    {
        get
        {
            if (_packages == null)
            {
                _packages = new List<string>();
                AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
                AndroidJavaObject packagesList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
                int count = packagesList.Call<int>("size");
                for (int i = 0; i < count; i++)
                {
                    AndroidJavaObject packageInfo = packagesList.Call<AndroidJavaObject>("get", i);

                    string package_id = packageInfo.Get<string>("packageName");
                    // Each PackageInfo is disposed as soon as its name is read, which releases its
                    // Java reference inside the loop.
                    packageInfo.Dispose();

                    _packages.Add(package_id);
                }
                cls.Dispose();
                activity.Dispose();
                packageManager.Dispose();
                packagesList.Dispose();
            }

            return _packages;
        }
    }

    public static void openUrl(string url)
    {
        Application.OpenURL(url);
    }

	public static bool isPackageInstalled(string package)
    {
        return installedPackages.Contains(package);        
    }

	public static bool isPackageInstalled(ApplicationPackage package)
    {
		if (package.androidPackage != null && isPackageInstalled(package.androidPackage))
        {
            return true;
        }
        if (package.iosSchema != null && canUseUrlSchema(package.iosSchema))
        {
            return true;
        }
        return false;
    }

	public static bool openPackageOrInstall(ApplicationPackage package)
    {
		if (isPackageInstalled(package))
        {
			if (openPackage(package))
				return true;
        }

		return openStore(package);
    }

    /// <summary>
    /// Asks the current activity to move its task to the background without finishing it; the JNI
    /// references are disposed afterwards.
    /// </summary>
    public static void moveGameToBackground()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call<bool>("moveTaskToBack", true);
        cls.Dispose();
        activity.Dispose();
    }

	public static bool openPackage(ApplicationPackage package)
    {
		if (package.androidPackage != null && isPackageInstalled(package.androidPackage))
		{
			return openAndroidPackage(package.androidPackage);
        }
        
		return false;
    }

	/// <summary>
	/// Returns true whenever androidPackage is set, whether or not the store link actually opened;
	/// it returns false only when androidPackage is null.
	/// </summary>
	public static bool openStore(ApplicationPackage package, OpenMode openMode = OpenMode.StoreListing)
    {
		if (package.androidPackage != null)
        {
            openStoreById(package.androidPackage, OpenMode.StoreListing);

			return true;
    }
    
		return false;
    }
    
    /// <summary>
    /// A package with no launch intent yields null, and a JNI exception is caught; both return
    /// false without starting an activity. The Java references are disposed on every path.
    /// </summary>
    private static bool openAndroidPackage(string package_id)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject intent = null;
        bool success = true;

        try
        {
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package_id);
            success = intent != null;
        }
        catch (Exception)
        {
            success = false;
        }

        if (success)
        {
            activity.Call("startActivity", intent);

            intent.Dispose();
        }

        cls.Dispose();
        activity.Dispose();
        packageManager.Dispose();

        return success;
    }

    private static void openStoreById(string store_id, OpenMode openMode = OpenMode.StoreListing)
    {
        if (CurrentGameStore == GameStore.Amazon)
            openUrl("amzn://apps/android?p=" + store_id);
        else
            openUrl("market://details?id=" + store_id);
    }
}
