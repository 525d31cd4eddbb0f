/*
 * Sets a label to its prefix, "+" by default, followed by the experience count in the shared
 * long-number format.
 */
using UnityEngine;

namespace Sources.Economics.Experience.UI
{
    public class ExperienceLabel : MonoBehaviour
    {
        public UILabel label;
        public string prefix = "+";

        public void setExperience(int count)
        {
            label.text = prefix + NumbersFormat.formatLongNumber(count);
        }
    }
}
