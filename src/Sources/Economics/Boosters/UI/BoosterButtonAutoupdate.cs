/*
 * Keeps a BoosterButton's quantity equal to the player's quantity of its booster.
 */
using UnityEngine;

namespace Sources.Economics.Boosters.UI
{
    public class BoosterButtonAutoupdate : MonoBehaviour
    {
        private BoosterButton _button;

        private void OnEnable()
        {
            // Fetched on each enable; the handler's null check covers an object that has no
            // BoosterButton.
            _button = GetComponent<BoosterButton>();
            BoosterManager.Instance.signalBoosterQuantityChanged.AddListener(onQuantityChanged);
            // The signal only reports later changes, so the current quantity is applied right
            // away.
            onQuantityChanged(_button.booster, BoosterManager.Instance.getBoosterQuantity(_button.booster));
        }

        private void OnDisable()
        {
            BoosterManager.Instance.signalBoosterQuantityChanged.RemoveListener(onQuantityChanged);
        }

        private void onQuantityChanged(Booster booster, int quantity)
        {
            // The signal fires for every booster, so only changes to this button's booster are
            // applied.
            if (_button != null && booster == _button.booster)
                _button.quantity = quantity;
        }
    }
}
