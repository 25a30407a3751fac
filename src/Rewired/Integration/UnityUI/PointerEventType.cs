/*
 * Names the two pointer sources, mouse and touch, with fixed codes 0 and 1.
 */
namespace Rewired.Integration.UnityUI {
    public enum PointerEventType {
        Mouse = 0,
	    Touch = 1,
    }
}
