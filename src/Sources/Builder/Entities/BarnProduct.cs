/*
 * Barn product definition parsed from JSON. It has a translated title and static helpers that find
 * a product's icons through the builder config's barn product lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Builder.Config;
using Sources.Builder.Config.DeveloperTools;
using Sources.World.Map.Config;

namespace Sources.Builder.Entities
{
	public class BarnProduct : JSONSupport
	{
		public int id;
		public string idName;
		public string title => Translation._(idName);

		public int type;
		public int sellPrice;
		public int buyPrice;
		public int productionPrice;
		public int producedQuantity;
		public int experience;
		public List<ProductQuantity> ingredients;
		public int minLevel;

		private long time;
		/// <summary>
		/// The raw "time" value is kept private and is read only through timeModifier, which
		/// returns its argument unchanged.
		/// </summary>
		public long productionTime => timeModifier(time);

		public static long timeModifier(long time)
		{
			return time;
		}

		public override void fromJSON(JSONObject obj)
		{
			id = obj.getInt("id");
			type = obj.getInt("type");
			sellPrice = obj.getInt("sellPrice");
			buyPrice = obj.getInt("buyPrice");
			producedQuantity = obj.getInt("producedQuantity"); 
			productionPrice = obj.getInt("productionPrice");
			experience = obj.getInt("experience");
			minLevel = obj.getInt("minLevel");
			time = obj.getLong("time");
			idName = obj.getString("name");
			ingredients = JSONArray.read<ProductQuantity>(obj.getArray("ingredients"));
		}

		public static Sprite getIcon(BarnProduct product)
		{
			// A null product gives a null icon without doing a lookup.
			return product == null ? null : getIcon(product.id);
		}

		public static Sprite getIcon(int productId)
		{
			// Returns null when no config is registered for the id; getIconWithStroke does the
			// same for the stroked icon.
			BaseBarnProductConfig productConfig = MapConfig.Instance.builderConfig.barnProducts.getBarnProductConfig(productId);
			return productConfig != null ? productConfig.icon : null;
		}

		public static Sprite getIconWithStroke(int productId)
		{
			BaseBarnProductConfig productConfig = MapConfig.Instance.builderConfig.barnProducts.getBarnProductConfig(productId);
			return productConfig != null ? productConfig.iconWithStroke : null;
		}
	}
}
