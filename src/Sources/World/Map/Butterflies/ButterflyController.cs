/*
 * Moves one butterfly between spots it is given. It waits in ReadyToGetDirection until
 * takeDirection hands it a spot, then flies there by turning gradually toward the spot and moving
 * along its current facing. On arrival it sits for a random 3 to 7 seconds and then becomes ready
 * again. Update drives this state machine each frame, and only the flying and resting states do
 * any work there. WorldButterflies reads _occupied_spot to decide which spots are taken, and sets
 * the spawn position through _iso_transform.
 */
using UnityEngine;
using Sources.World.Map.Isometry;
using Sources.World.Map.Entities;
using Sources.World.Map.Walking;

namespace Sources.World.Map.Butterflies
{
    public class ButterflyController : MonoBehaviour
    {
        /// <summary>
        /// A new butterfly starts ready and stays where it is until takeDirection gives it a spot.
        /// </summary>
        private enum State
        {
            FlyingToDestination,
            Resting,
            ReadyToGetDirection,
        }

        /// <summary>
        /// Read by WorldButterflies: a spot counts as taken while any butterfly holds it here.
        /// </summary>
        public SerObject _occupied_spot;
        public IsoTransform3D _iso_transform;
        public Material[] _materials;
        public SkinnedMeshRenderer _skinned_mesh_renderer;
        public Animator _animator;

        private const float SLOW_DOWN_DISTANCE = 0.5f;
        private const float MIN_TIME_SITTING = 3f;
        private const float MAX_TIME_SITTING = 7f;
        private const float FLY_UP_HEIGHT = 0.6f;
        private const float FLY_TO_THE_SPOT_SPEED = 0.4f;
        private const float WALK_SPEED_FLYING = 0.9f;
        private const float WALK_SPEED_SITTING = 0.25f;
        private const float _TURNING_SPEED = 100f;

        private State _current_state;
        private readonly Vector3 _INITIAL_FACE_DIRECTION = new Vector3(0, 0, 1f);

        private float _current_speed;
        private float targetHeight;
        private float restTime;

        private void Awake()
        {
            _iso_transform = GetComponent<IsoTransform3D>();
            _current_state = State.ReadyToGetDirection;
        }

        private void Start()
        {
            setRandomMaterial();
        }

        private void setRandomMaterial()
        {
            _skinned_mesh_renderer.materials = new Material[] {
                _skinned_mesh_renderer.materials[0],
                URandom.getArrayRandomElement(_materials)
            };
        }

        private void Update()
        {
            switch (_current_state)
            {
                case State.FlyingToDestination:
                    flyToTheSpot();
                    break;

                case State.Resting:
                    rest();
                    break;
            }
        }

        private void rest()
        {
            restTime -= Time.deltaTime;
            if (restTime < 0)
            {
                _current_state = State.ReadyToGetDirection;
            }
        }

        private float isoAngle(Vector3 a, Vector3 b)
        {
            return WalkController.AngleSigned(
                a,
                b,
                Vector3.up
            );
        }

        private void flyToTheSpot()
        {
            var offset = _occupied_spot.objectTransform.Position - _iso_transform.Position;

            var horizontal_delta = offset;
            horizontal_delta.y = 0;

            var target_distance = offset.magnitude;
            var horizontal_distance = horizontal_delta.magnitude;

            var angle = isoAngle(
                _INITIAL_FACE_DIRECTION,
                offset.normalized
            );

            var initial_angle = _iso_transform.Rotation;
            // Turning is capped at 100 degrees per second, and the step below follows next_angle
            // rather than the straight line to the spot, so the path curves while the butterfly
            // turns.
            var next_angle = Mathf.MoveTowardsAngle(initial_angle, angle, _TURNING_SPEED * Time.deltaTime);

            _iso_transform.Rotation = next_angle;

            var position_delta = Quaternion.AngleAxis(next_angle, Vector3.up) * _INITIAL_FACE_DIRECTION;
            position_delta.y = 0;

            float length = 1f;
            float height = 0f;
            float currentY = _iso_transform.Position.y;

            // Within 0.5 units horizontally the step shrinks as length = (0.1 + d) / 0.6, so d =
            // 0.5 gives 1.0, d = 0.2 gives 0.5 and d = 0 gives about 0.17; here the butterfly
            // descends only if the spot is lower. Farther away it climbs until it is 0.6 above its
            // takeoff height.
            if (horizontal_distance < SLOW_DOWN_DISTANCE)
            {
                length = (0.1f + horizontal_distance) / FLY_UP_HEIGHT;

                var spotY = _occupied_spot.objectTransform.Position.y;
                if (spotY < currentY)
                {
                    height = -1;
                }
            }
            else if (currentY < targetHeight)
            {
                height = 1;
            }

            Vector3 deltaHorizontal = position_delta.normalized * length * _current_speed * Time.deltaTime;
            Vector3 deltaVertical = Vector3.up * height * _current_speed * Time.deltaTime;

            _iso_transform.Position += deltaHorizontal + deltaVertical;
            // Arrival is judged on the full 3D distance, not the horizontal one.
            if (target_distance < 0.05f)
            {
                startSitting();
            }
        }

        private void startSitting()
        {
            _current_state = State.Resting;
            _animator.SetFloat("WalkSpeed", WALK_SPEED_SITTING);
            // Float Random.Range includes both ends, so a rest lasts 3 to 7 seconds.
            restTime = Random.Range(MIN_TIME_SITTING, MAX_TIME_SITTING);
        }

        public void takeDirection(SerObject spot)
        {
            // Calls are ignored while the butterfly is flying or resting, and a null spot leaves
            // it ready and unchanged.
            if (_current_state != State.ReadyToGetDirection) return;
            if (spot != null)
            {
                _occupied_spot = spot;
                startFlying();
            }
        }

        private void startFlying()
        {
            _current_state = State.FlyingToDestination;
            _animator.SetFloat("WalkSpeed", WALK_SPEED_FLYING);
            _current_speed = FLY_TO_THE_SPOT_SPEED;
            // The climb target is fixed at takeoff as the current height plus 0.6.
            targetHeight = _iso_transform.Position.y + FLY_UP_HEIGHT;
        }
    }
}
