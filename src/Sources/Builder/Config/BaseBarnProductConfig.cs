/*
 * Base component for a barn product's config, holding its two icon sprites.
 */
using UnityEngine;

namespace Sources.Builder.Config
{
	[DisallowMultipleComponent]
	public class BaseBarnProductConfig : MonoBehaviour
	{
		public Sprite icon;
		public Sprite iconWithStroke;
	}

}
