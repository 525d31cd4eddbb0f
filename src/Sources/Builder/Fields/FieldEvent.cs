/*
 * Payload for a field event: the collected product and the experience gained.
 */
using Sources.Builder.Entities;

namespace Sources.Builder.Fields {
	public class FieldEvent {
		public BarnProduct collectedProduct;
		public int experience;
	}
}
