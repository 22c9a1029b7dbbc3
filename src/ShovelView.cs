/*
 * View subclass with no behaviour beyond View's.
 */
using UnityEngine;

public class ShovelView : View {

}
