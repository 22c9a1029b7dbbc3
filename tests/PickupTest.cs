/*
 * Taps a pickable desk-top piece holding "Key" inside a desk view whose drawer starts disabled. It
 * expects the key in slot 0, the inventory event carrying it, the drawer enabled and the piece
 * destroyed.
 */
using UnityEngine;
using Xunit;

public class PickupTest
{
    [Fact]
    public void PressedPickablePutsItsItemIntoTheInventoryAndTellsItsView()
    {
        Level level = Game.Boot();
        SchoolDeskView view = Game.Add<SchoolDeskView>("DeskView", level);
        view.targetComponent = Game.Add<Touchable>("Drawer", view);
        view.targetComponent.isEnabled = false;
        Touchable pickup = Game.Piece<Touchable>("deskTop", view, view);
        pickup.touchableType = Touchable.TouchableType.Pickable;
        pickup.itemId = "Key";
        InventoryItem collected = null;
        EventManager.OnInventoryEvent += (type, item) => collected = item;

        Game.Tap(pickup);

        Assert.Equal(0, Inventory.instance.GetSlotPositionOfType("Key"));
        Assert.Equal("Key", collected.type);
        Assert.True(view.targetComponent.isEnabled);
        // Unity's bool conversion is false for a destroyed object.
        Assert.False(pickup);
    }
}
