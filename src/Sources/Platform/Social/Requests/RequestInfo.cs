/*
 * Stores one incoming social request as JSON and reads it back: who sent it, the sender's farm
 * level, avatar and photo, the request type, a token and the sender id. toJSON and fromJSON use
 * the same keys, so a saved object loads back with every field. The sender name is kept under the
 * key "name", not "senderName".
 */

namespace Sources.Platform.Social.Requests
{
	public class RequestInfo : JSONSupport
	{
		public string requestId;
		public string senderName;
		public int farmLevel;
		public int avatar;
		public string photo;
		public RequestType type;
		public string token;
		public string fromId;

		public RequestInfo()
		{
		}

		public override void fromJSON(JSONObject obj)
		{
			this.requestId = obj.getString("requestId");
			this.senderName = obj.getString("name");
			this.farmLevel = obj.getInt("farmLevel");
			this.avatar = obj.getInt("avatar");
			this.photo = obj.getString("photo");
			// The type is stored as the enum's integer value, the same number toJSON writes below,
			// and is turned back into a RequestType here.
			this.type = RequestInfo.getRequestType(obj.getInt("type"));
			this.token = obj.getString("token");
			this.fromId = obj.getString("fromId");
		}

		public override JSONObject toJSON()
		{
			JSONObject jsonobject = new JSONObject();
			jsonobject.set("requestId", this.requestId);
			jsonobject.set("name", this.senderName);
			jsonobject.set("farmLevel", this.farmLevel);
			jsonobject.set("avatar", this.avatar);
			jsonobject.set("photo", this.photo);
			// The enum is written as its integer so that getRequestType can read it back.
			jsonobject.set("type", (int)this.type);
			jsonobject.set("token", this.token);
			jsonobject.set("fromId", this.fromId);
			return jsonobject;
		}

		private static RequestType getRequestType(int id)
		{
			RequestType requestType = (RequestType)id;
			int num = (int)requestType;
			if (num == id && System.Enum.IsDefined(typeof(RequestType), requestType))
			{
				return requestType;
			}
			return RequestType.Unknown;
		}
	}
}
