using UnityEngine;

/// <summary>
/// This component has no behaviour and only marks the curved backdrop of a level.
/// </summary>
public class ForegroundRoot : MonoBehaviour
{
}
