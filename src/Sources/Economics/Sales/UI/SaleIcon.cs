/*
 * The sale button on the map (a prefab from GlobalIconStorage.saleButtons with a SaleButton):
 * shows the running sale's title and countdown and opens its pop-up on click.
 */
using UnityEngine;

namespace Sources.Economics.Sales.UI
{
    public class SaleIcon : MonoBehaviour
    {
        public readonly SignalVoid signalOnClick = new SignalVoid();

        private ChooseLevelScene _scene;
        private Sale _sale;

        public void passInfo(ChooseLevelScene scene, Sale sale)
        {
            _scene = scene;
            _sale = sale;
            SaleButton button = GetComponent<SaleButton>();
            button.createSaleButton(sale);
            button.titleLabel.text = sale.info.getSaleIconTitle();
            button.signalSaleClick.AddListener(onClick);
            button.timerScript.signalOnTimeUp.AddListener(hide);
        }

        private void onClick()
        {
            signalOnClick.Invoke();
            _sale.info.createPopUp(_scene, _sale, () => { });
        }

        public void hide()
        {
            Destroy(gameObject);
        }
    }
}
