using UnityEngine;

public class AimPanelProtocol : MonoBehaviour
{
}
