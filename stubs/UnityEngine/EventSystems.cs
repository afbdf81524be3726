// Stand-in for Unity's event system (UnityEngine.EventSystems). There is no ray to cast, so the
// host says which object the player gazes at; enter and exit go out as the gaze moves, and a click
// goes to the nearest click handler up from the gazed object while that object is active and, if it
// has a collider, the collider and a PhysicsRaycaster are enabled.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData { }

    public class PhysicsRaycaster : MonoBehaviour { }

    public static class EventSystem
    {
        static GameObject gazed;

        /// <summary>The object the player gazes at, or null.</summary>
        public static GameObject Gazed { get { return gazed != null ? gazed : null; } }

        public static void Gaze(GameObject target)
        {
            var old = Gazed;
            gazed = target;
            if (old == target) return;
            // As in Unity, objects that hold both the old and the new target get neither exit nor enter.
            for (var t = old != null ? old.transform : null; t != null && !IsAncestor(t, target); t = t.parent)
                foreach (var h in t.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
            for (var t = target != null ? target.transform : null; t != null && !IsAncestor(t, old); t = t.parent)
                foreach (var h in t.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
        }

        static bool IsAncestor(Transform t, GameObject of)
        {
            for (var p = of != null ? of.transform : null; p != null; p = p.parent)
                if (p == t) return true;
            return false;
        }

        /// <summary>Clicks the gazed object; false when nothing took the click.</summary>
        public static bool Click()
        {
            var target = Gazed;
            if (target == null || !target.activeInHierarchy) return false;
            var collider = target.GetComponent<Collider>();
            if (collider != null && (!collider.enabled || !Object.FindObjectsOfType<PhysicsRaycaster>().Any(p => p.enabled)))
                return false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<IPointerClickHandler>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                {
                    try { h.OnPointerClick(new PointerEventData()); }
                    catch (System.Exception e) { Engine.Report(e); }
                }
                return true;
            }
            return false;
        }
    }
}
