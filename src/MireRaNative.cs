/*
 * Bridges native platform events and store data into the game. A lazily created MireRaNative
 * component that persists across scenes keeps the push token, launch data and install referrer in
 * static properties, raises a signal after each is set, and routes JSON replies to one-shot string
 * callbacks by id. Alongside it, CurrencyFormat turns an InAppPrice into display text from a
 * per-currency symbol table, and InAppProduct, InAppGooglePlayInfo and UnityNativeProduct wrap
 * Unity IAP products and Google Play receipts.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class MireRaNative : MonoBehaviour
{
    /// <summary>
    /// Resets the static state when the type initializes; isInIosSimulator has a private setter and
    /// nothing else in this class assigns it, so it stays false.
    /// </summary>
    static MireRaNative()
    {
        pushToken = null;
        launchParams = null;
        installReferrer = null;
        isInIosSimulator = false;
	}

	/// <summary>
	/// Each of these signals fires only after its matching static value has been updated, so
	/// listeners read the new value.
	/// </summary>
	public SignalVoid signalOnTokenReceived = new SignalVoid();

	public SignalVoid signalOnOpenAppWithExtraData = new SignalVoid();

	public SignalVoid signalOnInstallWithReferrer = new SignalVoid();

	public static string pushToken
	{ 
		get; 
		set; 
	}

	/// <summary>
	/// When SecuredKeyValue is ready, the stored value is read with the in-memory token, or an
	/// empty string if that is null, as the second argument. Otherwise the in-memory token is
	/// returned and may be null.
	/// </summary>
	public string getPushNotificationToken()
	{
		if (SecuredKeyValue.isInitialized)
		{
			return SecuredKeyValue.readString("pushToken", pushToken ?? string.Empty);
        }
        else
        {
			return pushToken;
        }
    }

	/// <summary>
	/// The token is kept in memory first and persisted only when SecuredKeyValue is ready, and the
	/// signal fires in both cases.
	/// </summary>
	public void setPushNotificationToken(string token)
	{
		pushToken = token;

		if (SecuredKeyValue.isInitialized)
		{
			SecuredKeyValue.writeString("pushToken", pushToken);
		}

		signalOnTokenReceived.Invoke();
	}

	public static string launchParams
	{ 
		get; 
		set; 
	}

	public static string installReferrer
	{
		get;
		set;
	}

	public static bool isInIosSimulator
	{
		get;
		private set;
	}

	/// <summary>
	/// Ids count up from 1, so callbacks receive the ids cb1, cb2 and so on.
	/// </summary>
	private int nextCallbackId = 1;

	public delegate void StringCallback(string param);
	
	private readonly Dictionary<string, StringCallback> stringCallbacks = new Dictionary<string, StringCallback>();

	public string registerCallback(StringCallback cb)
	{
		string callbackId = "cb" + nextCallbackId;
		nextCallbackId++;
		this.stringCallbacks[callbackId] = cb;
		return callbackId;
	}

	/// <summary>
	/// Expects JSON with callbackId and payload, for example {"callbackId":"cb1","payload":"ok"},
	/// which calls the cb1 callback with "ok". A missing key, an empty id or an unknown id is
	/// silently ignored.
	/// </summary>
	public void messageFireCallback(string method)
	{
		if(string.IsNullOrEmpty(method))
			return;

		var json = new JSONObject(method);

		if(!json.hasKey("callbackId") || !json.hasKey("payload"))
			return;

		string callbackId = json.getString("callbackId");
		string payload = json.getString("payload");

		if(string.IsNullOrEmpty(callbackId))
			return;

		StringCallback cb = null;
		this.stringCallbacks.TryGetValue(callbackId, out cb);

		if(cb != null)
		{
			cb(payload);
			// Removal happens after the call, so each callback fires at most once. If the callback
			// throws, its entry stays in the dictionary.
			this.stringCallbacks.Remove(callbackId);
		}
	}

	public void onOpenAppWithExtraData(string extraData)
	{
		Debug.Log("[MireRaNative] onOpenApp with data: " + extraData);
		// The value is stored before the signal fires so that handlers can read launchParams.
		launchParams = extraData;
		signalOnOpenAppWithExtraData.Invoke ();
	}

	public void setInstallReferrer(string referrer)
	{
		Debug.Log("[MireRaNative] setInstallReferrer " + referrer);

		installReferrer = referrer;
		signalOnInstallWithReferrer.Invoke ();
	}

	/**
	 * Gets the device timezone offset from GMT/UTC in minutes.
	 * 
	 * @return The timezoneOffset.
	 */
	public static int getTimezoneOffset()
	{
		int timeZoneOffset = 0;

		// The using blocks dispose all three Java references even if a call throws.
		using (AndroidJavaClass calendarTimeZoneClass = new AndroidJavaClass("java.util.TimeZone"))
		using (AndroidJavaObject calendarTimeZone = calendarTimeZoneClass.CallStatic<AndroidJavaObject>("getDefault"))
		using (AndroidJavaObject calendar = new AndroidJavaObject("java.util.Date"))
		{
			long ticks = calendar.Call<long>("getTime");
			int offset = calendarTimeZone.Call<int>("getOffset", ticks);
			// Java's getOffset returns milliseconds for the current instant, including daylight
			// saving. For example, UTC+5:30 gives 19800000 ms, which divides down to 330 minutes.
			timeZoneOffset = offset / 1000 / 60;
		}

		return timeZoneOffset;
	}

    private static MireRaNative instance;
	/// <summary>
	/// The component is created on first access on its own GameObject and kept across scene loads.
	/// A destroyed component compares equal to null in Unity, so the next access creates a new one.
	/// </summary>
	public static MireRaNative Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = new GameObject("MireRaNativeObject");
				instance = obj.AddComponent<MireRaNative> ();
				DontDestroyOnLoad (obj);
			}
			
			return instance;
		}
	}

    private const string STORAGE_IS_NATIVE_APP_STORE_REVIEW_FAILED = "MireRaNative_reviewFailedToShow";
}


 /// <summary>
 /// Builds price text by rounding the amount, formatting it with the current culture and adding the
 /// currency symbol before or after it.
 /// </summary>
 public static class CurrencyFormat
    {
        /// <summary>
        /// pre puts the symbol before the amount, and nodecimal rounds to a whole number instead of
        /// two decimals.
        /// </summary>
        private class CurrencyInfo
        {
            public readonly string symbol;
            public readonly bool pre;
            public readonly bool nodecimal;

            public CurrencyInfo(string symbol, bool pre = false, bool nodecimal = false)
            {
                this.symbol = symbol;
                this.pre = pre;
                this.nodecimal = nodecimal;
            }
        }

        private static readonly Dictionary<string, CurrencyInfo> info;

        static CurrencyFormat()
        {

            Dictionary<string, CurrencyInfo> info = new Dictionary<string, CurrencyInfo>();
            info.Add("USD", new CurrencyInfo("$", true));
            info.Add("SGD", new CurrencyInfo("S$", true));
            info.Add("RON", new CurrencyInfo("LEU"));
            info.Add("EUR", new CurrencyInfo("€", true));
            info.Add("TRY", new CurrencyInfo("₺", true));
            info.Add("SEK", new CurrencyInfo("kr"));
            info.Add("ZAR", new CurrencyInfo("R", true));
            info.Add("BHD", new CurrencyInfo("BD", true));
            info.Add("HKD", new CurrencyInfo("HK$", true));
            info.Add("CHF", new CurrencyInfo("Fr."));
            info.Add("NIO", new CurrencyInfo("C$", true));
            info.Add("JPY", new CurrencyInfo("¥", true, true));
            info.Add("ISK", new CurrencyInfo("kr"));
            info.Add("TWD", new CurrencyInfo("NT$", true));
            info.Add("NZD", new CurrencyInfo("NZ$", true));
            info.Add("CZK", new CurrencyInfo("Kč", true));
            info.Add("AUD", new CurrencyInfo("A$", true));
            info.Add("THB", new CurrencyInfo("฿", true));
            info.Add("BOB", new CurrencyInfo("Bs", true));
            info.Add("BRL", new CurrencyInfo("B$", true));
            info.Add("MXN", new CurrencyInfo("Mex$", true));
            info.Add("ILS", new CurrencyInfo("₪", true));
            info.Add("JOD", new CurrencyInfo("JD"));
            info.Add("HNL", new CurrencyInfo("L", true));
            info.Add("MOP", new CurrencyInfo("MOP$", true));
            info.Add("COP", new CurrencyInfo("$", true));
            info.Add("UYU", new CurrencyInfo("$U", true));
            info.Add("CRC", new CurrencyInfo("₡", true));
            info.Add("DKK", new CurrencyInfo("kr"));
            info.Add("QAR", new CurrencyInfo("QR"));
            info.Add("PYG", new CurrencyInfo("₲", true, true));
            info.Add("EGP", new CurrencyInfo("E£", true));
            info.Add("CAD", new CurrencyInfo("C$", true));
            info.Add("LVL", new CurrencyInfo("Ls", true));
            info.Add("INR", new CurrencyInfo("₹", true));
            info.Add("LTL", new CurrencyInfo("Lt"));
            info.Add("KRW", new CurrencyInfo("₩", true, true));
            info.Add("GTQ", new CurrencyInfo("Q", true));
            info.Add("AED", new CurrencyInfo("AED"));
            info.Add("VEF", new CurrencyInfo("Bs.F.", true));
            info.Add("SAR", new CurrencyInfo("SR"));
            info.Add("NOK", new CurrencyInfo("kr"));
            info.Add("UAH", new CurrencyInfo("грн."));
            info.Add("DOP", new CurrencyInfo("RD$", true));
            info.Add("CNY", new CurrencyInfo("¥", true));
            info.Add("BGN", new CurrencyInfo("lev"));
            info.Add("ARS", new CurrencyInfo("$", true));
            info.Add("PLN", new CurrencyInfo("zł"));
            info.Add("GBP", new CurrencyInfo("£", true));
            info.Add("PEN", new CurrencyInfo("S/."));
            info.Add("PHP", new CurrencyInfo("PhP"));
            info.Add("VND", new CurrencyInfo("₫", false, true));
            info.Add("RUB", new CurrencyInfo("pyб"));
            info.Add("RSD", new CurrencyInfo("RSD"));
            info.Add("HUF", new CurrencyInfo("Ft", false, true));
            info.Add("MYR", new CurrencyInfo("RM", true));
            info.Add("CLP", new CurrencyInfo("$", true, true));
            info.Add("HRK", new CurrencyInfo("kn"));
            info.Add("IDR", new CurrencyInfo("Rp", true));
            CurrencyFormat.info = info;
        }

        /// <summary>
        /// An unknown code is added on first use with the code itself as a trailing symbol, so XYZ
        /// 5 formats as 5XYZ, and it is cached for later calls.
        /// </summary>
        private static CurrencyInfo getInfo(string currency)
        {
            if (!info.ContainsKey(currency))
            {
                info.Add(currency, new CurrencyInfo(currency, false));
            }
            return info[currency];
        }

        private static System.Globalization.CultureInfo _info;

        /// <summary>
        /// The culture is captured on first use and reused, so later changes to CurrentCulture do
        /// not affect formatting.
        /// </summary>
        private static System.Globalization.CultureInfo cultureInfo
        {
            get
            {
                if (_info == null)
                {
                    _info = System.Globalization.CultureInfo.CurrentCulture;
                }
                return _info;
            }
        }

        public static string format(InAppPrice price)
        {

            System.Globalization.CultureInfo info = cultureInfo;
            string currency = price.currency;
            // A null or empty code is logged as an exception and then formatted as USD rather than
            // failing.
            if (string.IsNullOrEmpty(currency))
            {
                Debug.LogException(new Exception("Missing curreny code. Price:" + price.amount));
                currency = "USD";
            }
            CurrencyInfo cinfo = getInfo(currency);
            decimal amount = price.amount;
            // decimal.Round with no mode rounds halves to even, so JPY 120.5 becomes 120. With
            // en-US, USD 4.99 becomes $4.99.
            if (cinfo.nodecimal)
            {
                amount = decimal.Round(amount);
            }
            else
            {
                amount = decimal.Round(amount, 2);
            }
            string result = amount.ToString(info);
            if (cinfo.pre)
            {
                return cinfo.symbol + result;
            }
            return result + cinfo.symbol;
        }
    }
   

    /// <summary>
    /// Amount and currency are fixed at construction. ToString formats on the first call and
    /// returns that cached text afterwards.
    /// </summary>
    public class InAppPrice
    {
        private readonly decimal _amount;
        private readonly string _currency = "USD";

        private string _str;

        public InAppPrice(decimal amount, string currency)
        {
            this._amount = amount;
            _currency = currency;
        }

        public decimal amount
        {
            get { return this._amount; }
        }

        public string currency
        {
            get { return _currency; }
        }


        public override string ToString()
        {
            if (_str == null)
            {
                _str = CurrencyFormat.format(this);
            }

            return _str;
        }
    }
   
