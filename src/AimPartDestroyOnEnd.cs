/*
 * Calls parent.onHideFinished each time the Animator leaves the state this behaviour is attached
 * to, so parent must be assigned.
 */
using UnityEngine;

public class AimPartDestroyOnEnd : StateMachineBehaviour
{
    public ScoreAim parent;

    override
    public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        parent.onHideFinished();
    }
}
