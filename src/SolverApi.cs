/*
 * Entry of the level solver, started with the game (Launcher.initGameConfig). The board side of it
 * is Core_Solver (getMoveStatistics); SolverLevelResult is what CallbackSolver/CallbackSolverList pass on.
 */
public static class SolverApi
{
    public static void init()
    {
    }
}

public class SolverLevelResult
{
}
