/*
 * Base aim panel whose positions default to its own transform position and whose show and hide
 * hooks do nothing.
 */
using UnityEngine;

public class AimPanelProtocol : MonoBehaviour
{
    public virtual Vector3 getScorePosition()
    {
        return transform.position;
    }

    public virtual Vector3 getAimPosition(int slot)
    {
        return transform.position;
    }

    public virtual void showAim(int slot, AimPart aim)
    {
    }

    public virtual void hideAim(int slot)
    {
    }
}
