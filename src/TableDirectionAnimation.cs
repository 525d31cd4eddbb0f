/*
 * Spawns an arrow animation in every board column that has a visible cell, rotates it for the
 * board's fall direction, and slides each arrow from row 8 to row 0 before removing it. The
 * constructor reads the direction, the cell size and the arrow clip from the BasicAnimation it is
 * given. launchAnimation is a coroutine that staggers the arrows, and the private helpers create,
 * place and move each one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sources.common.gameLevel.Animation;

public class TableDirectionAnimation {
    BasicAnimation animation;
    int rotation;
    int arrowSize;
    const int ARROW_Z_INDEX = 400;

    const int MAX_CELL_SIZE = 9;
    const float ONE_ARROW_DELAY = 0.01f;
    const float MOVE_TO_POINT_DURATION = 0.8f;
    CoreShuffleMatch3Prefab assets;

    public TableDirectionAnimation(BasicAnimation basic) {
        animation = basic;

        TableDirection direction = animation.table_info.direction;
        // Any direction not listed here (TopToBottom) leaves rotation at 0.
        switch (direction) {
            case TableDirection.BottomToTop: 
                rotation = 180;
                break;
            case TableDirection.LeftToRight: 
                rotation = -90; 
                break;
            case TableDirection.RightToLeft: 
                rotation = -270; 
                break;
        }
        assets = animation.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
        arrowSize = animation.cell_size;
    }

    /// <summary>
    /// Must be run as a coroutine. The wait before each arrow grows with the number already
    /// spawned, so with three qualifying columns the arrows start at 0, 0.01 and 0.03 seconds.
    /// </summary>
    public IEnumerator launchAnimation() {
        int animationCounter = 0;
        for (int backColumn = 0; backColumn < MAX_CELL_SIZE; backColumn++) {
			bool isOneCell = findIfOneCell(backColumn);
			if (isOneCell) {
				float currentDelay = ONE_ARROW_DELAY * animationCounter;
				yield return new WaitForSeconds(currentDelay);

				// Each arrow starts at row 8, the top of the nine-row scan range.
				Point point = new Point(backColumn,8);
				TableObject arrow = createDirectionArrow(assets.tableDirection);
				playAnimation(arrow.sprite, animation.pointToPoint(point));

				UTweenable current_node = arrow.node;
				// Tweens to row 0 over 0.8 seconds, after which the node removes itself from its
				// parent.
				moveAnimation(current_node, backColumn);
				animationCounter++;
			}
		}
    }

    void moveAnimation(UTweenable node, int c) {
        const int backRow = 0;
        var clipPoint = new Point(c, backRow);
        Vector2 point = animation.pointToPoint(clipPoint);
        animation.tween.runAction(node, UTweenAction.MoveTo(MOVE_TO_POINT_DURATION, point)
            .then(UTweenAction.RemoveFromParent()));
    }

    TableObject createDirectionArrow(DragonBones.Unity.DragonBonesClip clip) {
        FeatureSprite clip_sprite = new FeatureSprite(clip, null);
        TableObject arrow = animation.createTableObjectOptimised(clip_sprite, DrawZone.FruitZone, ARROW_Z_INDEX);

        arrow.sprite.width = Mathf.RoundToInt(arrowSize);
        arrow.sprite.height = Mathf.RoundToInt(arrowSize);

        return arrow;
    }

    /// <summary>
    /// Scans the column from row 8 downward, skipping missing cells; the first showable cell makes it true.
    /// </summary>
    bool findIfOneCell(int c)
    {
        if (animation == null || animation.table_info == null) {
            return false;
        }

        const int backRow = 0;
		for (int r = MAX_CELL_SIZE - 1; r >= backRow; r--) {

            var point = new Point(c, r);
            Cell cell = animation.table_info.getCell(point);
			if (cell == null) {
				continue;
			}
			if (cell.showable) {
				return true;
			}
		}
		return false;
    }

    void playAnimation(TableSprite sprite, Vector2 posBegin) {
        TableSprite tableSprite = sprite;
        tableSprite.transform.Rotate(new Vector3(0,0,rotation));
        tableSprite.transform.localPosition = posBegin;
        var dragonBones = tableSprite.getDragonBonesRenderer();
        var spriteName = tableSprite.spriteName;
        // Looping playback starts only when both a DragonBones renderer and a sprite name exist;
        // otherwise playback is not started.
        if (dragonBones != null && spriteName != null) { 
            dragonBones.playInfiniteCurrentClip();
        }
    }
}
