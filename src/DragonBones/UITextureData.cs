/*
 * Adds the atlas texture used to divide UVs and an extra scale multiplied into vertex size.
 */
using UnityEngine;

namespace DragonBones
{
      /// <summary>
      /// UITextureData
      /// </summary>  
    internal class UITextureData : TextureData
    {
        /// <summary>
        /// An Texture atlas object.
        /// </summary>
        public Texture2D atlasTexture;
        public float scale=1.0f;
    }
}
