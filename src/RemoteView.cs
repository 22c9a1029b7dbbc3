/// <summary>
/// The remote's three buttons, one per floor (fire, water, heli). A button's state is 0 off,
/// 1 this floor or 2 used; only the current floor's unused button can be pressed.
/// </summary>
public class RemoteView : Puzzle
{
    public Touchable[] buttons;

    private int[] buttonStates = new int[3];
    private int floor;
    /// <summary>
    /// Condition 0: the current floor's function is already used.
    /// </summary>
    private bool[] conditions = new bool[1];

    public void SetButtonState(int button, int state)
    {
        buttonStates[button] = state;
        UpdateButtons();
    }

    public int GetButtonState(int button)
    {
        return buttonStates[button];
    }

    public void SetFloor(int floorNum)
    {
        floor = floorNum;
        UpdateButtons();
    }

    public void SetRemoteEnableConditions(int condition, bool flag)
    {
        conditions[condition] = flag;
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].Enable(i == floor && buttonStates[i] == 1 && !conditions[0], true);
    }
}
