// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): graphics hold what they would draw;
// a Button runs its onClick listeners when a click reaches it while it is active and enabled.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        Material m_Material;

        public Material material
        {
            // A new Material is made when none is set, where Unity returns its default material.
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity also requires the button to be interactable here.
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }
}
