/*
 * Observable state of one field, with one signal for state changes and one for field events.
 */
namespace Sources.Builder.Fields {
	public class FieldState {
		public SignalVoid signalOnChange = new SignalVoid();
		public Signal<FieldEvent> signalOnEvent = new Signal<FieldEvent>();
	
		public int fieldId;
		public bool isUnlocked;
		public int product;
		public long growingStartTime;
		public FieldGrowingPhase growingPhase;
	
	}
}
