/*
 * Declares the ordered catalogue of onboarding steps that FirstSession reports. Each step pairs a
 * title, sent as the step name, with a numeric id used as an index into the done mask. Ids run
 * from 1 to 50 in declaration order, and that order matters: reporting an id marks every lower
 * unmarked id as skipped. Two pairs share an id, so whichever member of a pair arrives first
 * claims the step.
 */
namespace Sources.Platform.Analytics
{
    public static class FirstSessionEvent
    {
        /// <summary>
        /// One past the highest id, and the length of the done mask and the timestamp list. Any id
        /// equal to or above it is ignored, so adding a step after 50 also means raising this
        /// value.
        /// </summary>
        public const int LastId = 51;

        /// <summary>
        /// Id 1 has no previous step, so it is logged with duration -1.
        /// </summary>
        public static readonly Info OpenGame = new Info("OpenGame", 1);

        /// <summary>
        /// The plain and _Skip variants both use id 2. Once one is reported, the other counts as
        /// already done, so only one of the two titles ever reaches analytics.
        /// </summary>
        public static readonly Info GameStory_Started = new Info("GameStory_Started", 2);
        public static readonly Info GameStory_Started_Skip = new Info("GameStory_Started_Skip", 2);

        /// <summary>
        /// Shares id 3 the same way, so either title closes step 3.
        /// </summary>
        public static readonly Info GameStory_Finished = new Info("GameStory_Finished", 3);
        public static readonly Info GameStory_Finished_Skip = new Info("GameStory_Finished_Skip", 3);

        public static readonly Info InitialDialog_DialogStart = new Info("InitialDialog_DialogStart", 4);
        public static readonly Info InitialDialog_DialogFinished = new Info("InitialDialog_DialogFinished", 5);

        /// <summary>
        /// Saved progress is stored by position in the mask. Renumbering an existing step makes
        /// progress from earlier runs point at a different step.
        /// </summary>
        public static readonly Info Level1_StartLoading = new Info("Level1_StartLoading", 6);
        public static readonly Info Level1_TutorialStarted = new Info("Level1_TutorialStarted", 7);

        public static readonly Info Level1_Move1_Made = new Info("Level1_Move1_Made", 8);
        public static readonly Info Level1_Move1_AnimationFinished = new Info("Level1_Move1_AnimationFinished", 9);

        public static readonly Info Level1_Move2_Made = new Info("Level1_Move2_Made", 10);
        public static readonly Info Level1_Move2_AnimationFinished = new Info("Level1_Move2_AnimationFinished", 11);

        public static readonly Info Level1_FinishAim = new Info("Level1_FinishAim", 12);
        public static readonly Info Level1_Win = new Info("Level1_Win", 13);
        public static readonly Info Task1_StartDialog = new Info("Task1_StartDialog", 14);
        public static readonly Info Task1_HighlightTaskButton = new Info("Task1_HighlightTaskButton", 15);
        public static readonly Info Task1_PopUpOpened = new Info("Task1_PopUpOpened", 16);
        public static readonly Info Task1_Start = new Info("Task1_Start", 17);

        public static readonly Info Level2_PopUp_Opened = new Info("Level2_PopUp_Opened", 18);
        public static readonly Info Level2_LevelOpened = new Info("Level2_LevelOpened", 19);
        public static readonly Info Level2_Move1 = new Info("Level2_Move1", 20);
        public static readonly Info Level2_FinishAim = new Info("Level2_FinishAim", 21);
        public static readonly Info Level2_EndLevelPopUp = new Info("Level2_EndLevelPopUp", 22);

        public static readonly Info Task2_Start = new Info("Task2_Start", 23);
        public static readonly Info Task2_DecoreChoosen = new Info("Task2_DecoreChoosen", 24);
        public static readonly Info Task2_NicknameReady = new Info("Task2_NicknameReady", 25);

        public static readonly Info Level3_PressPlayInPopUp = new Info("Level3_PressPlayInPopUp", 26);
        public static readonly Info Level3_Move1 = new Info("Level3_Move1", 27);
        public static readonly Info Level3_EndLevelPopUp = new Info("Level3_EndLevelPopUp", 28);

        public static readonly Info Task3_Start = new Info("Task3_Start", 29);

        public static readonly Info FarmBuilder_FinishGrowTutorial = new Info("FarmBuilder_FinishGrowTutorial", 30);

        public static readonly Info Level4_Move1 = new Info("Level4_Move1", 31);
        public static readonly Info Level4_EndLevelPopUp_Continue = new Info("Level4_EndLevelPopUp_Continue", 32);

        public static readonly Info Task4_Start = new Info("Task4_Start", 33);

        public static readonly Info Level5_Move1 = new Info("Level5_Move1", 34);
        public static readonly Info Level5_EndLevelPopUp_Continue = new Info("Level5_EndLevelPopUp_Continue", 35);

        public static readonly Info Task5_Start = new Info("Task5_Start", 36);

        public static readonly Info Level6_EndLevelPopUp_Continue = new Info("Level6_EndLevelPopUp_Continue", 37);

        public static readonly Info Task6_Start = new Info("Task6_Start", 38);

        public static readonly Info Level7_EndLevelPopUp_Continue = new Info("Level7_EndLevelPopUp_Continue", 39);

        public static readonly Info Task7_Start = new Info("Task7_Start", 40);

        public static readonly Info Level8_EndLevelPopUp_Continue = new Info("Level8_EndLevelPopUp_Continue", 41);

        public static readonly Info Task8_Start = new Info("Task8_Start", 42);

        public static readonly Info Level9_EndLevelPopUp_Continue = new Info("Level9_EndLevelPopUp_Continue", 43);

        public static readonly Info Task9_Start = new Info("Task9_Start", 44);

        public static readonly Info Task10_Start = new Info("Task10_Start", 45);

        public static readonly Info Level12_EndLevelPopUp_Continue = new Info("Level12_EndLevelPopUp_Continue", 46);

        public static readonly Info Level14_EndLevelPopUp_Continue = new Info("Level14_EndLevelPopUp_Continue", 47);

        public static readonly Info Level17_EndLevelPopUp_Continue = new Info("Level17_EndLevelPopUp_Continue", 48);

        public static readonly Info FarmBuilder_OrdersTutorial = new Info("FarmBuilder_OrdersTutorial", 49);

        /// <summary>
        /// Id 50 equals LastId - 1. Reporting it logs the Completed finish, and its mask slot stops
        /// all further reporting in this and later runs.
        /// </summary>
        public static readonly Info Level20_EndLevelPopUp_Continue = new Info("Level20_EndLevelPopUp_Continue", 50);

        /// <summary>
        /// Immutable pair of title and id. Nothing here checks that ids are unique or in range;
        /// FirstSession's bounds check is the only guard.
        /// </summary>
        public class Info
        {
            public readonly int id;
            public readonly string title;

            public Info(string title, int id)
            {
                this.id = id;
                this.title = title;
            }
        }
    }
}
