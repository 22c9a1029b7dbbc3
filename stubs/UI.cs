// Stand-in for Unity's UI text and event system (UnityEngine.UI, UnityEngine.EventSystems): a
// Text is a UI graphic, and EventSystem.RaycastAll reports the texts under a screen point, which
// is how the game tells that the pointer is over UI. Own code from Unity's documented behaviour.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public bool raycastTarget = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        // An active text whose RectTransform (centre in screen pixels, sizeDelta as its size)
        // holds the pointer's position.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (Behaviour b in Engine.behaviours.ToArray())
            {
                UI.Text text = b as UI.Text;
                RectTransform rect = text == null ? null : text.transform as RectTransform;
                if (rect == null || !text.isActiveAndEnabled || !text.raycastTarget)
                    continue;
                Vector2 offset = eventData.position - (Vector2)rect.position;
                if (Mathf.Abs(offset.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(offset.y) <= rect.sizeDelta.y / 2)
                    raycastResults.Add(new RaycastResult { gameObject = text.gameObject, worldPosition = rect.position });
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector3 worldPosition;
        public float distance;
    }
}
