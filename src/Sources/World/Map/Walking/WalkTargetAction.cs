/*
 * Options for orienting a hero at a walk target: automatic, toward the camera, toward the target,
 * or a fixed angle.
 */
namespace Sources.World.Map.Walking
{
    public enum WalkTargetAction
    {
        Auto, RotateToCamera, FaceTarget,  Angle270, Angle180
    }
}
