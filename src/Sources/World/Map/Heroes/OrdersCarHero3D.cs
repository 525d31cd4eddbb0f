// The orders car: it waits at its parking point (track "OrdersCar") with the reward of the last
// order on it, and drives to the exit point (track "OrdersCarExit") and back to deliver an order.
using Sources.Builder.Entities;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.Heroes.MapObjects
{
    public class OrdersCarHero3D : Hero3D
    {
        /// <summary>
        /// Track ids looked up on the world graph. A missing vertex is tolerated everywhere.
        /// </summary>
        private const string PARKING_TRACK = "OrdersCar";
        private const string EXIT_TRACK = "OrdersCarExit";

        public GameObject rewardOnCar;

        /// <summary>
        /// True while the car is parked. The reward model is shown only in that state.
        /// </summary>
        [System.NonSerialized] public bool isInParking;

        private GraphVertex getVertex(string trackId)
        {
            return parent.world.graph.getVertexByTrackId(trackId);
        }

        public void initCar()
        {
            GraphVertex parking = getVertex(PARKING_TRACK);
            // Without a parking vertex the car stays where it is but still counts as parked.
            if (parking != null)
                walkContorller.appearAtThePosition(parking, WalkTargetAction.Auto);
            isInParking = true;
        }

        public void showDeliveryAnimation(PlayerOrderReward reward, CallbackVoid callback)
        {
            GraphVertex exit = getVertex(EXIT_TRACK), parking = getVertex(PARKING_TRACK);
            // Marked away, with the reward hidden for the whole trip.
            isInParking = false;
            hideCarReward();
            CallbackVoid arrived = () =>
            {
                isInParking = true;
                refreshRewardOnTheCar();
                callback();
            };
            // If either vertex is missing, the trip is skipped and the arrival step runs at once,
            // so the callback still fires.
            if (exit == null || parking == null)
            {
                arrived();
                return;
            }
            // The return leg starts after the first walk whatever its success result, and arrival
            // ignores the second result as well.
            walkContorller.walkToGraphVertex(exit, WalkTargetAction.Auto,
                success => walkContorller.walkToGraphVertex(parking, WalkTargetAction.Auto, back => arrived()));
        }

        public void refreshRewardOnTheCar()
        {
            // Shown only while parked and while the player has a pending order reward.
            if (rewardOnCar != null)
                rewardOnCar.SetActive(isInParking && Api.Instance.currentPlayer.builder.orderReward != null);
        }

        public void hideCarReward()
        {
            if (rewardOnCar != null)
                rewardOnCar.SetActive(false);
        }
    }
}
