/// <summary>
/// Tracks which kind of special detonation is in progress, and its centre, as a stack kept in
/// linked nodes. setNewTypeData pushes a node with a copy of the centre, and resetTypeData pops
/// back to the previous node. The first node is never popped; it reports Normal with a null centre.
/// Each push must be matched by one reset so that nested special detonations give back the outer
/// state.
/// </summary>
public class DefaultFigureDetonation
{
    private DefaultFigureDetonationNode currentNode = new DefaultFigureDetonationNode();

    public FigureDetonationType type { get { return currentNode.type; } }
    public PointPtr specialFruitDetonationCenter { get { return currentNode.specialFruitDetonationCenter; } }

    public void setNewTypeData(FigureDetonationType t, PointPtr p)
    {
        DefaultFigureDetonationNode n = new DefaultFigureDetonationNode();
        n.type = t;
        n.specialFruitDetonationCenter = new PointPtr(p);
        n.previous = currentNode;
        currentNode = n;
    }

    public void resetTypeData()
    {
        if (currentNode.previous == null)
        {
            return;
        }
        currentNode = currentNode.previous;
    }

    public enum FigureDetonationType
    {
        Normal = 0,
        Line = 1,
        Bomb = 2,
        SuperFruit = 3
    }

    class DefaultFigureDetonationNode
    {
        public FigureDetonationType type;
        public PointPtr specialFruitDetonationCenter;
        
        public DefaultFigureDetonationNode previous;
    }
}
