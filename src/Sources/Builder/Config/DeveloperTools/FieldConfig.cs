/*
 * Holds the empty field sprite, its outline and the field icon.
 */
using UnityEngine;

namespace Sources.Builder.Config.DeveloperTools
{
	public class FieldConfig : MonoBehaviour
	{
		public Sprite emptyField;
		public Sprite emptyFieldOutline;

		public Sprite fieldIcon;
	}
}
