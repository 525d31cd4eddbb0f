namespace Sources.World.Tasks.Entities
{
	public enum TaskActionType
	{
		/// <summary>
		/// Step to the point
		/// </summary>
		MoveTo = 1,

		/// <summary>
		/// Show speech in bubble
		/// </summary>
		SmallDialog = 2,

		/// <summary>
		/// Workout some action like knock in to door and so on
		/// </summary>
		HeroAction = 3,

		Delay = 4,

		/// <summary>
		/// Do tasks after in N hours
		/// </summary>
		SomeTimeLaterStart = 5,
		SomeTimeLaterHide = 6,

		ChangeState = 7,

		BigDialog = 8,
		ChangeStateChoose = 9,
		CameraFollowHero = 10,
		ChangeStateWithTimer = 11,
		ChangeStateTemporary = 12,
		HideHero = 13,
		MarkTaskDone = 14,
		CameraFocusOn = 15,
		GivePrize = 16,
		RotateTo = 17,
		DialogAutoAnimations = 18
	}
}
