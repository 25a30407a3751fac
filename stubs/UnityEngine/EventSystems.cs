// Stand-in for UnityEngine.EventSystems: the current EventSystem keeps the selected object; with no pointer device,
// the pointer is over no UI object and UI raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public partial class EventSystem : Behaviour
    {
        static EventSystem cur;
        public static EventSystem current { get { if (cur == null) cur = new EventSystem(); return cur; } set { cur = value; } }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public bool IsPointerOverGameObject() => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }

    public partial class EventTrigger : MonoBehaviour
    {
        public virtual void OnPointerEnter(PointerEventData eventData) { }
    }
}
