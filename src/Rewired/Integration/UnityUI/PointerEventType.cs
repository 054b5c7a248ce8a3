/*
 * Separates pointer input that comes from a mouse from pointer input that comes from touch.
 */
namespace Rewired.Integration.UnityUI {

    public enum PointerEventType {
        Mouse,
        Touch,
    }
}
