namespace Sources.Economics.Transactions
{
	public enum RefererCategory
	{
		Unknown,  // referer is not used in payment

		// Popups
		AdditionalMovesPopUp, 
		LivesPopUp, 
		
		LevelScene,
		
		StartLevelPopUp, 

		RestoredPurchase, // purchases which restored to the restore call
		
		StarterPackPopUp,
		
		WeekendSalePopUp, 
		ChooseLevelScene,
		MapTasks,
		
		BuilderField,
		BuilderFactory,
		BuilderAnimalHouse,
		BuilderBarn,
		BuilderOrders,
		
		PiggyEventPopUp,
		
		BonusCollectionScene
	}

	public static class PriceList
	{
		public const int CoinsFor1 = 1000;
		public const int CoinsForFriend = 500;
	}
}
