/// <summary>
/// Receives the events a BaseComponent dispatches to its listeners.
/// </summary>
public interface IComponentEventReceiver
{
    void ReceiveComponentEvent(BaseComponent component, BaseComponent.ComponentEventType evt, object value);
}
