/*
 * On Start, routes this GGButton's clicks to onCloseClick of the PopUpBackground found under the
 * nearest parent PopUpHolder; if the button, holder or background is missing, nothing is wired.
 */
using UnityEngine;

namespace Sources.PopUps.SaleWithBoostersPopUp
{
    public class SaleCloseButton : MonoBehaviour
    {
        private void Start()
        {
            PopUpHolder popUpHolder = gameObject.GetComponentInParent<PopUpHolder>();
            GGButton btnClose = gameObject.GetComponent<GGButton>();
            
            if (popUpHolder != null && btnClose != null)
            {
                PopUpBackground background = popUpHolder.gameObject.GetComponentInChildren<PopUpBackground>();

                if (background != null)
                {
                    btnClose.signalOnClick.AddListener(background.onCloseClick);
                }
            }
        }
    }
}
