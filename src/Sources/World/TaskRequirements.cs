/*
 * Collects fixed task id constants. Several names share a value: 9 appears twice and 19 appears
 * twice, so each pair refers to the same task id.
 */
namespace Sources.World
{
	public static class TaskRequirements
	{
		public const int TaskId_FieldsFinished = 9;

		public const int TaskId_ChangeNickname = 3;
		public const int TaskId_ChangePetName = 7;

		public const int TaskId_BuilderTutorial_PlantCrops = 9;

		public const int TaskId_OrdersAndCarFinished = 19;
		public const int TaskId_FactoryFinished = 98;
		public const int TaskId_CowShedFinished = 114;

		public const int TaskId_Bicycle = 22;

		/// <summary>
		/// The server ids for the bicycle variants, 11 to 14, use the TaskServerId_ prefix and are
		/// kept apart from the TaskId_ constants.
		/// </summary>
		public const int TaskServerId_RedBicycle = 13;
		public const int TaskServerId_BlueBicycle = 11;
		public const int TaskServerId_WhiteBicycle = 12;
		public const int TaskServerId_PinkBlueBicycle = 14;

		public const int TaskId_Construction_Push1 = 14;
		public const int TaskId_Construction_Push2 = 19;
		public const int TaskId_Construction_Push3 = 31;
		public const int TaskId_Construction_Push4 = 37;

		public const int TaskId_FriendsTutorial = 38;
	}
}
