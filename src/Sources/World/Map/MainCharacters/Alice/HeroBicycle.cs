/*
 * Component on the bicycle prefab that sets the rider's temporary speed, 2 by default, when a ride
 * starts.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Alice
{
    public class HeroBicycle : MonoBehaviour
    {
        public float heroOnBicycleSpeed = 2f;

        public void startRide(Hero3D hero3D)
        {
            hero3D.setTemporarySpeed(heroOnBicycleSpeed);
        }
    }
}