public class InAppGooglePlayInfo
{
	public string signature;
	public string jsonData;

    /// <summary>
    /// Returns null unless both receipt and transactionID are set. The receipt's Payload field is
    /// itself a JSON string, so it is parsed a second time to read json and signature.
    /// </summary>
    public static InAppGooglePlayInfo getInfo(Product purchased_product)
    {
        if (purchased_product.receipt != null && purchased_product.transactionID != null)
        {
            var receipt = new JSONObject(purchased_product.receipt);

            String payload = receipt.getString("Payload");
            
            var json = new JSONObject(payload);

            return new InAppGooglePlayInfo
            {
                signature = json.getString("signature"),
                jsonData = json.getString("json")
            };
        }

        return null;
    }
}

public class InAppProduct
{
    public string id;

	public string storeId;

    public InAppPrice price;

	/// <summary>
	/// The getter unwraps nativeProduct and returns null when none is set or it does not hold a
	/// Product. The setter always wraps the value in a new UnityNativeProduct, even when the value
	/// is null.
	/// </summary>
	[Obsolete("Use nativeProductInstead", false)]
	public UnityEngine.Purchasing.Product storeProduct
	{ 
		get
		{ 
			if(nativeProduct != null)
			{
				return nativeProduct.getUnderlyingProduct() as UnityEngine.Purchasing.Product; 
			}
			return null;
		}
		set
		{ 
			nativeProduct = new UnityNativeProduct(value); 
       }
   }

