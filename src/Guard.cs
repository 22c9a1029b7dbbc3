/// <summary>
/// Takes its item when tapped while the item is selected, otherwise talks.
/// </summary>
public class Guard : Character
{
    internal override void Interact()
    {
        if (!gotItem && Give())
        {
            SetState(1);
            return;
        }

        base.Interact();
    }
}
