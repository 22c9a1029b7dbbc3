/*
 * Holds the game's analytics event names as static strings and sends them through Unity Analytics.
 * Game code passes one of these strings to TrackCustomEvent, which attaches a shared parameter
 * dictionary to every event. That dictionary holds the game version and is the only state kept
 * between calls. It is built on the first call and reused afterwards. Any exception thrown while
 * building or sending is caught and discarded, so a failed send does not reach the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Read only when the shared dictionary is first built. Changing it after the first
    /// TrackCustomEvent call does not change the version that is sent, because the dictionary is
    /// never rebuilt.
    /// </summary>
    public static int gameVersion = 1;

    /// <summary>
    /// These two end in an underscore, unlike the full per-level names below, so they read as
    /// prefixes to be completed rather than whole event ids.
    /// </summary>
    public static string LEVEL_START = "LevelStart_";
    public static string LEVEL_COMPLETE = "LevelComplete_";

    //level 1
    public static string GET_COCONUT = "Level1_GetCoconut";
    /// <summary>
    /// Each per-level value starts with its level prefix, such as Level1_. The value is what gets
    /// sent, not the field name.
    /// </summary>
    public static string GET_HANDLE = "Level1_GetHandle";
    public static string LOWER_BARS = "Level1_LowerBars";
    public static string SOLVE_STONE_PUZZLE = "Level1_SolveStonePuzzle";
    public static string GIVE_COCONUT = "Level1_GiveCoconut";
    /// <summary>
    /// The field says open door, but the event arrives in reports as Level1_UseKey.
    /// </summary>
    public static string OPEN_DOOR = "Level1_UseKey";

    //level 2
    public static string USE_PUZZLE_CYLINDER_PIECE = "Level2_UsePuzzlePiece";
    public static string SOLVE_CYLINDER_PUZZLE = "Level2_SolveCylinderPuzzle";
    public static string GET_HELMET = "Level2_GetHelmet";
    public static string GIVE_MONOCLE = "Level2_GiveMonocle";
    public static string SOLVE_LOCK_NUMBER_PUZZLE = "Level2_SolveLockNumberPuzzle";
    public static string USE_GEM = "Level2_UseGem";
    /// <summary>
    /// This one arrives as Level2_OpenShaft, not under a hatch name.
    /// </summary>
    public static string OPEN_HATCH = "Level2_OpenShaft";

    //level 3
    public static string SOLVE_DOOR_LOCK_PUZZLE = "Level3_SolveDoorLockPuzzle";
    public static string SOLVE_CHEST_LOCK_PUZZLE = "Level3_SolveChestLockPuzzle";
    public static string GET_WRENCH = "Level3_GetWrench";
    public static string USE_CROWBAR = "Level3_UseCrowbar";
    public static string OPEN_SUBMARINE_HATCH = "Level3_OpenSubmarineHatch";
    //level 4
    public static string GET_UMBRELLA = "Level4_GetUmbrella";
    public static string GIVE_UMBRELLA = "Level4_GiveUmbrella";
    public static string USE_WOODEN_BAR = "Level4_UseWoodenBar";
    public static string SOLVE_DOOR_LOCKPICK_PUZZLE = "Level4_SolveDoorLockpickPuzzle";
    public static string PLACE_BOTH_TILES = "Level4_PlaceBothTiles";
    public static string SOLVE_ELECTRICITY_SWITCH_PUZZLE = "Level4_SolveElectricitySwitchPuzzle";

    //level 5
    public static string GET_MIRROR = "Level5_GetMirror";
    public static string GET_TELESCOPE = "Level5_GetTelescope";
    public static string USE_MIRROR = "Level5_UseMirror";
    public static string USE_TELESCOPE = "Level5_UseTelescope";
    public static string SOLVE_SAFE_PUZZLE = "Level5_SolveSafePuzzle";
    public static string SOLVE_DESK_SYMBOLS_PUZZLE = "Level5_SolveDeskSymbolsPuzzle";
    public static string GET_ROPE = "Level5_GetRope";
    public static string GET_LIGHTBULB = "Level5_GetLightbulb";
    public static string USE_LIGHTBULB = "Level5_UseLightbulb";
    public static string SOLVE_COLOR_PUZZLE = "Level5_SolveColorPuzzle";
    public static string PLACE_LADDER = "Level5_PlaceLadder";

    //level 6
    public static string GIVE_CLOTH = "Level6_GiveCloth";
    public static string USE_TELEPHONE = "Level6_UseTelephone";
    public static string OPEN_DOORS = "Level6_OpenDoors";
    public static string USE_METAL_DETECTOR = "Level6_UseMetalDetector";
    public static string SOLVE_BLACKBOARD_PUZZLE = "Level6_SolveBlackboardPuzzle";
    public static string SOLVE_PIANO_DOOR_PUZZLE = "Level6_SolvePianoDoorPuzzle";
    public static string LOWER_PIANO = "Level6_LowerPiano";
    public static string SOLVE_FUSE_MACHINE_PUZZLE = "Level6_SolveFuseMachinePuzzle";
    public static string USE_SHOVEL = "Level6_UseShovel";
    public static string OPEN_GATE = "Level6_OpenGate";

    //level 7
    public static string SOLVE_HEXAGON_TABLE_PUZZLE = "Level7_SolveHexagonTablePuzzle";
    public static string SOLVE_CONTROLLER_PUZZLE = "Level7_SolveControllerPuzzle";
    public static string SOLVE_DOOR_SYMBOL_PUZZLE = "Level7_SolveDoorSymbolPuzzle";

    //level 8
    public static string SOLVE_COLOR_TABLE_PUZZLE = "Level8_SolveColorTablePuzzle";
    public static string SOLVE_TEABOX_PUZZLE = "Level8_SolveTeaboxPuzzle";
    public static string GIVE_MONK_TEA = "Level8_GiveMonkTea";
    /// <summary>
    /// Same name body as the level 7 door symbol event. Only the Level8_ prefix tells the two
    /// apart: Level7_SolveDoorSymbolPuzzle versus Level8_SolveDoorSymbolPuzzle.
    /// </summary>
    public static string SOLVE_DOOR_SYMBOL2_PUZZLE = "Level8_SolveDoorSymbolPuzzle";

    //level 9
    public static string SOLVE_ARROW_PUZZLE = "Level9_SolveArrowPuzzle";
    public static string SOLVE_MEMORY_BOX_PUZZLE = "Level9_SolveMemoryBoxPuzzle";
    /// <summary>
    /// Its value uses Use rather than Solve, so it arrives as Level9_UseFirstSliderPuzzle while its
    /// two slider siblings arrive with Solve.
    /// </summary>
    public static string SOLVE_FIRST_SLIDER_PUZZLE = "Level9_UseFirstSliderPuzzle";
    public static string SOLVE_SECOND_SLIDER_PUZZLE = "Level9_SolveSecondSliderPuzzle";
    public static string SOLVE_THIRD_SLIDER_PUZZLE = "Level9_SolveThirdSliderPuzzle";

    //level 10
    public static string SOLVE_CUP_PUZZLE = "Level10_SolveCupPuzzle";
    public static string SOLVE_MIXER_PUZZLE = "Level10_SolveMixerPuzzle";
    public static string SOLVE_BLACK_PHONE_PUZZLE = "Level10_SolveBlackPhonePuzzle";
    public static string SOLVE_DOOR_KEYCODE_PUZZLE = "Level10_SolveDoorKeycodePuzzle";

    //level 11
    public static string SOLVE_LIGHTS_PUZZLE = "Level11_SolveLightsPuzzle";
    public static string SOLVE_FIRST_DOOR_LOCK_PUZZLE = "Level11_SolveFirstDoorLockPuzzle";
    public static string SOLVE_SECOND_DOOR_LOCK_PUZZLE = "Level11_SolveSecondDoorLockPuzzle";
    public static string SOLVE_CABINET_PUZZLE = "Level11_SolveCabinetPuzzle";
    public static string SOLVE_THIRD_DOOR_LOCK_PUZZLE = "Level11_SolveThirdDoorLockPuzzle";
    public static string SOLVE_FINAL_DOOR_LOCK_PUZZLE = "Level11_SolveFinalDoorLockPuzzle";

    //level 12
    public static string USE_REMOTE_FIRE_BUTTON = "Level12_UseRemoteFireButton";
    public static string SOLVE_MEMORY_WALL_PUZZLE = "Level12_SolveMemoryWallPuzzle";
    public static string USE_BURNING_LOG = "Level12_UseBurningLog";
    public static string GET_FIRST_HEX_PUZZLE_PIECE = "Level12_GetFirstHexPuzzlePiece";
    public static string GET_SECOND_HEX_PUZZLE_PIECE = "Level12_GetSecondHexPuzzlePiece";
    public static string SOLVE_HEX_COLUMN_PUZZLES = "Level12_SolveHexColumnPuzzles";
    public static string USE_REMOTE_WATER_BUTTON = "Level12_UseRemoteWaterButton";
    public static string SOLVE_HEX_LOCK_DOOR_PUZZLE = "Level12_SolveHexLockDoorPuzzle";
    public static string SOLVE_HEX_ROTATOR_PUZZLE = "Level12_SolveHexRotatorPuzzle";
    public static string USE_REMOTE_HELI_BUTTON = "Level12_UseRemoteHeliButton";

    /// <summary>
    /// Created lazily by TrackCustomEvent and shared by every later event. It is public, so any
    /// entry added to it elsewhere is sent along with each subsequent event.
    /// </summary>
    public static Dictionary<string, object> data;

    /// <summary>
    /// Example: on a fresh run, TrackCustomEvent(GET_COCONUT) creates data = { version: 1 } and
    /// sends Level1_GetCoconut with it. The next call sends that same dictionary again.
    /// </summary>
    public static void TrackCustomEvent(string eventId)
    {
        // Exceptions from building the dictionary or from the send are swallowed with no logging,
        // so a tracking failure goes unnoticed by the caller.
        try
        {
            // The null check means the version entry is added only once. Without it, a second call
            // would hit Dictionary.Add with a key that already exists, which throws.
            if (data == null)
            {
                data = new Dictionary<string, object>();
                data.Add("version", gameVersion);
            }

            // Runs right after the dictionary is created as well, so the very first event already
            // carries the version.
            Analytics.CustomEvent(eventId, data);
        }
        catch (Exception)
        {                        
        }
    }
}
