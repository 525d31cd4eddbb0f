/*
 * Wraps an NGUI label that fills itself once in Awake from labelText, translated when
 * translateLabel is on, unless text was already assigned through the text property. After that
 * first fill, the label is left to code. setColor applies a direct colour and records it as
 * CustomColor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CandyLabel : MonoBehaviour
{

    /// <summary>
    /// Members without a value take the previous value plus one, so OpenLevelDark is 151 and
    /// Dialog_Text is 302. Values are not in declaration order.
    /// </summary>
    public enum LabelColor
    {
        PopUpLabelColor = 0,
        SceneLabelColor = 1,
        PopUpHighlightColor = 2,
        PopUpLightColor = 3,
        ScorePanelColor = 100,
        ScorePanel_ScoreColor = 101,
        
        OpenLevelLight = 150,
        OpenLevelDark,
        OpenLevelMeLight,
        OpeneLevelMeDark,
        CoinsPopUpColorHelper = 4,

        CandyLabelCoins = 160,
        CandyLabelStars = 170,
        Dialog_HeroName = 301,
        Dialog_Text,
        Dialog_Skip,
        PlayButtonColor = 400,
        CoinsPopUpColor = 5,
        ColorWin = 6,
        ColorLose = 7,
        RightPanelColor = 450,
        BlueColor = 500,
        TaskProgressColor = 550,
        DarkBrownColor = 575,
        CrystalColor = 600,
        CustomColor = 10000,
    }

    [Header("Label")] [SerializeField] private LabelColor labelColor;
    [SerializeField] public bool translateLabel;

    [Header("Pointers (do not change)")] [SerializeField] private UILabel label;
    /// <summary>
    /// Becomes true on any text assignment and after the first prepareLabel, so the label is filled
    /// from labelText at most once.
    /// </summary>
    bool _has_assigned = false;

    public string text {
        get {
            return label.text;
        }
        set {
            label.text = value;
            _has_assigned = true;
        }
    }

    [SerializeField] private string labelText = "Label";
    [SerializeField] private int labelMaxFontSize = 30;

    public string getLabelText()
    {
        return labelText;
    }

    public UILabel uilabel {
        get {
            return this.label;
        }
    }

    private void prepareLabel()
    {
        if (this._has_assigned)
        {
            // Строка управляется из скрипта.
            return;
        }
        _has_assigned = true;
        string st = labelText;
        if (translateLabel)
        {
            st = Translation._(st);
        }
        this.label.text = st;
    }

    public void setColor(Color color)
    {
        this.labelColor = LabelColor.CustomColor;
        this.label.color = color;
    }

    void Awake()
    {
        this.prepareLabel();
    }

}
