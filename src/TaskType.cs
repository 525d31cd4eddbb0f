/// <summary>
/// Issues sequential task type IDs from 1; 0 is reserved for None.
/// </summary>
public class TaskType {
	public const int None = 0;
	private static int FreeId = 1;

	public TaskType() {
	}

	public static int getId() {
		int result = TaskType.FreeId;
		TaskType.FreeId++;
		return result;
	}
}
