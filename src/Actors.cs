using UnityEngine;

/// <summary>
/// The actors of a dialogue are this object's children.
/// </summary>
public class Actors : MonoBehaviour
{
    public int Length
    {
        get { return transform.childCount; }
    }

    public Transform this[int index]
    {
        get { return transform.GetChild(index); }
    }
}
