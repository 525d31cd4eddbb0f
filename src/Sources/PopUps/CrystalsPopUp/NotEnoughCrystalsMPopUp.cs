/*
 * Shows the not-enough-crystals popup and reports its one button press through signalOnOktClick,
 * then hides itself.
 */
namespace Sources.PopUps.CrystalsPopUp
{
    public class NotEnoughCrystalsMPopUp : PopUp
    {
        public CandyButton upgrateButton;

        [UnityEngine.Header("Config")][System.NonSerialized]
        public SignalVoid signalOnOktClick = new SignalVoid();

        /// <summary>
        /// Sets the title and hooks the button; createPopUp runs it before the popup reaches the
        /// caller.
        /// </summary>
        void init()
        {
            title = Translation._("Not enough crystals");

            upgrateButton.signalOnClick.AddListener(onOkButtonClick);
        }

        void onOkButtonClick()
        {
            // Listeners are notified before hide, so they run while the popup is still open.
            signalOnOktClick.Invoke();

            hide();
        }

        public static void createPopUp ( GameScene parent, Callback <NotEnoughCrystalsMPopUp> callback )
        {
            openPopUp<NotEnoughCrystalsMPopUp>( parent, "NotEnoughCrystalsMPopUp",
                                               popup =>
                                               {
                                                   popup.init();

                                                    callback(popup);
                                               } );
        }
    }
}
