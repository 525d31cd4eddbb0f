/*
 * Moves and turns a 3D object on the isometric map. Position goes straight through
 * Isometric.IsoToScreen, so depth is plain x+z with no anchor or constant. Rotation turns the
 * object about the up axis.
 */
using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public class IsoTransform3D : MonoBehaviour
    {
        private Vector3 _position;
        private float _rotation;

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                transform.position = Isometric.IsoToScreen(value);
            }
        }

        public float Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                transform.localRotation = Quaternion.AngleAxis(value, Vector3.up);
            }
        }
    }
}
