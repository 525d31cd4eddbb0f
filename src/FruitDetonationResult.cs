/// <summary>
/// Outcome of detonating one fruit: the removed fruit, bottom-layer removal, and neighbour
/// propagation with delay.
/// </summary>
public class FruitDetonationResult {
	public bool removeBottomLayer = false;
	public bool propagateToNeighboors = false;
	public int propagateToNeighboorsDelay = 0;
	public Fruit removedFruit;
	public FigureDetonation info;

	public FruitDetonationResult(Fruit removed_fruit) {
		this.removedFruit = removed_fruit;
	}
}
