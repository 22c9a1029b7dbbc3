/// <summary>
/// In state 0, a successful Give switches the dog to state 1, makes it bark and disables it; in
/// every other case the base interaction runs.
/// </summary>
public class Dog : Character {
    internal override void Interact() {
        switch (state) {
            case 0:
                if (Give()) {
                    SetState(1);
                    Sounds.instance.Play("dogbark", 0.3f);
                    Enable(false, true);
                    return;
                }
                break;
        }

        base.Interact();
    }
}