    public INativeProduct nativeProduct;

	public bool isPending;

	public int category;

    /// <summary>
    /// Construction goes only through create, so price and category are always set together.
    /// </summary>
    private InAppProduct()
    {
    }

    [Obsolete("Pass category to purchase")]
    public static InAppProduct create(decimal price_value, string currency = "USD")
    {
		return create<int>(0, price_value, currency);
	}

	/// <summary>
	/// The category is stored as its ToInt32 value, so an enum member with value 3 becomes category
	/// 3; the obsolete overload passes 0.
	/// </summary>
	public static InAppProduct create<T>(T category, decimal price_value, string currency = "USD") where T : struct, IConvertible
	{
		var obj = new InAppPrice(price_value, currency);
		return new InAppProduct{ category = category.ToInt32(null), price = obj };
	}
}

/// <summary>
/// Adapts a Unity IAP Product to INativeProduct; transactionID is null when no product is held.
/// </summary>
public class UnityNativeProduct : INativeProduct
{
	private readonly UnityEngine.Purchasing.Product product;

	public UnityNativeProduct(Product product)
	{
		this.product = product;
	}

	public string transactionID
	{
		get
		{
			if(product != null)
			{
				return product.transactionID;
			}
			else
			{
				return null;
			}
		}
	}

	public object getUnderlyingProduct()
	{
		return product;
	}
}
