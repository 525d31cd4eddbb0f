/*
 * Configurable NGUI button whose main label shows either fixed text, translated if asked, or a
 * coin count with an icon beside it in the CoinsOnly and CrystalsOnly styles. Coin counts go
 * through setCoinsQuantity into drawCoins, which defers any count set before Start and redraws
 * only when the value changes. labelTextFromScript marks the main label as owned by code, so
 * prepareLabel, run on every OnEnable, stops overwriting it with labelText.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class CandyButton : GGButton
{

    public enum Style
    {
        TitleOnly = 1,
        TitleWithLeftIcon = 5,
        TitleWithCoins = 2,
        TitleWithStars = 8,
        CoinsOnly = 3,
        CrystalsOnly = 4,
        SocialButton = 6,
        Custom = 7,
    }

    public enum Background
    {
        PrimaryColor,
        SecondaryColor,
        SocialColor,
        ThirdColor,
        Custom
    }

    #region main
    [Header("Main")]
    public Style buttonStyle = Style.TitleOnly;
    public Background backgroundStyle = Background.PrimaryColor;

    public bool translateLabel;

    [Header("Label")]
    public string labelText = "Label";
    public int labelMaxFontSize = 50;

    [Header("Icons")]
    public bool hasLeftIcon;
    public bool hasRightIcon;
    public Sprite leftIcon;
    public Sprite rightIcon;
    public float additionalLeftPadding;
    public float additionalRightPadding;

    [Header("Right Label")]
    public bool hasRightLabel;

    [Header("Colors")]
    public CandyLabel.LabelColor rightLabelColor = CandyLabel.LabelColor.CandyLabelCoins;

    [Header("Project config (change on empty prefab)")]
    public Sprite primaryColor;
    public Sprite secondaryColor;
    public Sprite socialColor;
    public Sprite socialIcon;
    public Sprite coinsIcon;
    public Sprite starIcon;
    public Sprite crystalIcon;

    [SerializeField]
    [HideInInspector]
    private float labelLeftPadding;
    [SerializeField]
    [HideInInspector]
    private float labelRightPadding;

    [Header("Pointers (do not change)")]
    public UI2DSprite background;
    public UI2DSprite leftIconPlace;
    public UI2DSprite rightIconPlace;
    public UILabel label;
    public UILabel rightLabel;

    #endregion

    private bool labelTextFromScript;
    private bool isStarted;
    /// <summary>
    /// Count queued by drawCoins before Start. -1 means nothing is queued, and Start draws only
    /// values of 0 or more.
    /// </summary>
    private int cointToDraw = -1;

    private bool isCoinsOnMainLabel()
    {
        if (buttonStyle == Style.CoinsOnly || buttonStyle == Style.CrystalsOnly)
        {
            return true;
        }
        return false;
    }

    private void prepareLabel()
    {
        if (!labelTextFromScript && !isCoinsOnMainLabel())
        {
            string st = labelText;
            if (translateLabel)
            {
                st = Translation._(st);
            }
            this.label.text = st;
        }
    }

    /// <summary>
    /// Reads and writes the main label only outside the coin styles. Writing turns translation off
    /// and marks the label as set from code.
    /// </summary>
    public string buttonText
    {
        get
        {
            if (!isCoinsOnMainLabel())
            {
                return this.label.text;
            }
            return String.Empty;
        }
        set
        {
            if (!isCoinsOnMainLabel())
            {
                translateLabel = false;
                labelTextFromScript = true;
                label.text = value;
            }
        }
    }

    public void setCoinsQuantity(int quantity)
    {
        if (lastLabelCoins == quantity)
        {
            return;
        }
        drawCoins(quantity);
    }

    void Start()
    {
        this.isStarted = true;
        if (this.cointToDraw >= 0)
        {
            drawCoins(this.cointToDraw);
        }
    }

    /// <summary>
    /// In the coin styles, 0 is shown as the translated "Free" and other counts through
    /// NumbersFormat.formatLongNumber, then the icon is realigned. Other styles put the plain
    /// number in rightLabel.
    /// </summary>
    private void drawCoins(int quantity)
    {
        if (!this.isStarted)
        {
            this.cointToDraw = quantity;
            return;
        }
        if (lastLabelCoins == quantity)
        {
            return;
        }

        if (buttonStyle == Style.CoinsOnly || buttonStyle == Style.CrystalsOnly)
        {
            if (quantity == 0)
            {
                label.text = Translation._("Free");
            }
            else
            {
                label.text = NumbersFormat.formatLongNumber(quantity);
            }
            labelTextFromScript = true;
            lastLabelCoins = quantity;
            alignCoinsIcon();
        }
        else
        {
            rightLabel.text = quantity.ToString();
            lastLabelCoins = quantity;
        }
    }

    private bool originalIconSaved;
    private Vector3 savedIconPosition;
    private float savedIconAbsolute = -1.0f;
    /// <summary>
    /// Starts at -100 so that the first real count always differs and gets drawn.
    /// </summary>
    private int lastLabelCoins = -100;

    /// <summary>
    /// The first call records the icon's position and the label's left anchor offset, and every
    /// call works from those saved values, so repeated calls do not shift things further. The icon
    /// is unanchored and made square at its current height, and the label's left edge moves right
    /// by 1.05 icon heights. The icon's x is set to half the text width plus 5% of its height, to
    /// the left. Example: with height 40 and text width 100, the label shifts by 42 and the icon x
    /// becomes -50 - 2 = -52.
    /// </summary>
    private void alignCoinsIcon()
    {
        if (!originalIconSaved)
        {
            this.originalIconSaved = true;
            this.savedIconPosition = this.rightIconPlace.transform.localPosition;
            this.savedIconAbsolute = label.leftAnchor.absolute;
        }

        int iconHeight = this.rightIconPlace.height;
        Vector3 newIconPosition = this.savedIconPosition;

        this.rightIconPlace.leftAnchor.target = null;
        this.rightIconPlace.rightAnchor.target = null;
        this.rightIconPlace.topAnchor.target = null;
        this.rightIconPlace.bottomAnchor.target = null;
        this.rightIconPlace.height = iconHeight;
        this.rightIconPlace.width = iconHeight;
        Vector2 labelSize = label.getTextSize();

        float padding = iconHeight * 1.05f;

        label.leftAnchor.Set(label.leftAnchor.relative, this.savedIconAbsolute + padding);
        label.UpdateAnchors();

        newIconPosition.x = -labelSize.x * 0.5f - iconHeight * 0.05f;
        this.rightIconPlace.transform.localPosition = newIconPosition;
    }



    void OnEnable()
    {
        this.prepareLabel();
    }

}
