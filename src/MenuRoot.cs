/*
 * Component with empty Start and Update that adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuRoot : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
