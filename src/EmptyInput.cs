/*
 * User input that never reports a touch: the board is driven by code (Core_Solver simulations, tests).
 */
public class EmptyInput : ShuffleMatch3Input
{
}
