/*
 * Runs a three-floor puzzle level. Completed puzzles and component events (pickups, remote
 * buttons, elevator buttons) update progress flags, show a cut scene, and then call a follow-up
 * method by name through Invoke after a short delay. Those follow-ups animate scene objects with
 * LeanTween, change walkable areas through bit masks, and add or remove ids in the per-floor
 * interactable lists. An elevator trip disables every button, tweens the elevator and the player,
 * sets currentFloor at once, and ends in LoadFloor, which reapplies that floor's objects,
 * colliders, interactables, walkable areas and remote state from the shared flags. The level ends
 * only when the helipad is open, the helicopter number puzzle is solved (in either order), and the
 * case is in the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Level12 : Level
{
    /// <summary>
    /// View ids passed to views[...] and compared with puzzle.id. Some values are shared with the
    /// interactable ids below: GUARDS_VIEW and GUARDS are both 13, and FIRE_ALARM1_VIEW and
    /// FIRE_ALARM1 are both 15.
    /// </summary>
    private static int REMOTE_VIEW = 2;
    private static int HEXAGON1_COLUMN_VIEW = 6;
    private static int HEXAGON2_COLUMN_VIEW = 7;
    private static int SECRET_DESK_VIEW = 8;
    private static int BOOK_VIEW1 = 9;
    private static int BOOK_VIEW2 = 10;
    private static int BOOK_VIEW3 = 11;
    private static int BOOK_VIEW4 = 12;
    private static int GUARDS_VIEW = 13;
    private static int HELI_NUMBERS_VIEW = 14;
    private static int FIRE_ALARM1_VIEW = 15;
    private static int FIRE_ALARM2_VIEW = 24;
    private static int FIRE_ALARM3_VIEW = 25;
    private static int HEX_PUZZLE_VIEW = 16;
    private static int MEMORY_PUZZLE_VIEW = 17;
    private static int HEX_LOCK_PUZZLE_VIEW = 19;
    private static int HEX_LOCK_COMPLETE_VIEW = 20;
    private static int HINT_NUMBERS_VIEW = 23;
    private static int ELEVATOR_PANEL_VIEW = 18;

    //Interactables
    private static int TABLE = 1;
    /// <summary>
    /// Interactable ids passed to EnableInteractable. They are also stored in and removed from the
    /// per-floor lists that CallEnableFloorInteractables reapplies on each floor load.
    /// </summary>
    private static int COLUMNS = 5;
    private static int GUARDS = 13;
    private static int FIRE_ALARM1 = 15;
    private static int HEX_LOCK_PUZZLE = 19;
    private static int ID_CARD = 21;
    private static int EXIT = 26;
    private static int FIRE_ALARM2 = 24;
    private static int FIRE_ALARM3 = 25;

    //Cut Scenes
    private static int[] ELEVATOR_CUT_SCENES = new int[] { 39, 40, 41 };
    /// <summary>
    /// Cut scene ids passed to ShowCutScene or OpenView, or used as views[...] indexes.
    /// HELIPAD_CUT_SCENE and HELI_CUT_SCENE are used both ways.
    /// </summary>
    private static int FIRE_ALARM_CUT_SCENE = 26;
    private static int ELEVATOR_DOOR_CUT_SCENE = 27;
    private static int HEX_PUZZLE_CUT_SCENE = 28;
    private static int POOL_EXTRUDE_CUT_SCENE = 29;
    private static int HELIPAD_CUT_SCENE = 30;
    private static int HELI_CUT_SCENE = 31;
    private static int BRIDGE_CUT_SCENE = 32;
    private static int HEX_LOCK_DOOR_CUT_SCENE = 33;
    private static int GUARDS_CUT_SCENE = 34;
    private static int FIRE_ALARMS_ACTIVATE_CUT_SCENE = 35;

    //Components Ids
    private static string REMOTE_PICKUP_ID = "remote";
    /// <summary>
    /// componentId strings matched in ReceiveComponentEvent. FINAL_HINT is also an inventory item
    /// type, checked on Combine and removed when the helicopter lands.
    /// </summary>
    private static string FIRE_TOUCH = "fireTouch";
    private static string WATER_TOUCH = "waterTouch";
    private static string HELI_TOUCH = "heliTouch";
    private static string NUMBERS1_HINT = "hintDigits002";
    private static string NUMBERS2_HINT = "hintDigits001";
    private static string HINT_NUMBERS_HOLES = "hintNumbersSquares002";
    private static string FINAL_HINT = "HintNumbersFinal12";
    private static string CASE_PICKUP_TARGET = "case";
    private static string IDCARD_PICKUP_TARGET = "idCard";
    private static string HEX_FULL_PICKUP1 = "hexFull001";
    private static string HEX_FULL_PICKUP2 = "hexFull002";
    private static string SECRET_DESK_GLIMPSE = "glimpseBlue002";
    private static string BOOK_FINAL_PAPER = "page";

    /// <summary>
    /// Elevator button component ids. Index order 0, 1, 2 matches floorButtons and the floor
    /// numbers.
    /// </summary>
    private const string FLOOR_ONE_BUTTON = "elevatorButton001";
    private const string FLOOR_TWO_BUTTON = "elevatorButton002";
    private const string FLOOR_THREE_BUTTON = "elevatorButton003";

    //Areas
    private const int FIRST_FLOOR_AREA_MIB = (1 << 10) + (1 << 9);
    /// <summary>
    /// Walkable area masks for SetWalkableAreas, built by adding distinct bit values so that + acts
    /// like OR. For example, FIRST_FLOOR_AREA_OPENED is 512 + 1024 + 2048 = 3584. Every floor-one
    /// call site includes bit 10 once the MIB area has opened.
    /// </summary>
    private const int FIRST_FLOOR_AREA_CLOSED = (1 << 11) + (1 << 9);
    private const int FIRST_FLOOR_AREA_OPENED = (1 << 11) + (1 << 10) + (1 << 9);
    private const int SECOND_FLOOR_AREA_CLOSED = (1 << 9) + (1 << 11) + (1 << 12) + (1 << 16);
    private const int SECOND_FLOOR_AREA_OPENED = (1 << 9) + (1 << 11) + (1 << 12) + (1 << 13) + (1 << 16);
    private const int THIRD_FLOOR_CLOSED = (1 << 9) + (1 << 11) + (1 << 14) + (1 << 17);
    private const int THIRD_FLOOR_OPENED = (1 << 11) + (1 << 14) + (1 << 15) + (1 << 17);

    /// <summary>
    /// Travel distances: index 0 is for floors 0 and 1, index 1 for floors 1 and 2, index 2 for
    /// floors 0 and 2. Index 2 equals the sum of the other two, 4.3005 + 5.001 = 9.3015, so a
    /// direct trip lands where two single-floor trips would.
    /// </summary>
    private static readonly float[] ELEVATOR_MOVE_AMOUNTS = new float[] { 4.3005f, 5.001f, 9.3015f };
    /// <summary>
    /// Ambience volume per floor, indexed by currentFloor in LoadFloor. It rises from 0.04 on floor
    /// 0 to 0.3 on floor 2.
    /// </summary>
    private float[] floorHeliVolume = new float[] { 0.04f, 0.15f, 0.3f };

    /// <summary>
    /// Counts column puzzle completions. Reaching exactly 2 starts the bridge and column-lowering
    /// sequence.
    /// </summary>
    private int columnPuzzleSolved = 0;
    /// <summary>
    /// Zero-based floor index, 0 to 2. Set at the start of an elevator trip, not at its end.
    /// </summary>
    private int currentFloor = 0;
    /// <summary>
    /// Filled in Init with the button states read back from remoteView right after they are set to
    /// 1, 0, 0.
    /// </summary>
    private int[] remoteButtonStates = new int[3];

    /// <summary>
    /// Progress flags for the three remote actions. LoadFloor reads them to pick walkable masks and
    /// to reset remoteView.isComplete, and CheckRemoteUse reads all three.
    /// </summary>
    private bool fireAlarmsEnabled = false;
    private bool isElevatorDoorOpened = false;
    private bool isMIBAreaOpened = false;
    private bool isPoolExtruded = false;
    private bool isHelipadOpened = false;
    private bool heliLanded = false;
    private bool heliCalled = false;

    /// <summary>
    /// Both flags must be true before CheckFinalHintAndCasePickedUp hints the floor-three button.
    /// </summary>
    private bool isFinalHintPickedUp = false;
    private bool isCasePickedUp = false;
    private bool isRemotePickedUp = false;
    private bool isIDCardPickedUp = false;

    /// <summary>
    /// Incremented once per digit hint pickup. Two are needed, together with an opened elevator
    /// door, for the elevator hints.
    /// </summary>
    private int hintDigitsPickedUp = 0;
    /// <summary>
    /// Counts secret-desk events. Both the glimpse and the final page increment it, so any mix of
    /// four events clears the desk from the floor-one list.
    /// </summary>
    private int secretDeskBooksDone = 0;

    //Interactables
    public Interactable memoryPuzzle;
    /// <summary>
    /// Disabled in Init until the memory puzzle opens the elevator door. It also moves with the
    /// elevator in MoveElevatorToFloor.
    /// </summary>
    public Interactable elevatorPanel;
    public Interactable hexLockPuzzle;
    public Interactable guardsViewInteractable;

    //Views
    public GuardsView guardsView;

    //Touchables
    public Touchable remoteWaterTouch;
    public Touchable remoteHeliTouch;
    public Touchable hexLockPuzzleTouch;
    public Touchable hexFullTarget1;
    public Touchable hexFullTarget2;
    public Touchable[] bookPages;
    public Touchable idCardTouch;
    public Touchable hintNumberSquaresTouch;

    //Cut scenes
    public View[] elevatorFloorCutScenes;

    //Transforms
    public GameObject elevatorDoorBlocker;
    public GameObject waterSprinkler;
    public Animator couchGirl;
    public Transform[] couchGirlPath;
    public Vector3[] couchGirlRunPath;
    public GameObject[] redAlarm;
    public GameObject[] greenAlarm;
    public GameObject column1;
    public GameObject column2;
    public GameObject[] column1Objects;
    public GameObject[] column2Objects;
    public Touchable book2Page7;
    public Touchable book3Page3;
    public BaseComponent column1Touch;
    public BaseComponent column2Touch;
    public BaseComponent[] logTarget;
    public Slider pillow;
    public GameObject memoryPuzzleGate;
    public Touchable[] floorButtons;
    public Touchable[] remoteButtons;
    public RemoteView remoteView;
    public List<int> firstFloorInteractables;
    public List<int> secondFloorInteractables;
    public List<int> thirdFloorInteractables;
    public GameObject secondFloorObj;
    public GameObject thirdFloorObj;
    public GameObject[] secondFloorColliderObjs;
    public GameObject[] thirdFloorColliderObjs;
    public MeshCollider[] elevatorFloorColliders;
    public MeshCollider[] secondFloorColliders;
    public MeshCollider[] thirdFloorColliders;
    public Animator agent1;
    public Animator agent2;
    public GameObject mibBuilding;
    public GameObject mibAgent1;
    public GameObject mibAgent2;
    public GameObject briefCase;
    public GameObject buildingRoof;
    public GameObject hexPuzzleCap;
    public GameObject bridgePart1;
    public GameObject bridgePart2;
    public GameObject bridgePart3;
    public GameObject elevatorOjb;
    public GameObject elevatorPanelViewObj;
    public GameObject poolObj;
    public GameObject hexLockPuzzleObj;
    public GameObject hintSquareHoles;
    public Touchable caseUseTarget;
    public GameObject playerObj;
    public GameObject playerShadowObj;
    public GameObject girlInHeli;
    public GameObject heli;
    public GameObject heliShadow;
    public GameObject leftPad;
    public GameObject rightPad;

    //Camera
    public Camera hexPuzzleCam;

    /// <summary>
    /// The MIB interactable ids. They are disabled in Init, enabled when the MIB building emerges,
    /// and added to firstFloorInteractables once both columns are solved so that later floor-one
    /// loads keep them on. Their values coincide with SECRET_DESK_VIEW, GUARDS_VIEW and
    /// HEX_PUZZLE_VIEW.
    /// </summary>
    private int[] mibInteractablesIds = new int[] { 8, 13, 16 };

    /// <summary>
    /// Sets the starting state. LoadFloor runs first with currentFloor 0 and enables the whole
    /// first-floor list, so the disables that follow must come after it to override that list for
    /// the MIB, hex lock and exit ids.
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (!isElevatorDoorOpened)
        {
            elevatorPanel.Enable(false);
        }

        LoadFloor();
        EnableMIBInteractables(false);
        EnableInteractable(HEX_LOCK_PUZZLE, false);
        EnableInteractable(EXIT, false);

        // A near-zero duration hides the helicopter shadow almost immediately. CallDownHeli later
        // fades it back in.
        LeanTween.alpha(heliShadow, 0f, 0.001f);

        // Remote starts with floor 0 marked as 1 and the others as 0, the same pattern
        // CheckRemoteButtonStates produces for the current floor.
        remoteView.SetButtonState(0, 1);
        remoteView.SetButtonState(1, 0);
        remoteView.SetButtonState(2, 0);

        remoteButtonStates[0] = remoteView.GetButtonState(0);
        remoteButtonStates[1] = remoteView.GetButtonState(1);
        remoteButtonStates[2] = remoteView.GetButtonState(2);

        // LoadFloor just enabled the floor-0 elevator collider. It is switched off again here
        // until LowerElevatorDoorFloorOne turns it back on.
        elevatorFloorColliders[0].enabled = false;
        elevatorFloorColliders[0].gameObject.SetActive(false);
    }

    private void EnableMIBInteractables(bool state)
    {
        foreach (int i in mibInteractablesIds)
        {
            EnableInteractable(i, state);
        }
    }

    /// <summary>
    /// Combining items into the FINAL_HINT type makes the helicopter number puzzle skippable and
    /// hints it. The cast requires that view to be a Puzzle.
    /// </summary>
    internal override void HandleInventoryEvent(EventManager.InventoryEventType type, InventoryItem item)
    {
        base.HandleInventoryEvent(type, item);

        if (type == EventManager.InventoryEventType.Combine && item.type== FINAL_HINT)
        {
            ((Puzzle)views[HELI_NUMBERS_VIEW]).canSkip = true;
            EnableHint(views[HELI_NUMBERS_VIEW], true);
        }
    }

    /// <summary>
    /// Reacts only to Complete events. Each branch usually shows a cut scene, delays the matching
    /// sequence by the same time, and removes the solved id from its floor list so later floor
    /// loads do not re-enable it.
    /// </summary>
    internal override void HandlePuzzleEvent(EventManager.PuzzleEventType type, Puzzle puzzle, System.Object data)
    {
        base.HandlePuzzleEvent(type, puzzle, data);

        if (type == EventManager.PuzzleEventType.Complete)
        {
            if (puzzle.id == HEXAGON1_COLUMN_VIEW || puzzle.id == HEXAGON2_COLUMN_VIEW)
            {
                // Each column kills its own touch and returns from the puzzle view after 1s. Both
                // columns share the counter below.
                if (puzzle.id == HEXAGON1_COLUMN_VIEW)
                {
                    column1Touch.Kill(true);

                    Invoke("CallGoBack", 1f);
                }
                else
                {
                    column2Touch.Kill(true);

                    Invoke("CallGoBack", 1f);
                }

                columnPuzzleSolved++;

                // The second completion triggers the bridge cut scene and LowerColumns after 2s.
                // It also swaps COLUMNS for the MIB ids in the floor-one list.
                if (columnPuzzleSolved == 2)
                {
                    ShowCutScene(BRIDGE_CUT_SCENE, 2f);

                    Invoke("LowerColumns", 2f);
                    EnableInteractable(COLUMNS, false);
                    firstFloorInteractables.Remove(COLUMNS);

                    foreach (int id in mibInteractablesIds)
                    {
                        firstFloorInteractables.Add(id);
                    }

                    AnalyticsManager.TrackCustomEvent(AnalyticsManager.SOLVE_HEX_COLUMN_PUZZLES);
                }
            }
            else if (puzzle.id == HEX_PUZZLE_VIEW)
            {
                ShowCutScene(HEX_PUZZLE_CUT_SCENE, 1f);

                Invoke("RemoveHexPuzzleCapSequence", 1f);
                firstFloorInteractables.Remove(HEX_PUZZLE_VIEW);

                AnalyticsManager.TrackCustomEvent(AnalyticsManager.SOLVE_HEX_ROTATOR_PUZZLE);
            }
            else if (puzzle.id == GUARDS_VIEW)
            {
                ShowCutScene(GUARDS_CUT_SCENE, 1f);

                Invoke("GuardsMoveSequence", 1f);
                firstFloorInteractables.Remove(GUARDS);
            }
            else if (puzzle.id == MEMORY_PUZZLE_VIEW)
            {
                ShowCutScene(ELEVATOR_DOOR_CUT_SCENE, 1f);

                Invoke("LowerElevatorDoorFloorOne", 1f);

                EnableInteractable(MEMORY_PUZZLE_VIEW, false);
                firstFloorInteractables.Remove(MEMORY_PUZZLE_VIEW);

                AnalyticsManager.TrackCustomEvent(AnalyticsManager.SOLVE_MEMORY_WALL_PUZZLE);
            }
            else if (puzzle.id == HELI_NUMBERS_VIEW)
            {
                // Recorded even when the helipad is still closed, so that HeliPadSequence can call
                // the helicopter down later.
                heliCalled = true;

                // With the pad already open, the floor-three area is closed during the landing cut
                // scene. CallDownHeli restores THIRD_FLOOR_OPENED.
                if (isHelipadOpened)
                {
                    //Hardcore disable floor area
                    SetWalkableAreas(THIRD_FLOOR_CLOSED);

                    ShowCutScene(HELI_CUT_SCENE, 2f);

                    Invoke("CallDownHeli", 2f);
                }
            }
            else if (puzzle.id == FIRE_ALARM1_VIEW || puzzle.id == FIRE_ALARM2_VIEW || puzzle.id == FIRE_ALARM3_VIEW)
            {
                ShowCutScene(FIRE_ALARM_CUT_SCENE, 1f);

                Invoke("ActivateAlarms", 1f);

                firstFloorInteractables.Remove(FIRE_ALARM1_VIEW);
                firstFloorInteractables.Remove(FIRE_ALARM2_VIEW);
                firstFloorInteractables.Remove(FIRE_ALARM3_VIEW);

                AnalyticsManager.TrackCustomEvent(AnalyticsManager.USE_BURNING_LOG);
            }
            else if (puzzle.id == HEX_LOCK_PUZZLE_VIEW)
            {
                ShowCutScene(HEX_LOCK_DOOR_CUT_SCENE, 1f);

                Invoke("HexLockPuzzleSequence", 1f);

                secondFloorInteractables.Remove(HEX_LOCK_PUZZLE_VIEW);

                AnalyticsManager.TrackCustomEvent(AnalyticsManager.SOLVE_HEX_LOCK_DOOR_PUZZLE);
            }
        }
    }

    private void CallGoBack()
    {
        GoBack();
    }

    /// <summary>
    /// Dispatches on componentId after the base handling. Elevator buttons start trips, remote
    /// buttons start floor actions, and pickups update counters and flags whose check methods turn
    /// on the next hints.
    /// </summary>
    public override void ReceiveComponentEvent(BaseComponent component, BaseComponent.ComponentEventType evt, System.Object value)
    {
        base.ReceiveComponentEvent(component, evt, value);

        if (component.componentId == FLOOR_ONE_BUTTON)
        {
            // PressButton disables every floor button, so no second trip can start until LoadFloor
            // re-enables them on arrival.
            PressButton(0);

            // The cut scene is picked by the floor the trip starts from, because currentFloor has
            // not changed yet. Starting from floor 1 uses id 40. The trip itself starts 1s later.
            ShowCutScene(ELEVATOR_CUT_SCENES[currentFloor], 1.1f);

            Invoke("MoveToFloorOne", 1f);
        }
        else if (component.componentId == FLOOR_TWO_BUTTON)
        {
            PressButton(1);

            ShowCutScene(ELEVATOR_CUT_SCENES[currentFloor], 1.1f);

            Invoke("MoveToFloorTwo", 1f);
        }
        else if (component.componentId == FLOOR_THREE_BUTTON)
        {
            PressButton(2);

            ShowCutScene(ELEVATOR_CUT_SCENES[currentFloor], 1.1f);

            Invoke("MoveToFloorThree", 1f);
        }
        else if (component.componentId == REMOTE_PICKUP_ID)
        {
            isRemotePickedUp = true;

            EnableInteractable(TABLE, false);
            firstFloorInteractables.Remove(TABLE);
        }
        else if (component.componentId == FIRE_TOUCH)
        {
            // Marks the remote interaction done. LoadFloor sets isComplete back to false on a
            // floor whose action has not run yet.
            remoteView.isComplete = true;

            ShowCutScene(FIRE_ALARMS_ACTIVATE_CUT_SCENE, 1f);

            Invoke("EnableAlarms", 1f);

            AnalyticsManager.TrackCustomEvent(AnalyticsManager.USE_REMOTE_FIRE_BUTTON);
        }
        else if (component.componentId == WATER_TOUCH)
        {
            remoteView.isComplete = true;

            ShowCutScene(POOL_EXTRUDE_CUT_SCENE, 1f);

            Invoke("ExtrudePool", 1f);

            AnalyticsManager.TrackCustomEvent(AnalyticsManager.USE_REMOTE_WATER_BUTTON);
        }
        else if (component.componentId == HELI_TOUCH)
        {
            remoteView.isComplete = true;

            ShowCutScene(HELIPAD_CUT_SCENE, 1f);

            Invoke("HeliPadSequence", 1f);

            AnalyticsManager.TrackCustomEvent(AnalyticsManager.USE_REMOTE_HELI_BUTTON);
        }
        else if (component.componentId == NUMBERS1_HINT)
        {
            // Each digit pickup reveals one book page. The elevator hint check runs after every
            // pickup.
            book2Page7.Enable(true, true);

            hintDigitsPickedUp++;
            CheckHintDigitsPicked();
        }
        else if (component.componentId == NUMBERS2_HINT)
        {
            book3Page3.Enable(true, true);

            hintDigitsPickedUp++;
            CheckHintDigitsPicked();
        }
        else if (component.componentId == HEX_FULL_PICKUP1 || component.componentId == HEX_FULL_PICKUP2)
        {
            // Either hex piece pickup enables both use targets.
            hexFullTarget1.Enable(true, true);
            hexFullTarget2.Enable(true, true);

            AnalyticsManager.TrackCustomEvent(component.componentId == HEX_FULL_PICKUP1 ? AnalyticsManager.GET_FIRST_HEX_PUZZLE_PIECE : AnalyticsManager.GET_SECOND_HEX_PUZZLE_PIECE);
        }
        else if (component.componentId == HINT_NUMBERS_HOLES)
        {
            // Removes the floor-two button hint set by CheckHintDigitsPicked, then checks whether
            // the floor-three hint can be shown.
            EnableHint(floorButtons[1], false);

            isFinalHintPickedUp = true;

            CheckFinalHintAndCasePickedUp();
        }
        else if (component.componentId == CASE_PICKUP_TARGET)
        {
            isCasePickedUp = true;

            CheckFinalHintAndCasePickedUp();
        }
        else if (component.componentId == IDCARD_PICKUP_TARGET)
        {
            // The ID card is also removed from secondFloorInteractables so later floor loads do
            // not re-enable it.
            EnableInteractable(ID_CARD, false);
            isIDCardPickedUp = true;
            CheckMIBHint();

            secondFloorInteractables.Remove(ID_CARD);
        }
        else if (component.componentId == SECRET_DESK_GLIMPSE)
        {
            CheckSecretDeskCompleted();
        }
        else if (component.componentId == BOOK_FINAL_PAPER)
        {
            CheckSecretDeskCompleted();
        }
    }

    /// <summary>
    /// Called once per glimpse or final-page event. From the fourth call on, the desk view id is
    /// removed from the floor-one list, and List.Remove does nothing after the first removal.
    /// </summary>
    private void CheckSecretDeskCompleted()
    {
        secretDeskBooksDone++;

        if (secretDeskBooksDone >= 4)
        {
            firstFloorInteractables.Remove(SECRET_DESK_VIEW);
        }
    }

    /// <summary>
    /// Hints the first MIB agent only if the MIB area is already open when the ID card is picked
    /// up.
    /// </summary>
    private void CheckMIBHint()
    {
        if (isMIBAreaOpened)
        {
            EnableHint(mibAgent1.GetComponent<Guard>(), true);
        }
    }

    private void CheckFinalHintAndCasePickedUp()
    {
        if (isFinalHintPickedUp && isCasePickedUp)
        {
            EnableHint(floorButtons[2], true);
        }
    }

    /// <summary>
    /// Called both after each digit pickup and when the elevator door opens, so the hints appear
    /// whichever of the two finishes last.
    /// </summary>
    private void CheckHintDigitsPicked()
    {
        if (isElevatorDoorOpened && hintDigitsPickedUp >= 2)
        {
            EnableHint(views[ELEVATOR_PANEL_VIEW], true);

            EnableHint(floorButtons[1], true);
        }
    }

    /// <summary>
    /// Disables all floor buttons. It gives the lit material to the pressed index and the default
    /// material to the rest.
    /// </summary>
    private void PressButton(int floorButton)
    {
        for (int i = 0; i < floorButtons.Length; i++)
        {
            floorButtons[i].Enable(false, true);
            floorButtons[i].GetComponent<Renderer>().material = i == floorButton ? Main.instance.settings.litMaterial : Main.instance.settings.defaultMaterial;
        }
    }

    private void MoveToFloorOne()
    {
        MoveElevatorToFloor(0);
    }

    private void MoveToFloorTwo()
    {
        MoveElevatorToFloor(1);
    }

    private void MoveToFloorThree()
    {
        MoveElevatorToFloor(2);
    }

    /// <summary>
    /// Tweens the elevator, its panel, its panel view and the player by the same vertical offset
    /// over the same duration. Duration is 2 + 2 × the floors crossed, so floor 0 to 2 takes 6s and
    /// 0 to 1 takes 4s. The cut scene for the source floor gets this duration because currentFloor
    /// still holds the source floor here.
    /// </summary>
    private void MoveElevatorToFloor(int floorNum)
    {
        float duration = 2f + 2f * Mathf.Abs(currentFloor - floorNum);
        elevatorFloorCutScenes[currentFloor].duration = duration;

        //Vector difference for the movement
        Vector3 move = Vector3.zero;

        //Check for whether to move up or down
        if ((currentFloor == 0 && floorNum == 1) || (currentFloor == 1 && floorNum == 0)) move.y = ELEVATOR_MOVE_AMOUNTS[0];
        else if ((currentFloor == 1 && floorNum == 2) || (currentFloor == 2 && floorNum == 1)) move.y = ELEVATOR_MOVE_AMOUNTS[1];
        else if ((currentFloor == 0 && floorNum == 2) || (currentFloor == 2 && floorNum == 0)) move.y = ELEVATOR_MOVE_AMOUNTS[2];

        // The distance table holds positive amounts, so a downward trip negates it. If source and
        // target are the same floor, move stays zero, but LoadFloor keeps the current floor's
        // button disabled.
        if (currentFloor > floorNum) move.y = -move.y;

        //Three major elements to move in sync
        Vector3 elevatorPos = elevatorOjb.transform.position + move;
        Vector3 elevatorPanelViewPos = elevatorPanelViewObj.transform.position + move;
        Vector3 elevatorPanelPos = elevatorPanel.transform.position + move;

        //Since we are moving the player manually, we wanna do that in an unusual way:
        //I disable the NavMeshAgent component, and re-enable it in at the end of the movements
        Vector3 playerPos = player.transform.position + move;
        // The agent is turned off so it does not fight the tween. ReenablePlayerNav turns it back
        // on from LoadFloor at the end of the elevator tween.
        player.GetComponent<NavMeshAgent>().enabled = false;
        Sounds.instance.Play("MechMovement", 0.5f, true);
        // The elevator tween ends in LoadFloor. The player tween, with the same duration, ends in
        // SendPlayerInFrontOfElevator.
        LeanTween.moveY(elevatorOjb, elevatorPos.y, duration).setEaseInOutCubic().setOnComplete(LoadFloor);
        LeanTween.moveY(elevatorPanelViewObj, elevatorPanelViewPos.y, duration).setEaseInOutCubic();
        LeanTween.moveY(elevatorPanel.gameObject, elevatorPanelPos.y, duration).setEaseInOutCubic();
        LeanTween.moveY(player, playerPos.y, duration).setEaseInOutCubic().setOnComplete(SendPlayerInFrontOfElevator);

        // Updated right after the tweens start, so LoadFloor on completion and any code running
        // during the trip already see the destination floor.
        currentFloor = floorNum;
    }

    /// <summary>
    /// Reapplies the state of the current floor. It runs from Init and after each elevator trip.
    /// The floor button and elevator collider loops both index by floorButtons.Length, so
    /// elevatorFloorColliders needs at least that many entries. The floor switch, the volume and
    /// the agent re-enable run only when both floor objects are assigned.
    /// </summary>
    private void LoadFloor()
    {
        for (int i = 0; i < floorButtons.Length; i++)
        {
            floorButtons[i].Enable(i != currentFloor, true);
            elevatorFloorColliders[i].gameObject.SetActive(i == currentFloor);
            elevatorFloorColliders[i].enabled = i == currentFloor;
        }

        remoteView.SetFloor(currentFloor);

        UpdateRemoteButtons();

        if (secondFloorObj != null && thirdFloorObj != null)
        {
            switch (currentFloor)
            {
                case 0:
                    secondFloorObj.SetActive(false);
                    thirdFloorObj.SetActive(false);

                    hexLockPuzzleObj.SetActive(false);
                    if (hintSquareHoles)
                    {
                        hintSquareHoles.SetActive(false);
                    }

                    EnableFloorColliderObjs(secondFloorColliderObjs, false);
                    EnableFloorColliderObjs(thirdFloorColliderObjs, false);
                    EnableFloorColliders(secondFloorColliders, false);
                    EnableFloorColliders(thirdFloorColliders, false);

                    // On each floor, the remote is marked incomplete again if that floor's remote
                    // action has not run yet.
                    if (!fireAlarmsEnabled) remoteView.isComplete = false;

                    CallEnableFloorInteractables();

                    // Floor one gets bit 10 only after the columns have opened the MIB area.
                    SetWalkableAreas(isMIBAreaOpened ? FIRST_FLOOR_AREA_OPENED : FIRST_FLOOR_AREA_CLOSED);
                    break;

                case 1:
                    secondFloorObj.SetActive(true);
                    thirdFloorObj.SetActive(false);

                    hexLockPuzzleObj.SetActive(true);
                    if (hintSquareHoles)
                    {
                        hintSquareHoles.SetActive(true);
                    }

                    EnableFloorColliderObjs(secondFloorColliderObjs, true);
                    EnableFloorColliderObjs(thirdFloorColliderObjs, false);
                    EnableFloorColliders(secondFloorColliders, true);
                    EnableFloorColliders(thirdFloorColliders, false);

                    // Until the pool is extruded, the floor-two interactables stay as they were
                    // and the area stays closed. ExtrudePool opens both.
                    if (!isPoolExtruded) remoteView.isComplete = false;

                    CallEnableFloorInteractables();

                    SetWalkableAreas(isPoolExtruded ? SECOND_FLOOR_AREA_OPENED : SECOND_FLOOR_AREA_CLOSED);
                    break;

                case 2:
                    secondFloorObj.SetActive(true);
                    thirdFloorObj.SetActive(true);

                    EnableFloorColliderObjs(secondFloorColliderObjs, false);
                    EnableFloorColliderObjs(thirdFloorColliderObjs, true);
                    EnableFloorColliders(secondFloorColliders, false);
                    EnableFloorColliders(thirdFloorColliders, true);

                    if (!isHelipadOpened) remoteView.isComplete = false;

                    CallEnableFloorInteractables();

                    SetWalkableAreas(isHelipadOpened ? THIRD_FLOOR_OPENED : THIRD_FLOOR_CLOSED);
                    // The case target is usable only when the pad is open. If the helicopter has
                    // already landed, its Animator is given the landed trigger again when the
                    // player comes back to this floor.
                    caseUseTarget.Enable(isHelipadOpened, true);

                    if (heliLanded) heli.GetComponent<Animator>().SetTrigger("LandedTrigger");
                    break;

                default:
                    Debug.LogWarning("LEVEL12.cs LoadFloor error: passed floor number is not valid.");
                    break;
            }

            // Runs after the floor switch so the remote highlights the floor just loaded. Buttons
            // in state 2 are left alone.
            CheckRemoteButtonStates(currentFloor);

            // Indexed by floor: floor 2 gives 0.3.
            Sounds.instance.SetAmbienceMusicVolume(floorHeliVolume[currentFloor]);

            ReenablePlayerNav();
        }
    }

    private void EnableFloorColliderObjs(GameObject[] floorColliderObjs, bool state)
    {
        foreach (GameObject floorColliderObj in floorColliderObjs)
        {
            floorColliderObj.SetActive(state);
        }
    }

    private void EnableFloorColliders(MeshCollider[] floorColliders, bool state)
    {
        foreach (MeshCollider floorCollider in floorColliders)
        {
            floorCollider.enabled = state;
        }
    }

    /// <summary>
    /// The remote's first enable condition follows the action of the current floor: alarms on floor
    /// 0, pool on floor 1, helipad on floor 2.
    /// </summary>
    private void UpdateRemoteButtons()
    {
        switch (currentFloor)
        {
            case 0:
                remoteView.SetRemoteEnableConditions(0, fireAlarmsEnabled);
                break;

            case 1:
                remoteView.SetRemoteEnableConditions(0, isPoolExtruded);
                break;

            case 2:
                remoteView.SetRemoteEnableConditions(0, isHelipadOpened);
                break;
        }
    }

    /// <summary>
    /// Enables the current floor's list and disables the others. On floor 1, the second-floor list
    /// is left untouched unless the pool is extruded.
    /// </summary>
    private void CallEnableFloorInteractables()
    {
        switch (currentFloor)
        {
            case 0:
                EnableFloorInteractables(firstFloorInteractables, true);
                EnableFloorInteractables(secondFloorInteractables, false);
                EnableFloorInteractables(thirdFloorInteractables, false);
                break;
            case 1:
                EnableFloorInteractables(firstFloorInteractables, false);
                if (isPoolExtruded)
                {
                    EnableFloorInteractables(secondFloorInteractables, true);
                }
                EnableFloorInteractables(thirdFloorInteractables, false);
                break;
            case 2:
                EnableFloorInteractables(firstFloorInteractables, false);
                EnableFloorInteractables(secondFloorInteractables, false);
                EnableFloorInteractables(thirdFloorInteractables, true);
                break;
        }
    }

    /// <summary>
    /// An empty list returns without any calls. Otherwise EnableInteractable is applied to every id
    /// in it.
    /// </summary>
    private void EnableFloorInteractables(List<int> floorInteractables, bool state)
    {
        if (floorInteractables.Count <= 0)
        {
            return;
        }

        foreach (int floorInteractable in floorInteractables)
        {
            EnableInteractable(floorInteractable, state);
        }
    }

    /// <summary>
    /// States: 1 for the current floor's button, 0 for the others, and 2 kept as is. EnableAlarms,
    /// ExtrudePool and HeliPadSequence each set one button to 2 after its action.
    /// </summary>
    private void CheckRemoteButtonStates(int floor)
    {
        for (int i = 0; i < remoteButtons.Length; i++)
        {
            if (i == floor && remoteView.GetButtonState(i) != 2)
            {
                remoteView.SetButtonState(i, 1);
            }
            else if (i != floor && remoteView.GetButtonState(i) != 2)
            {
                remoteView.SetButtonState(i, 0);
            }
        }
    }

    private void ReenablePlayerNav()
    {
        player.GetComponent<NavMeshAgent>().enabled = true;
    }

    /// <summary>
    /// Sends the agent to a fixed x and z and keeps the player's current local y.
    /// </summary>
    private void SendPlayerInFrontOfElevator()
    {
        Vector3 targetPos = new Vector3(-8.638526f, player.transform.localPosition.y, 17.52797f);
        playerAgent.SetDestination(targetPos);
    }

    /// <summary>
    /// Beeps at 0s, 1s and 2s and marks button 0 as done. It then switches each alarm from red to
    /// green and enables its log target. The loop runs to greenAlarm.Length, so redAlarm and
    /// logTarget need at least as many entries.
    /// </summary>
    private void EnableAlarms()
    {
        PlayEnabledAlarmSound();
        Invoke("PlayEnabledAlarmSound", 1f);
        Invoke("PlayEnabledAlarmSound", 2f);

        fireAlarmsEnabled = true;

        remoteView.SetButtonState(0, 2);

        CheckRemoteUse();

        for (int i=0; i<greenAlarm.Length; i++)
        {
            redAlarm[i].SetActive(false);
            greenAlarm[i].SetActive(true);

            logTarget[i].Enable(true, true);

            // setLoopClamp repeats the 360° turn, so the green alarm keeps spinning.
            LeanTween.rotateAroundLocal(greenAlarm[i], new Vector3(0, 0, 1), 360, 1f).setLoopClamp();
        }

        EnableHint(views[FIRE_ALARM1_VIEW], false);
        EnableHint(views[FIRE_ALARM2_VIEW], false);
        EnableHint(views[FIRE_ALARM3_VIEW], false);
    }

    private void PlayEnabledAlarmSound()
    {
        Sounds.instance.Play("uiBeep2", 0.5f);
    }

    /// <summary>
    /// The water sound plays at 0s, 4.723s and 9.446s. The sprinkler is destroyed at 14.169s, which
    /// is 3 × 4.723, when the third play is expected to end.
    /// </summary>
    private void ActivateAlarms()
    {
        Sounds.instance.Play("alarm", 0.5f);
        PlayAlarmWaterSound();
        Invoke("PlayAlarmWaterSound", 4.723f);
        Invoke("PlayAlarmWaterSound", 9.446f);

        EnableInteractable(FIRE_ALARM1, false);
        EnableInteractable(FIRE_ALARM2, false);
        EnableInteractable(FIRE_ALARM3, false);

        waterSprinkler.SetActive(true);
        Destroy(waterSprinkler, 14.169f);

        Invoke("RemoveCouchGirl", 1.5f);

        pillow.Enable(true, true);

        // Clears an active UseItem hint only if it targets one of the three alarm views.
        if (hint != null && hint.hintType == Hint.HintType.UseItem)
        {
            if (hint.viewId == FIRE_ALARM1_VIEW || hint.viewId == FIRE_ALARM2_VIEW || hint.viewId == FIRE_ALARM3_VIEW)
            {
                DeactivateHint();
            }
        }
    }

    private void PlayAlarmWaterSound()
    {
        Sounds.instance.Play("rainAmbience", 0.5f);
    }

    /// <summary>
    /// LeanTween.cancel stops any tween already running on the girl before the run path starts.
    /// </summary>
    private void RemoveCouchGirl()
    {
        couchGirl.SetBool("walk", true);

        LeanTween.cancel(couchGirl.gameObject);
        SetCouchGirlRunPath();
        // Each step's delay roughly matches the end of the previous move: 0.5, 0.5+0.9=1.4, then
        // 1.5, 2.8 and 4.1. The 90° turns happen in the gaps between moves.
        LeanTween.move(couchGirl.gameObject, couchGirlRunPath[0], 0.5f);
        LeanTween.rotateAroundLocal(couchGirl.gameObject, Vector3.down, 90f, 0.2f).setDelay(0.4f);
        LeanTween.move(couchGirl.gameObject, couchGirlRunPath[1], 0.9f).setDelay(0.5f);
        LeanTween.rotateAroundLocal(couchGirl.gameObject, Vector3.up, 90f, 0.2f).setDelay(1.4f);
        LeanTween.move(couchGirl.gameObject, couchGirlRunPath[2], 1.3f).setDelay(1.5f);
        LeanTween.move(couchGirl.gameObject, couchGirlRunPath[3], 1.3f).setDelay(2.8f);
        LeanTween.move(couchGirl.gameObject, couchGirlRunPath[4], 2.2f).setDelay(4.1f).setOnComplete(DisableCouchGirl);
    }

    private void DisableCouchGirl()
    {
        couchGirl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Captures the world positions of the five path transforms at call time. couchGirlPath needs
    /// at least five entries.
    /// </summary>
    private void SetCouchGirlRunPath()
    {
        couchGirlRunPath = new Vector3[]
        {
            couchGirlPath[0].position,
            couchGirlPath[1].position,
            couchGirlPath[2].position,
            couchGirlPath[3].position,
            couchGirlPath[4].position
        };
    }

    /// <summary>
    /// Reparents the column props so they move with their columns. The loop uses
    /// column1Objects.Length for both arrays. column2 starts 0.4s after column1, and its completion
    /// chains into MIBBuildingEmerge and then BridgeEmerge.
    /// </summary>
    private void LowerColumns()
    {
        EnableInteractable(COLUMNS, false);
        // Bit 11 is added only if the elevator door is already open. Bit 10 is always added
        // because the MIB area opens here.
        SetWalkableAreas(isElevatorDoorOpened ? FIRST_FLOOR_AREA_OPENED : FIRST_FLOOR_AREA_MIB);

        for (int i = 0; i < column1Objects.Length; i++)
        {
            column1Objects[i].transform.parent = column1.transform;
            column2Objects[i].transform.parent = column2.transform;
        }

        LeanTween.moveLocalZ(column1, -6.24f, 1.5f).setDelay(1f).setEaseOutCubic().setOnStart(()=> {
            Sounds.instance.Play("concreteMove2", 0.25f, true);
        });
        LeanTween.moveLocalZ(column2, -6.24f, 1.5f).setDelay(1.4f).setEaseOutCubic().setOnComplete(MIBBuildingEmerge).setOnStart(()=> {
            Sounds.instance.Play("concreteMove2", 0.25f, true);
        });

        // Set as soon as the tweens start, not when they finish. Null entries in bookPages are
        // skipped.
        isMIBAreaOpened = true;

        foreach (Touchable t in bookPages)
        {
            if (t != null)
            {
                EnableHint(t, true);
            }
        }

        EnableHint(views[SECRET_DESK_VIEW], true);
    }

    /// <summary>
    /// Lifts the building and both agents by the same 14.062944 units over 5s. The tween on the
    /// second agent triggers BridgeEmerge.
    /// </summary>
    private void MIBBuildingEmerge()
    {
        agent1.SetFloat("mirror", 1f);
        agent2.SetFloat("mirror", 0f);

        Vector3 move = new Vector3(0f, 14.062944f, 0f);

        Sounds.instance.Play("concreteMove", 0.5f);

        LeanTween.move(mibBuilding, mibBuilding.transform.position + move, 5f).setEaseOutCubic();
        LeanTween.move(mibAgent1, mibAgent1.transform.position + move, 5f).setEaseOutCubic();
        LeanTween.move(mibAgent2, mibAgent2.transform.position + move, 5f).setEaseOutCubic().setOnComplete(BridgeEmerge);

        gameCamera.Shake(3f, 0.08f, 0.08f);

        EnableHint(agent1.GetComponent<Character>(), true);
        // The MIB interactables disabled in Init become usable here.
        EnableMIBInteractables(true);
    }

    /// <summary>
    /// The two bridge parts start 0.3s apart and each plays its own sound when it starts.
    /// </summary>
    private void BridgeEmerge()
    {
        LeanTween.moveLocalX(bridgePart1, -15.9f, 1.7f).setDelay(0.3f).setEaseInOutCubic().setOnStart(() =>
        {
            Sounds.instance.Play("metalClingLong", 0.5f, true);
        });
        LeanTween.moveLocalX(bridgePart2, -13.108245f, 1.4f).setDelay(0.6f).setEaseInOutCubic().setOnStart(() =>
        {
            Sounds.instance.Play("metalClingLong", 0.5f, true);
        });
    }

    /// <summary>
    /// Switches the roof to the fade material so its alpha can be tweened, then deactivates it when
    /// the fade ends.
    /// </summary>
    private void GuardsMoveSequence()
    {
        guardsViewInteractable.Enable(false);

        Renderer buildingRenderer = buildingRoof.GetComponent<Renderer>();
        buildingRenderer.material = Main.instance.settings.fadeMaterial;

        LeanTween.alpha(buildingRoof, 0f, 3f).setEaseInOutCubic().setOnComplete(DisableRoof);

        Vector3 move = new Vector3(0.6f, 0f, 0f);

        agent1.SetFloat("strafing", 1f);
        agent2.SetFloat("strafing", 1f);

        // The agents strafe 0.6 units in opposite directions from 0.3s to 0.8s. StopAgentsStrafing
        // at 0.9s clears the animation flag just after.
        LeanTween.move(mibAgent1, mibAgent1.transform.position + move, 0.5f).setDelay(0.3f);
        LeanTween.move(mibAgent2, mibAgent2.transform.position - move, 0.5f).setDelay(0.3f);

        Invoke("StopAgentsStrafing", 0.9f);

        EnableHint(views[HEX_PUZZLE_VIEW], true);

        EnableHint(agent1.GetComponent<Character>(), false);
        EnableHint(agent2.GetComponent<Character>(), false);

        // Clears the active hint only if it is a GiveItem hint named "mib".
        if (hint != null && hint.hintType == Hint.HintType.GiveItem && hint.name == "mib")
        {
            DeactivateHint();
        }
    }

    private void StopAgentsStrafing()
    {
        agent1.SetFloat("strafing", 0f);
        agent2.SetFloat("strafing", 0f);
    }

    private void DisableRoof()
    {
        buildingRoof.SetActive(false);
    }
    
    /// <summary>
    /// The cap slides only after Config.viewZoomOutTime, and its sound starts with the slide.
    /// </summary>
    private void RemoveHexPuzzleCapSequence()
    {
        hexPuzzleCam.fieldOfView = 15f;
        briefCase.SetActive(true);

        Vector3 move = new Vector3(0.875f, 0f, 0f);
        LeanTween.move(hexPuzzleCap, hexPuzzleCap.transform.position + move, 3f).setDelay(Config.viewZoomOutTime).setOnStart(() =>
        {
            Sounds.instance.Play("metalClingLong", 0.5f);
        }).setEaseOutCubic();

        EnableHint(briefCase.GetComponent<Touchable>(), true);
    }

    /// <summary>
    /// The gate moves after a 1.5s delay. The door flag, the panel and the floor-0 elevator
    /// collider switched off in Init are enabled immediately.
    /// </summary>
    private void LowerElevatorDoorFloorOne()
    {
        LeanTween.moveLocalX(memoryPuzzleGate, -5.009f, 3f).setEaseOutCubic().setDelay(1.5f).setOnStart(()=> {
            Sounds.instance.Play("metalDoorOpen3", 0.5f);
        });
        SetWalkableAreas(isMIBAreaOpened ? FIRST_FLOOR_AREA_OPENED : FIRST_FLOOR_AREA_CLOSED);

        isElevatorDoorOpened = true;

        elevatorDoorBlocker.SetActive(false);
        memoryPuzzle.Enable(false);
        elevatorPanel.Enable(true);

        elevatorFloorColliders[0].enabled = true;
        elevatorFloorColliders[0].gameObject.SetActive(true);

        // Digits may have been picked up before the door opened, so the elevator hint check runs
        // again.
        CheckHintDigitsPicked();
    }

    private void ExtrudePool()
    {
        // Enabled directly because CallEnableFloorInteractables skips this list on floor 1 until
        // the pool is extruded.
        EnableFloorInteractables(secondFloorInteractables, true);

        Vector3 move = new Vector3(-5.1f, 0f, 0f);

        Sounds.instance.Play("concreteMove", 0.5f);

        LeanTween.move(poolObj, poolObj.transform.position + move, 4f).setEaseOutCubic();
        SetWalkableAreas(SECOND_FLOOR_AREA_OPENED);

        isPoolExtruded = true;

        remoteView.SetButtonState(1, 2);

        CheckRemoteUse();

        EnableHint(idCardTouch, true);
        EnableHint(views[HEX_LOCK_PUZZLE_VIEW], true);
        EnableHint(views[HEX_LOCK_COMPLETE_VIEW], true);
    }
    
    /// <summary>
    /// The door slides 1 unit along x over 3s and is then deactivated. The puzzle interactable now
    /// reacts with the completed view, whose id becomes the string "20".
    /// </summary>
    private void HexLockPuzzleSequence()
    {
        Sounds.instance.Play("metalClingLong", 0.5f);

        Vector3 move = new Vector3(-1f, 0f, 0f);

        LeanTween.moveX(hexLockPuzzleObj, hexLockPuzzleObj.transform.position.x + move.x, 3f).setEaseInOutCubic().setOnComplete(DisableHexLockDoor);

        hexLockPuzzle.reactionId = HEX_LOCK_COMPLETE_VIEW.ToString();
        hexLockPuzzleTouch.Enable(false, true);

        EnableHint(hintNumberSquaresTouch, true);
    }

    private void DisableHexLockDoor()
    {
        hexLockPuzzleObj.SetActive(false);
    }

    /// <summary>
    /// Rotates both pads 180° over 4.2s, opens the floor-three area and marks remote button 2 as
    /// done.
    /// </summary>
    private void HeliPadSequence()
    {
        OpenView(HELIPAD_CUT_SCENE);
        Sounds.instance.Play("gateOpen", 0.5f);

        LeanTween.rotateAroundLocal(leftPad, Vector3.up, 180f, 4.2f).setEaseInOutCubic();
        LeanTween.rotateAroundLocal(rightPad, Vector3.up, 180f, 4.2f).setEaseInOutCubic();

        SetWalkableAreas(THIRD_FLOOR_OPENED);

        isHelipadOpened = true;

        remoteView.SetButtonState(2, 2);

        // If the number puzzle was solved earlier, the helicopter is called down after 5s, once
        // the pad animation has mostly finished.
        if (heliCalled)
        {
            ShowCutScene(HELI_CUT_SCENE, 5f);

            Invoke("CallDownHeli", 5f);
        }

        CheckRemoteUse();
    }

    /// <summary>
    /// Returns early unless the pad is open. Over 2.66s, the ambience ramps from 0.075 to 0.15
    /// while the shadow fades in. The exit, the case target and heliLanded are all set here.
    /// </summary>
    private void CallDownHeli()
    {
        if (!isHelipadOpened) return;

        LeanTween.value(gameObject, 0.075f, 0.15f, 2.66f).setOnUpdate((float f) =>
        {
            Sounds.instance.SetAmbienceMusicVolume(f);
        });

        views[HELI_CUT_SCENE].duration = 3.2f;

        SetWalkableAreas(THIRD_FLOOR_OPENED);

        EnableInteractable(EXIT, true);

        heliLanded = true;

        heli.SetActive(true);
        heli.GetComponent<Animator>().SetTrigger("LandTrigger");

        Inventory.instance.RemoveItemOfType(FINAL_HINT);

        LeanTween.alpha(heliShadow, 1f, 2.66f);
        caseUseTarget.Enable(true, true);
    }

    /// <summary>
    /// Called after each remote action. The remote item is removed only once all three actions have
    /// run.
    /// </summary>
    private void CheckRemoteUse()
    {
        if (fireAlarmsEnabled && isPoolExtruded && isHelipadOpened)
        {
            Inventory.instance.RemoveItemOfType("Remote12");
        }
    }

    /// <summary>
    /// A slot position above -1 means the case is in the inventory. Without it the exit click is
    /// reset so it can be clicked again.
    /// </summary>
    internal override void PreExit()
    {
        if (Inventory.instance.GetSlotPositionOfType("Case12") > -1)
        {
            EndLevel();
        }
        else
        {
            isExitClicked = false;
        }
    }

    internal override void OutroHideClicked()
    {
        base.OutroHideClicked();

        Invoke("EndLevelSequence", 2f);
    }

    /// <summary>
    /// Hides the player and stops its movement and agent. It then shows the girl in the helicopter
    /// and opens the helicopter cut scene as the final view for 6.5s.
    /// </summary>
    internal override void HidePlayer()
    {
        base.HidePlayer();

        playerObj.SetActive(false);
        player.GetComponent<PlayerMovement>().enabled = false;
        player.GetComponent<NavMeshAgent>().enabled = false;
        playerShadowObj.SetActive(false);

        girlInHeli.SetActive(true);
        views[HELI_CUT_SCENE].duration = 6.5f;
        views[HELI_CUT_SCENE].isFinal = true;
        OpenView(HELI_CUT_SCENE);
    }

    /// <summary>
    /// Fades the ambience from 0.15 to 0 over 6s and calls LevelComplete after the same 6s.
    /// Meanwhile the camera pulls back, the helicopter lifts off, the shadow fades and the case
    /// leaves the inventory.
    /// </summary>
    private void EndLevelSequence()
    {
        LeanTween.value(gameObject, 0.15f, 0f, 6f).setOnUpdate((float f) =>
        {
            Sounds.instance.SetAmbienceMusicVolume(f);
        });
        
        gameCamera.damping = 2f;
        gameCamera.Distance = 40f;

        heli.GetComponent<Animator>().SetTrigger("LiftOffTrigger");
        LeanTween.alpha(heliShadow, 0f, 1.5f).setDelay(0.35f);

        Invoke("LevelComplete", 6f);

        Inventory.instance.RemoveItemOfType("Case12");
    }
}
