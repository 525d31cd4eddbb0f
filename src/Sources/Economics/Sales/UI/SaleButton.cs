/*
 * Shows the sale button with the sale's title and a countdown to its end, and passes clicks on
 * through signalSaleClick.
 */
using UnityEngine;

namespace Sources.Economics.Sales.UI
{
	public class SaleButton : MonoBehaviour
	{
		public CandyLabel titleLabel;
		public BackwardTimer timerScript;
		public Transform button;
		public UI2DSprite standardBackground;
		public UIButton standardButton;
		public GameObject backgroundEventDay;
		public CandyLabel titleLabelEventDay;
		public BackwardTimer timerScriptEventDay;

		public SignalVoid signalSaleClick = new SignalVoid();

		public void createSaleButton(Sale sale)
		{
			button.gameObject.SetActive(true);

			titleLabel.text = sale.info.getSaleTitle();
			// endTime is in milliseconds, the unit BackwardTimer compares with TimeUtilsMS.Now.
			timerScript.startTimer(sale.endTime);

			// Needs a GGButton on the same GameObject; GetComponent returns null without one, and
			// this line then throws.
			GetComponent<GGButton>().signalOnClick.AddListener(buttonClick);
		}

		public void hide()
		{
			// Logs and returns when the button reference is missing, so a missing reference does
			// not throw here.
			if (button == null)
			{
				Debug.LogError("button is null");
				return;
			}
			button.gameObject.SetActive(false);
		}

		private void buttonClick()
		{
			this.signalSaleClick.Invoke();
		}
	}
}
