/// <summary>
/// The hint on show: which piece, how it is used and the view that holds it.
/// </summary>
public class Hint
{
    public enum HintType
    {
        Tap,
        UseItem,
        GiveItem
    }

    public HintType hintType;
    public int viewId = -1;
    public string name;
    public BaseComponent component;

    public Hint(BaseComponent target)
    {
        component = target;
        name = target.componentId;

        if (target is Character)
            hintType = HintType.GiveItem;
        else if (target is Touchable && ((Touchable)target).touchableType == Touchable.TouchableType.UseTarget)
            hintType = HintType.UseItem;

        View view = target.GetComponentInParent<View>(true);
        if (view != null)
            viewId = view.id;
    }
}
