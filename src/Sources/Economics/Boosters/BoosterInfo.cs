/*
 * Holds a booster's display texts and builds a PaymentConfirmationInfo for buying a given
 * quantity. The icon is chosen from the booster: five boosters have an icon each, and any other
 * booster leaves the icon unset. purchaseLabel is used as both the success and the fail label.
 */
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.Economics.Boosters
{
    public class BoosterInfo
    {
        public Booster booster;

        public string title;
        public string description;

        public string purchaseLabel;

        public string usageDescription;

        public PaymentConfirmationInfo createConfirmation(int quantity)
        {
            var info = new PaymentConfirmationInfo();

            if (booster == Booster.Bomb)
                info.icon = PaymentConfirmationInfo.Icon.Booster_Bomb;
            else if (booster == Booster.Stripes)
                info.icon = PaymentConfirmationInfo.Icon.Booster_Stripes;
            else if (booster == Booster.Start_Moves5)
                info.icon = PaymentConfirmationInfo.Icon.Booster_Start_Moves5;
            else if (booster == Booster.Start_BombStripe)
                info.icon = PaymentConfirmationInfo.Icon.Booster_Start_BombStripe;
            else if (booster == Booster.Start_Super)
                info.icon = PaymentConfirmationInfo.Icon.Booster_Start_Super;

            // The same label serves both success and failure.
            info.failLabel = purchaseLabel;
            info.successLabel = purchaseLabel;
            info.quantity = quantity;

            return info;
        }
    }
}
