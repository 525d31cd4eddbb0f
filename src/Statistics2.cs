/*
 * Static front door for analytics: every logging call is handed unchanged to one shared
 * Statistics2_Provider held in _redirect, and addProvider appends further providers to it. Player
 * data set before init is only stored, and it is pushed to the provider when init runs; after init
 * it is pushed at once through the userData setter. Version data starts as an empty VersionData
 * and is replaced by any non-null value passed to setPlayerContext or init. Obsolete overloads
 * only fill in null arguments or wrap a Unity IAP Product in UnityNativeProduct before calling the
 * current versions.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
 
public static class Statistics2
{
    #region public
 
    /// <summary>
    /// Runs before any member is used, so versionData is never null even when neither init nor
    /// setPlayerContext supplies one.
    /// </summary>
    static Statistics2()
    {
        versionData = new VersionData();
    }
 
    [Obsolete("Use new setPlayerContext with VersionData provided")]
    public static void setPlayerContext(Statistics2.UserData data)
    {
        setPlayerContext(data, null);
    }
   
    /// <summary>
    /// A null newVersionData keeps the current version data. Before init the data goes into the
    /// backing field only, so the provider is not told; init forwards it later. After init the
    /// property setter stores it and forwards it in one step.
    /// </summary>
    public static void setPlayerContext(Statistics2.UserData data, VersionData newVersionData)
    {
        if (newVersionData != null)
            versionData = newVersionData;
        
        if (_inited)
            userData = data;
        else
            _user_data = data;
    }
 
    [Obsolete("Please use new init method instead")]
    public static void init()
    {
        init(null);
    }
    
    /// <summary>
    /// Only the first call has any effect; a later call is ignored, including its version argument.
    /// Replaying _user_data through the setter is what delivers player data given earlier to
    /// setPlayerContext.
    /// </summary>
    public static void init(VersionData version)
    {
        if (!_inited)
        {
            _inited = true;
 
            if (version != null)
                versionData = version;
            
            if (_user_data != null)
                userData = _user_data;
        }
    }
 
    public static void addProvider(Statistics2_Provider provider)
    {
        _redirect.redirect.Add(provider);
    }
 
 
#region funnel
    /// <summary>
    /// The caller's instance itself is kept rather than a copy, so later logLevelUp calls change
    /// its level field.
    /// </summary>
    public class UserData
    {
        public string playerId;
        public int level;
        public int launch = 1;
    }
 
    /// <summary>
    /// Forwards only a strict rise: with stored level 3, logLevelUp(3) and logLevelUp(2) are
    /// dropped, while logLevelUp(4) sets the level to 4 and is forwarded. Nothing is logged until
    /// some UserData has been set. This check does not depend on init.
    /// </summary>
    public static void logLevelUp(int new_level)
    {
        if (_user_data != null && new_level > _user_data.level)
        {
            _user_data.level = new_level;
            _redirect.logLevelUp(new_level);
        }
    }
    
    public static UserData userData
    {
        get { return _user_data; }
        // Setting the property always notifies the provider, even for null or the same object;
        // setPlayerContext avoids this path before init.
        set
        {
            _user_data = value;
            _redirect.setUserData(_user_data);
        }
    }
    
    public static VersionData versionData { get; private set; }
 
#endregion

 
#region purchases
 
 
    public static void logRealMoneyPayment(string transactionId, string productId, InAppPrice price,
        string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        _redirect.logRealMoneyPayment(transactionId, productId, price, category, full_inapp_product,
            additionalArguments);
    }
 
    public static void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, 
            INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        _redirect.logRealMoneyPaymentCancel(transactionId, productId, price, category, full_inapp_product,
            additionalArguments);
    }
 
    public static void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price,
        string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        _redirect.logRealMoneyPaymentInitiated(transactionId, productId, price, category, full_inapp_product,
            additionalArguments);
    }
 
    [Obsolete("Use new version with additional arguments")]
    public static void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category,
        Product full_inapp_product)
    {
        // With a Product argument and null extras, this call resolves to the Product overload
        // below, which wraps the product before reaching the current version.
        logRealMoneyPayment(transactionId, productId, price, category, full_inapp_product, null);
    }
 
    [Obsolete("Use new version with additional arguments")]
    public static void logRealMoneyPaymentCancel(string productId, InAppPrice price, string category)
    {
        // The local is typed so the call binds to the INativeProduct overload; a bare null would
        // match both the INativeProduct and the Product overloads.
        INativeProduct nativeProduct = null;
        logRealMoneyPaymentCancel(null, productId, price, category, nativeProduct, null);
    }
 
    [Obsolete("Use INativeProduct version")]
    public static void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, 
        string category, Product full_inapp_product, StatisticsParameters additionalArguments)
    {
        logRealMoneyPaymentCancel(transactionId, productId, price, category, new UnityNativeProduct(full_inapp_product), additionalArguments);
    }
    
    [Obsolete("Use new version with INativeProduct")]
    public static void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price, 
        string category, Product full_inapp_product, StatisticsParameters additionalArguments)
    {
        logRealMoneyPaymentInitiated(transactionId, productId, price, category, new UnityNativeProduct(full_inapp_product), additionalArguments);
    }
    
    [Obsolete("Use INativeProduct version")]
    public static void logRealMoneyPayment(string transactionId, string productId, InAppPrice price,
        string category, Product full_inapp_product, StatisticsParameters additionalArguments)
    {
        logRealMoneyPayment(transactionId, productId, price, category, 
            new UnityNativeProduct(full_inapp_product), additionalArguments);
    }
 
 
#endregion
 
    /// <summary>
    /// buildVersion defaults to an empty string rather than null, so a default instance has no null
    /// fields.
    /// </summary>
    public class VersionData
    {
        public int analyticsInstallVersion;
        public int analyticsActiveVersion;
        public string buildVersion = String.Empty;
    }
    
    public static void logInnerMoneyPayment(string product_id, int product_quantity, 
        int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        _redirect.logInnerMoneyPayment(product_id, product_quantity, price_amount, price_currency_id, category, additionalArguments);
    }
    
    [Obsolete("Use logInnerMoneyPayment with additional parameters")]
    public static void logInnerMoneyPayment(string product_id, int product_quantity, 
        int price_amount, string price_currency_id, string category)
    {
        logInnerMoneyPayment(product_id, product_quantity, price_amount, price_currency_id, category, null);
    }
 
#region flow
 
    public static void logFlowPoint(string category, string name)
    {
        _redirect.logFlowPoint(category, name);
    }
 
#endregion
 
#region level
 
  
    public static void logTutorialStart(string tutorial_id)
    {
        _redirect.logTutorialStart(tutorial_id);
    }
    
    public static void logTutorialFinish(string tutorial_id, TutorialState state)
    {
        _redirect.logTutorialFinish(tutorial_id, state);
    }
    
    public static void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        _redirect.logLevelWin(level, additionalArguments);
    }
    
    public static void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        _redirect.logLevelLose(level, additionalArguments);
    }
    
    [Obsolete]
    public static void logLevelWin(int level)
    {
        logLevelWin(level, null);
    }
 
    [Obsolete]
    public static void logLevelLose(int level)
    {
        logLevelLose(level, null);
    }
    
    public static void logEvent(string name, StatisticsParameters parameters)
    {
        _redirect.logEvent(name, parameters);
    }
 
#endregion
 
#region first session
    public static void logFirstSessionStep(int stepId, string stepName, long stepDurationMiliseconds)
    {
        _redirect.logFirstSessionStep(stepId, stepName, stepDurationMiliseconds);
    }
    
    public static void logFirstSessionFinish(FirstSessionFinishReason reason, int lastEventId, string lastEventTitle)
    {
        _redirect.logFirstSessionFinish(reason, lastEventId, lastEventTitle);
    }
 
#endregion
 
#region service
 
    public static void logServiceEvent(string type)
    {
        _redirect.logServiceEvent(type);
    }
 
#endregion
 
#region event_aha_moment
 
    public static void logAhaMoment()
    {
        _redirect.logAhaMoment();
    }
 
#endregion

 
#endregion
 
#region private
 
    private static UserData _user_data;
    /// <summary>
    /// Created once with the type and never replaced, so providers added through addProvider stay
    /// registered for the life of the app.
    /// </summary>
    private static readonly Statistics2_Provider _redirect = new Statistics2_Provider();
 
    /// <summary>
    /// Decides whether player data is forwarded immediately or held until init.
    /// </summary>
    private static bool _inited = false;
 
#endregion
}
