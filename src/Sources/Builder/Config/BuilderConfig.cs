/*
 * Groups the builder's barn product config and field config on one component.
 */
using Sources.Builder.Config.DeveloperTools;
using UnityEngine;

namespace Sources.Builder.Config
{
	public class BuilderConfig : MonoBehaviour
	{
		public BarnProductConfig barnProducts;
		public FieldConfig fieldConfig;
	}

}
