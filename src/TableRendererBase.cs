/*
 * NGUI widget base of TableRenderer: a UIWidget whose texture is set by its subclass
 * (TableRenderer sets mainTexture and fills the vertices in OnFill).
 */
using UnityEngine;

public class TableRendererBase : UIWidget
{
    [SerializeField] private Texture texture;

    public override Texture mainTexture
    {
        get { return texture; }
        set
        {
            if (texture != value)
            {
                texture = value;
                MarkAsChanged();
            }
        }
    }
}
