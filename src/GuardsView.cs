using System.Linq;

/// <summary>
/// Complete once every guard has been given its item.
/// </summary>
public class GuardsView : Puzzle
{
    public Guard[] guards;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value)
    {
        base.ReceiveComponentEvent(component, evt, value);

        if (evt == ComponentEventType.Give && !isComplete && guards.All(guard => guard.gotItem))
            OnComplete();
    }
}
