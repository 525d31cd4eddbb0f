/*
 * Tracks the current figure detonation type and special-fruit center as a stack of nodes:
 * setNewTypeData pushes a node, resetTypeData steps back to the previous one, and both properties
 * read the top node.
 */
using UnityEngine;

public class RollOutFigureDetonation {
    /// <summary>
    /// The root node keeps default values (Normal type, null center) and is never popped.
    /// </summary>
    private RollOutFigureDetonationNode currentNode = new RollOutFigureDetonationNode();
    public FigureDetonationType type
    {
        get
        {
            return currentNode.type;
        }
    }
    public PointPtr specialFruitDetonationCenter
    {
        get
        {
            return currentNode.specialFruitDetonationCenter;
        }
    }

    public void setNewTypeData(FigureDetonationType t, PointPtr p)
    {
        RollOutFigureDetonationNode node = new RollOutFigureDetonationNode { type = t, specialFruitDetonationCenter = new PointPtr((Point)p), previous = currentNode };
        currentNode = node;
    }

    public void resetTypeData()
    {
        // Once the root is reached, further resets do nothing, so an unpaired reset cannot empty
        // the stack.
        if (currentNode.previous == null)
        {
            return;
        }
        currentNode = currentNode.previous;
    }

    public enum FigureDetonationType
    {
        Normal,
        Line,
        Bomb,
        SuperFruit
    };

    private class RollOutFigureDetonationNode
    {
        public FigureDetonationType type;
        public PointPtr specialFruitDetonationCenter;

        public RollOutFigureDetonationNode previous;
    };
}
