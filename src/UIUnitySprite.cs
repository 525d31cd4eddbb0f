/*
 * An NGUI widget whose sprite is drawn by Unity's SpriteRenderer on the same object (added when
 * missing), which follows the widget's sprite and colour.
 */
using UnityEngine;

public class UIUnitySprite : UIWidget
{
    private Sprite _sprite;

    public Sprite sprite2D
    {
        get { return _sprite; }
        set
        {
            _sprite = value;
            gameObject.AddMissingComponent<SpriteRenderer>().sprite = value;
            MarkAsChanged();
        }
    }

    public override Texture mainTexture
    {
        get { return _sprite != null ? _sprite.texture : null; }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            var c = color;
            c.a = finalAlpha;
            spriteRenderer.color = c;
        }
    }
}
