using UnityEngine;

/// <summary>
/// This component has no behaviour and only marks the dialogue canvas.
/// </summary>
public class ActorRoot : MonoBehaviour
{
}
