/*
 * Sets a label to its prefix followed by the formatted crystal count, and plays the crystals sound
 * through playEffectOnce with 1500 as its second argument.
 */
using Sources.Economics.Crystals;
using UnityEngine;

namespace Sources.Economics.Experience.UI
{
    public class CrystalsFlyingLabel : MonoBehaviour
    {
        public UILabel label;
        public AudioClip soundCrystalsFly;
        public string prefix = "+";

        public void setCrystals(int count)
        {
            label.text = prefix + NumbersFormat.formatLongNumber(count);
            
            SoundManager.playEffectOnce(soundCrystalsFly, 1500);
        }
    }
}
