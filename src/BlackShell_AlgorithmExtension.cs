/*
 * Makes black shells grow: after each user move that detonated something, every shell that was not
 * hit during that move gains one layer, up to the level's maxLayers. init records every cell that
 * has this layer in blackShell_map. onLayerRemoved marks hit points in blackShell_detonatedMap and
 * drops fully cleared shells from blackShell_map. The start callback begins listening only for
 * user-initiated detonations while shells remain. The finish callback then adds a layer to the
 * unhit shells and resets the listening state. Both callbacks are added to the base's callback
 * lists.
 */
using System.Collections.Generic;

public class BlackShell_AlgorithmExtension : Layers_AlgorithmExtension
{
    /// <summary>
    /// Set only by a user-initiated start while shells exist. Without it, cascades or other
    /// detonation runs would also grow shells.
    /// </summary>
    private bool listening_move = false;

    /// <summary>
    /// Points hit during the current move. Only the keys matter; the value is always 1.
    /// </summary>
    private Dictionary<Point, int> blackShell_detonatedMap;
    /// <summary>
    /// Points that still have at least one shell layer. Only the keys are read.
    /// </summary>
    private Dictionary<Point, int> blackShell_map;

    private int max_layers;

    public BlackShell_AlgorithmExtension(StandartLayers.Config config) : base(config)
    {

    }

    public override void init() 
    {
        base.init();

        LevelInfo level = algorithm.level_info;
        BlackShell_LevelInfo info =  level.getExtensionInfo<BlackShell_LevelInfo>(BlackShell_LevelInfo.LevelInfoId);
        // The level info must already hold maxLayers. BlackShellFeature's reader fills it in while
        // the level is read.
        max_layers = info.maxLayers;

        // setup
        blackShell_map = new Dictionary<Point, int>();
        algorithm.table.forEach((Cell cell, Point p) => {
            if (cell != null)
            {
                // Cells that are null or have a layer count of 0 are skipped, so only cells that
                // start with a shell are tracked.
                if (cell.getLayer(rules.layerId) > 0)
                {
                    blackShell_map[p] = 1;
                }
            }
        });

        // clear
        blackShell_detonatedMap = new Dictionary<Point, int>();
    }

    protected override void onLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, int remaining)
    {
        // Any layer removal counts as a hit, including a neighbour hit. A shell that is hit this
        // move does not grow at the finish callback.
        blackShell_detonatedMap[point] = 1; // write detonated 
        // When remaining reaches 0, the shell is gone and stops being a candidate for growth.
        if (remaining == 0 && blackShell_map.ContainsKey(point))
        {
            blackShell_map.Remove(point);
        }
    }

    /// <summary>
    /// Returns the tracked shell points that received no hit since listening started.
    /// </summary>
    private List<Point> getNotDetonate()
    {
        List<Point> list = new List<Point>();
        foreach (Point p in blackShell_map.Keys)
        {
            if (!blackShell_detonatedMap.ContainsKey(p))
            {
                list.Add(p);
            }
        }
        return list;
    }

    private void addShellLayer(List<Point> p)
    {
        // The new layer is scheduled at the end time of the last planned task, so it appears after
        // the move's queued work.
        int last_time = algorithm.taskPlanner.getLastTaskEndTime();
        this.addLayer(last_time, p, false, true);
    }

    // callbacks
    private void hook_detonateEverything_start(bool user_initiaded)
    {
        if (user_initiaded) {
            if (blackShell_map.Count > 0)
            {
                listening_move = true;
                // Clears the hits left from earlier runs so that only this move's hits count.
                blackShell_detonatedMap.Clear();
            }
        }
    }

    private bool hook_detonateEverything_finish(bool has_something_detonated)
    {
        // Growth needs both a listened user move and at least one detonation in it. Otherwise only
        // the reset below happens.
        if (listening_move && has_something_detonated)
        {
            // add shells
            List<Point> list = getNotDetonate();

            int layerId = rules.layerId;
            List<Point> filtered = new List<Point>();
            foreach (Point p in list)
            {
                Cell cell = algorithm.table.getCell(p);
                // Example: with max_layers 3, an unhit shell with 2 layers grows to 3, while one
                // already at 3 is left out.
                if (cell.getLayer(layerId) < max_layers)
                {
                    filtered.Add(p);
                }
            }

            addShellLayer(filtered);
        }
        // The reset always runs, so the next move starts with listening off and no recorded hits.
        // The callback returns false in every case.
        listening_move = false;
        blackShell_detonatedMap.Clear();
        return false;
    }

    public override List<DetonationStartCallback> getDetonationStartCallbacks()
    {
        List<DetonationStartCallback> list = base.getDetonationStartCallbacks();
        // The base may return null, so a list is created before the hook is appended.
        if (list == null)
        {
            list = new List<DetonationStartCallback>();
        }
        list.Add(new DetonationStartCallback(this.hook_detonateEverything_start));
        return list;
    }

    public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks()
    {
        List<DetonationFinishedCallback> list = base.getDetonationFinishedCallbacks();
        if (list == null)
        {
            list = new List<DetonationFinishedCallback>();
        }
        list.Add(new DetonationFinishedCallback(this.hook_detonateEverything_finish));
        return list;
    }
}
