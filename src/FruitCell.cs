/*
 * Maps each layer id of one table cell to that layer's texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class FruitCell
{
	public Dictionary<int, LayerTexture> layerTextures = new Dictionary<int, LayerTexture>();
}
