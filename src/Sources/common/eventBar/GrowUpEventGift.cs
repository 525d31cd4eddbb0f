/*
 * Holds the state layout that shows a gift slot as still to receive or already received.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.common.eventBar
{
    public class GrowUpEventGift : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum EventGiftState
        {
            ToReceive = 1,
            Received = 2
        }

        public StateLayout eventGiftStateLayout;
    }
}
