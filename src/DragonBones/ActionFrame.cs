using System.Collections.Generic;

namespace DragonBones {
	/// <summary>
	/// - The frame actions.
	/// </summary>
	/// <version>DragonBones 4.5</version>
	/// <language>en_US</language>
	internal class ActionFrame {
		/// <summary>
		/// - The start time of the frame.
		/// </summary>
		/// <version>DragonBones 4.5</version>
		/// <language>en_US</language>
		public int frameStart;
		/// <summary>
		/// - All actions.
		/// </summary>
		/// <version>DragonBones 4.5</version>
		/// <language>en_US</language>
		public readonly List<int> actions = new List<int>();
	}
}
