/*
 * Shows a "+N" quantity, for example "+3" for 3, together with either the star or the experience
 * marker; create switches exactly one of the two on.
 */
using UnityEngine;

public class IconStatus : MonoBehaviour
{
    public CandyLabel quantityLabel;
    public Transform starLabel;
    public Transform experienceLabel;

    public enum IconStatusMode
    {
        StarLabel, ExperienceLavel
    }

    public void create (int quantity, IconStatusMode mode)
    {
        quantityLabel.text = "+" + quantity.ToString();
        
        if (mode == IconStatusMode.StarLabel)
        {
            starLabel.gameObject.SetActive(true);
            experienceLabel.gameObject.SetActive(false);
        } else
        {
            starLabel.gameObject.SetActive(false);
            experienceLabel.gameObject.SetActive(true);
        }

    }

}
