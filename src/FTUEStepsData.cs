/*
 * Declares two enums: one naming first-time-user steps in sequence, from first boot through level
 * 8 completion, and one classifying steps by kind.
 */
using UnityEngine;

public class FTUEStepsData {
    /// <summary>
    /// Members take implicit values counting from 0 at NONE, so inserting or reordering a member
    /// renumbers every later one, and any value stored as a number would then name a different
    /// step.
    /// </summary>
    public enum FTUEStepId {
        NONE,
        FIRST_BOOT,
        LOGOS,
        TITLE,
        LEGAL_IAP,
        DROID_BAY,
        MAP_INTRO,
        MAP_TAP_LEVEL_1,
        LEVEL_1_START,
        LEVEL_1_TUTORIAL_INTRO,
        LEVEL_1_TUTORIAL_SWIPE,
        LEVEL_1_TUTORIAL_SWIPE2,
        LEVEL_1_COMPLETE,
        MAP_TUTORIAL_SHARD,
        MAP_TAP_LEVEL_2,
        LEVEL_2_START,
        LEVEL_2_TUTORIAL_MATCH_4,
        LEVEL_2_TUTORIAL_DIRECTIONAL,
        LEVEL_2_COMPLETE,
        LEVEL_3_START,
        LEVEL_3_TUTORIAL_MATCH_2x2,
        LEVEL_3_TUTORIAL_MAGNET,
        LEVEL_3_COMPLETE,
        LEVEL_4_START,
        LEVEL_4_TUTORIAL_MATCH_5,
        LEVEL_4_TUTORIAL_EMP,
        LEVEL_4_COMPLETE,
        LEVEL_5_START,
        LEVEL_5_TUTORIAL_MATCH_T,
        LEVEL_5_TUTORIAL_ELECTROSHOCK,
        LEVEL_5_COMPLETE,
        LEVEL_6_START,
        LEVEL_6_TUTORIAL_COMBO,
        LEVEL_6_COMPLETE,
        LEVEL_7_START,
        LEVEL_7_TUTORIAL_ROCKS1,
        LEVEL_7_TUTORIAL_ROCKS2,
        LEVEL_7_COMPLETE,
        LEVEL_8_START,
        LEVEL_8_TUTORIAL_BLASTER1,
        LEVEL_8_TUTORIAL_BLASTER2,
        LEVEL_8_COMPLETE
    }

    /// <summary>
    /// Also numbered implicitly from 0, with NONE as the default value of the type.
    /// </summary>
    public enum FTUEStepType {
        NONE,
        LEVEL_START,
        LEVEL_TUTORIAL_STEP,
        LEVEL_COMPLETE,
        MAP_TUTORIAL_DISMISS,
        MAP_TAP_LEVEL
    }

}
