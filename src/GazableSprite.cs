using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item on the backdrop: a click asks the inventory whether it is listed, and a found item hides.
/// </summary>
[RequireComponent(typeof(CurvedSprite))]
public class GazableSprite : MonoBehaviour, Inventory.IItem, IPointerClickHandler
{
    public string Name
    {
        get { return gameObject.name; }
    }

    /// <summary>
    /// The middle of the curved patch in world space.
    /// </summary>
    public Vector3 Center
    {
        get { return transform.TransformPoint(GetComponent<CurvedSprite>().Center); }
    }

    public Texture Image
    {
        get { return GetComponent<CurvedSprite>().Sprite; }
    }

    public Vector2 Size
    {
        get { return GetComponent<CurvedSprite>().OriginalSize; }
    }

    public string Type { get; set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        BaseInventory.Instance.HandleClick(this, found =>
        {
            if (found)
                gameObject.SetActive(false);
        });
    }

    public override string ToString()
    {
        return gameObject.name;
    }
}
