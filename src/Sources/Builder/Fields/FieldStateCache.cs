/*
 * Pairs a field state with the time of its next change.
 */
namespace Sources.Builder.Fields {
	internal class FieldStateCache {
		public long nextChangeTime = 0;
		public FieldState state = new FieldState();
	}
}
