/// <summary>
/// Marks a level as completed, current or closed, numbered from one.
/// </summary>
public enum LevelState {
    Completed = 1,
    Current = 2,
    Closed = 3,
}
