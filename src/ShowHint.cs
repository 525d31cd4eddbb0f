/*
 * Plays the hint for one suggested move. Every piece the move would detonate wobbles and pulses,
 * then the piece to swipe nudges toward its target and back, optionally followed by the hint
 * sound.
 */
using UnityEngine;

public class ShowHint
{
    readonly BasicAnimation animation;
    readonly UTweenManager tween;
    readonly GameMove hint;
    readonly bool playSound;

    public ShowHint(BasicAnimation animation, GameMove hint, bool play_sound)
    {
        this.animation = animation;
        this.tween = animation.tween;
        this.hint = hint;
        this.playSound = play_sound;
    }

    public void show()
    {
        int c = hint.detonate.Count;

        for (int i = 0; i < c; i++)
        {
            detonateFruit(hint.detonate[i]);
        }
        mainFruit(hint.swipe, hint.to);

        if (playSound)
            SoundManager.playEffect(animation.soundSwipeHint);
    }

    private void mainFruit(Point from, Point to)
    {
        TableSprite ft = animation.getTableSpriteByPoint(from);

        if (ft != null)
        {
            int moveX = to.x - from.x;
            int moveY = to.y - from.y;

            Point move = new Point(moveX, moveY);

            Vector2 posWay = animation.direction_rotateAnchorPoint(move);

            int cellSize = animation.cell_size;

            // The offset is 15% of a cell. With cell_size 100 and posWay (1,0), the piece moves 15
            // pixels along x; y is subtracted, so a positive posWay.y moves it toward lower y.
            float fixX = cellSize * posWay.x * 0.15f;
            float fixY = cellSize * posWay.y * 0.15f;

            Vector2 to1 = animation.pointToPoint(from);
            Vector2 to2 = to1;
            Vector2 runTo =  new Vector2(to1.x + fixX, to1.y - fixY);
            UTweenAction way1 = UTweenAction.MoveTo(0.2f, runTo);
            UTweenAction way2 = UTweenAction.MoveTo(0.2f, to2);
            // One trip out and back takes 0.4 seconds; repeated 4 times that is 1.6 seconds,
            // ending at the piece's own position.
            UTweenAction way3 = UTweenAction.Repeat(way1.then(way2), 4);

            // Skipped when the node already has tween actions, so the nudge never competes with a
            // move in progress.
            if(ft.node._actions.Count == 0)
                tween.runAction(ft.node, way3);
        }
    }

    void detonateFruit(Point p)
    {
        TableSprite ft = animation.getTableSpriteByPoint(p);

        if (ft != null)
        {
            // Tilts to -7 degrees, then 7, then back to 0, taking 0.32 seconds per cycle for 3
            // cycles, while the scale pulse started below runs alongside.
            UTweenAction act = UTweenAction.Repeat(UTweenAction.RotateTo(0.08f, -7f)
                .then(UTweenAction.RotateTo(0.16f, 7f))
                .then(UTweenAction.RotateTo(0.08f, 0f)), 3);

            tween.runAction(ft.node, act);

            runScaleAnimation(ft, 1.05f);
        }
    }

    /// <summary>
    /// Scales relative to fruits_scale and returns to it, so a coef of 1.05 on a base of 0.8 pulses
    /// to 0.84 and back, twice over 0.6 seconds.
    /// </summary>
    void runScaleAnimation(TableSprite ft, float coef)
    {
        float scale = animation.fruits_scale;

        tween.runAction(ft.node, UTweenAction.Repeat(UTweenAction.ScaleTo(0.15f, scale * coef).
            then(UTweenAction.ScaleTo(0.15f, scale)), 2));
    }
}
