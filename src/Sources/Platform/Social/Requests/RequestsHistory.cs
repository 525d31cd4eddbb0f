/*
 * Keeps, for each pair of request type and recipient, the time a request was last sent, so that
 * the same request can't be sent again to the same player within the interval. onRequestSent
 * records the send and canSendRequest checks it. toJSON saves only entries still inside the
 * interval, so expired ones disappear on the next save and load. Times come from TimeUtilsMS.Now,
 * which gives milliseconds.
 */
using System.Collections.Generic;

namespace Sources.Platform.Social.Requests
{
	public class RequestsHistory : JSONSupport
	{
		/// <summary>
		/// Length of the cooldown in milliseconds: 14,400,000 ms is 4 hours.
		/// </summary>
		public const long REQUESTS_INTREVAL = 14400000L;

		private readonly Dictionary<string, long> lastRequests = new Dictionary<string, long>();

		public RequestsHistory()
		{
		}

		/// <summary>
		/// The key joins the enum's integer and the recipient id; for example, type 2 and recipient
		/// "abc" give "2::abc".
		/// </summary>
		private string getToken(RequestType type, string toId)
		{
			int typeValue = (int)type;
			return typeValue + "::" + toId;
		}

		public void onRequestSent(RequestType type, string toId)
		{
			this.lastRequests[this.getToken(type, toId)] = TimeUtilsMS.Now;
		}

		public bool canSendRequest(RequestType type, string toId)
		{
			string token = this.getToken(type, toId);
			long lastSentTime = 0L;
			// A pair with no entry leaves lastSentTime at 0, so the elapsed time equals Now and the send is
			// allowed.
			this.lastRequests.TryGetValue(token, out lastSentTime);
			long elapsed = TimeUtilsMS.Now - lastSentTime;
			// A negative elapsed time, where the stored time is later than now, also allows
			// sending, so a clock that moves backwards can't block requests for good.
			return elapsed < 0L || elapsed >= REQUESTS_INTREVAL;
		}

		public override void fromJSON(JSONObject obj)
		{
			this.lastRequests.Clear();
			JSONArray array = obj.getArray("pairs");
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					JSONArray pair = array.getArray(i);
					// Inner arrays with fewer than two elements, and entries with a null key, are
					// skipped rather than failing the load.
					if (pair.Count >= 2)
					{
						string key = pair.getString(0);
						long sentTime = pair.getLong(1);
						if (key != null)
						{
							this.lastRequests[key] = sentTime;
						}
					}
				}
			}
		}

		public override JSONObject toJSON()
		{
			JSONObject jsonobject = new JSONObject();
			JSONArray jsonarray = new JSONArray();
			long now = TimeUtilsMS.Now;
			using (Dictionary<string, long>.Enumerator enumerator = this.lastRequests.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, long> keyValuePair = enumerator.Current;
					string key = keyValuePair.Key;
					long value = keyValuePair.Value;
					long elapsed = now - value;
					// Only entries whose cooldown is still running are written, which drops
					// expired and future-dated entries from the saved data.
					if (elapsed >= 0L && elapsed < REQUESTS_INTREVAL)
					{
						jsonarray.root.Add(new List<object>
						{
							key,
							value
						});
					}
				}
			}
			jsonobject.set("pairs", jsonarray);
			return jsonobject;
		}
	}
}
