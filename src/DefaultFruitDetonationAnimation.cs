/*
 * Turns fruit detonation state changes into on-screen effects and sounds, and supplies the sprite
 * creators, creation sounds and score colors for plain and special fruits. registerStateListeners
 * hooks onDetonate to the detonate tag, and onDetonate picks a handler by the change's new state.
 * Handlers read the change's point, texture id and typed argument, spawn DragonBones particles
 * through the parent and drive fruit nodes with tweens. The three static tags are set in init and
 * label tween actions, so later steps can cancel entrance and highlight animations on the same
 * node. init must run before any handler, because it also loads the fruitSprites prefab that every
 * handler reads.
 */
using System.Collections.Generic;

public class DefaultFruitDetonationAnimation : BasicAnimationExtension
{
    /// <summary>
    /// Tween tag for the endless highlight pulse. It is static, so every instance shares it, and
    /// init overwrites it with a state id so the tag is nonzero like the other two.
    /// </summary>
    private static int HIGHLIGHT_TAG = 0;
    /// <summary>
    /// Tween tag for entrance animations of newly shown fruits. higlightFruit stops actions with
    /// this tag so the two scale animations do not fight.
    /// </summary>
    private static int CREATE_TAG = 0;
    /// <summary>
    /// Tween tag put on the shrink step of runHideAnimation.
    /// </summary>
    private static int REMOVE_TAG = 0;
    /// <summary>
    /// Sprite, clip and sound catalogue loaded in init. Every effect method reads from it.
    /// </summary>
    private FruitSprites fruitSprites;
    /// <summary>
    /// Draw depths: plain fruits sit at 300, under-fruit effects at 250, the super fruit ray at 540
    /// just below the super fruit and special effects at 550.
    /// </summary>
    private const int FRUIT_Z_INDEX = 300;
    private const int BELOW_FRUIT_Z_INDEX = 250;
    private const int BELOW_SUPER_FRUIT_Z_INDEX = 540;
    private const int SUPER_FRUIT_Z_INDEX = 550;
    private const int SPECIAL_FRUIT_Z_INDEX = 550;
    private const int NORMAL_FRUIT_DETONATION_Z_INDEX = 550;
    private const float Particle_Duration = 0.6f;

    public DefaultFruitDetonationAnimation()
    {
    }

    public override void init()
    {
        HIGHLIGHT_TAG = DefaultFruitStates.DetonateSuperReplace;
        CREATE_TAG = DefaultFruitStates.DetonateNormal;
        REMOVE_TAG = DefaultFruitStates.DetonateBomb1;
        // Loads the catalogue by prefab name from the parent. Nothing else in this class sets
        // fruitSprites.
        fruitSprites = parent.getExtensionPrefab<FruitSprites>("StandartCombinations");
    }

    /// <summary>
    /// Sends an XFour fruit flying to its target, then hides it once the flight time has passed.
    /// The sound and the delayed removal are scheduled even when the sprite or the target is
    /// missing.
    /// </summary>
    private void detonateXFour(StateChange state)
    {
        XFourDetonationInfo info = state.argument as XFourDetonationInfo;
        // Returns before any sound or removal is scheduled when the argument has the wrong type.
        if (info == null)
        {
            return;
        }
        Point point = state.point;
        // flyTime is in milliseconds and the tween API uses seconds, so 400 becomes 0.4 s. The
        // same value times both the flight and the delayed removal.
        float time = info.flyTime * 0.001f;
        int textureId = state.textureId;
        TableSprite xFour = parent.getTableSprite(textureId);
        if (xFour != null && info.flyTo != null)
        {
            // Raises the flying sprite above plain fruits (300) so it is drawn over the board
            // while it travels.
            xFour.depth = 500;
            DragonBones.Unity.UIDragonBones dragonBones = xFour.getDragonBonesRenderer();
            FruitSprites.FruitDef fruitDef = fruitSprites.getFruitColorSprites(xFour.fruit);
            FeatureSprite featureSprite = new FeatureSprite(fruitDef.xFourFly, null);
            if (dragonBones != null)
            {
                // Loops the fly clip for the whole flight. removeXFourAfterFlying ends it by
                // removing the node.
                dragonBones.playInifiniteClip(featureSprite.dragonBonesAnimation);
            }
            FlyingLayer_BasicAnimation.startFlyAnimation(parent, time, xFour, point, (Point)info.flyTo, false);
        }
        SoundManager.playEffectOnce(fruitSprites.Sound_DetonateXFour, 350);
        tween.delayTime(time, delegate ()
        {
            this.removeXFourAfterFlying(state);
        });
    }

    /// <summary>
    /// Runs after the XFour flight. It does the same release-then-lookup as the other detonation
    /// handlers and then shrinks and fades the sprite away.
    /// </summary>
    private void removeXFourAfterFlying(StateChange state)
    {
        int textureId = state.textureId;
        parent.releaseTableSprite(textureId);
        TableSprite sprite = parent.getTableSprite(textureId);
        if (sprite != null)
        {
            runHideAnimation(sprite);
        }
    }

    /// <summary>
    /// Plays a striped or line-bomb detonation at the cell. If the change carries a texture, it
    /// also stretches the center fruit along the line. Assumes the argument is a
    /// LineDetonationInfo.
    /// </summary>
    private void detonateLine(StateChange state)
    {
        LineDetonationInfo info = state.argument as LineDetonationInfo;
        int direction = info.lineDirection;
        TableDirection tableDirection = parent.algorithm.table.direction;
        Point point = state.point;

        // A texture id of 0 means there is no center fruit to animate, so only the blink particles
        // play.
        if (state.textureId != 0)
        {
            detonateLineCenterFruit(direction, state.textureId, tableDirection);
        }

        if (info.shouldPlayLineBombBlink)
        {
            // The bomb-line clip has a single orientation. It is rotated 90 degrees when the line
            // should look horizontal on screen.
            if (isHorizontalAnimation(direction, tableDirection))
            {
                showBlink(fruitSprites.bombLineDetonationLine, point, 90, SPECIAL_FRUIT_Z_INDEX);

            }
            else
            {
                showBlink(fruitSprites.bombLineDetonationLine, point, 0, SPECIAL_FRUIT_Z_INDEX);
            }
        }
        else
        {
            // Both plays the vertical and the horizontal stripe clips together, so a cross shape
            // appears.
            if (direction == StandartFruitLineDirection.Both)
            {
                showBlink(fruitSprites.stripedDetonationVertical, point, 0, SPECIAL_FRUIT_Z_INDEX);
                showBlink(fruitSprites.stripedDetonationHorizontal, point, 0, SPECIAL_FRUIT_Z_INDEX);
            }
            else if (isHorizontalAnimation(direction, tableDirection))
            {
                showBlink(fruitSprites.stripedDetonationHorizontal, point, 0, SPECIAL_FRUIT_Z_INDEX);
            }
            else
            {
                showBlink(fruitSprites.stripedDetonationVertical, point, 0, SPECIAL_FRUIT_Z_INDEX);
            }
        }

        if (info.shouldPlayLineBombCenter)
        {
            showBlink(fruitSprites.bombLineDetonationCenter, point, 0, SPECIAL_FRUIT_Z_INDEX);
        }

        SoundManager.playEffectOnce(fruitSprites.Sound_DetonateStripes, 150);
    }

    /// <summary>
    /// Releases the center fruit's table sprite, then stretches it along the visual line axis while
    /// it fades out.
    /// </summary>
    private void detonateLineCenterFruit(int direction, int fruitId, TableDirection tableDirection)
    {
        parent.releaseTableSprite(fruitId);
        TableSprite fruitSprite = parent.getTableSprite(fruitId);
        if (fruitSprite == null)
        {
            UnityEngine.Debug.LogWarning("attempt to get non existing fruit");
            return;
        }

        bool isHorizontal = isHorizontalAnimation(direction, tableDirection);

        if (isHorizontal)
        {
            // Stretches 1.65 times along x for horizontal lines and along y otherwise, with the
            // other axis kept at 1.
            showLineCenterDetonation(fruitSprite, new UnityEngine.Vector2(1.65f, 1f));
        }
        else
        {
            showLineCenterDetonation(fruitSprite, new UnityEngine.Vector2(1f, 1.65f));
        }
    }

    /// <summary>
    /// Maps a logical line direction to its on-screen axis, using how the table flows. With
    /// BottomToTop or TopToBottom, Horizontal gives true. With LeftToRight or RightToLeft, Vertical
    /// gives true, so the axes swap on sideways tables. Any other pair, such as LeftToRight with
    /// Horizontal, gives false and the caller takes the vertical branch.
    /// </summary>
    private bool isHorizontalAnimation(int direction, TableDirection tableDirection)
    {
        bool vertical = tableDirection == TableDirection.BottomToTop || tableDirection == TableDirection.TopToBottom;
        bool byHorizontal = tableDirection == TableDirection.LeftToRight || tableDirection == TableDirection.RightToLeft;

        bool isHorizontal1 = vertical && direction == StandartFruitLineDirection.Horizontal;
        bool isHorizontal2 = byHorizontal && direction == StandartFruitLineDirection.Vertical;
        return isHorizontal1 || isHorizontal2;
    }

    /// <summary>
    /// Scales to the enlargement vector in 0.3 s with EaseInBack, which dips before growing, and
    /// fades to 0 in 0.32 s. The node is removed at 0.32 s, after both tweens have finished.
    /// </summary>
    private void showLineCenterDetonation(TableSprite fruit, UnityEngine.Vector2 enlargementVector)
    {
        tween.runAction(fruit.node,
            UTweenAction.Ease(
                Easing.EaseInBack, UTweenAction.ScaleTo(0.3f, enlargementVector)), 0);
        tween.runAction(fruit.node, UTweenAction.FadeToWidget(0.32f, 0), 0);
        tween.delayTime(0.32f, delegate ()
        {
            tween.runAction(fruit.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Shrinks a fruit to 0.01 over about 0.148 s and fades it out over about 0.295 s, then removes
    /// it once the fade ends. A null sprite is ignored.
    /// </summary>
    private void runHideAnimation(TableSprite ft)
    {
        if (ft == null)
        {
            return;
        }

        // Stops running scale, highlight and alpha actions first, so an endless highlight pulse or
        // a half-finished entrance cannot override the shrink and fade.
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        tween.stopAllActionsByTag(ft.node, HIGHLIGHT_TAG);
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.AlphaWidget);

        tween.runAction(ft.node, UTweenAction.ScaleTo(0.1476f, 0.01f), REMOVE_TAG);
        tween.runAction(ft.node, UTweenAction.FadeToWidget(0.2952f, 0), 0);
        tween.delayTime(0.2952f, delegate ()
        {
            tween.runAction(ft.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Bomb entrance: the fruit is fully opaque and starts at scale 0. It holds 0 for 0.23 s,
    /// overshoots to 1.5 in 0.09 s, holds 1.5 for 0.02 s and settles to 1 in 0.2 s, about 0.54 s in
    /// total.
    /// </summary>
    private void runShowBombAnimation(TableSprite ft)
    {
        ft.node.setAlphaWidget(1);
        ft.node.setScale(new UnityEngine.Vector2(0, 0));
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        // The whole chain is tagged CREATE_TAG, so higlightFruit can cut it short.
        tween.runAction(ft.node,
            UTweenAction.ScaleTo(0.23f, 0).then(
                UTweenAction.Ease(Easing.EaseOut2, UTweenAction.ScaleTo(0.090f, 1.50f)).then(
                    UTweenAction.ScaleTo(0.020f, 1.5f).then(
                        UTweenAction.Ease(Easing.EaseOut2, UTweenAction.ScaleTo(0.2f, 1f))
                )
        )), CREATE_TAG);
    }

    /// <summary>
    /// Entrance for XFour, line and super fruits. The fruit starts invisible at scale 0, pops to
    /// 1.55 in 0.095 s while fading in over the same time, pauses 0.035 s, then eases back to 1 in
    /// 0.205 s.
    /// </summary>
    private void runShowLineOrSuperAnimation(TableSprite ft)
    {
        ft.node.setAlphaWidget(0);
        ft.node.setScale(new UnityEngine.Vector2(0, 0));
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.AlphaWidget);
        tween.runAction(ft.node,
            UTweenAction.Ease(Easing.EaseOut2, UTweenAction.ScaleTo(0.095f, 1.55f)).then(
                UTweenAction.DelayTime(0.035f).then(
                    UTweenAction.ScaleTo(0.205f, 1f)
                )
        ), CREATE_TAG);
        tween.runAction(ft.node, UTweenAction.FadeToWidget(0.095f, 1f), 0);
    }

    /// <summary>
    /// Plain entrance: fades in and grows from 0.01 to 1, both over about 0.295 s. Only the scale
    /// tween carries CREATE_TAG.
    /// </summary>
    private void runShowAnimation(TableSprite ft)
    {
        ft.node.setAlphaWidget(0);
        ft.node.setScale(new UnityEngine.Vector2(0.01f, 0.01f));
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        tween.runAction(ft.node, UTweenAction.FadeToWidget(0.2952f, 1), 0);
        tween.runAction(ft.node, UTweenAction.ScaleTo(0.2952f, 1), CREATE_TAG);
    }

    /// <summary>
    /// A normalSoundId of 0 or below picks the fruit's own detonation sound, if the parent has one.
    /// A positive id indexes Sound_Pop directly, so it must be a valid index into that collection.
    /// </summary>
    private void playNormalFruitDetonateSound(Default_DetonateInfo info, TableSprite ft)
    {
        bool playDefaultSound = info.normalSoundId <= 0;
        if (playDefaultSound)
        {
            UnityEngine.AudioClip sound = parent.getFruitSound(parent.soundsDetonation, ft.fruit);
            if (sound != null)
            {
                SoundManager.playEffectOnce(sound, 350);
            }
        }
        else
        {
            SoundManager.playEffectOnce(fruitSprites.Sound_Pop[info.normalSoundId], 100);
        }
    }

    /// <summary>
    /// Chooses the burst clip: first the parent's per-fruit detonation clip. Only when there is
    /// none, and only for type 1 fruits, it falls back to the color definition's
    /// particleDetonation. The particle plays once at the cell and removes itself when the clip
    /// ends.
    /// </summary>
    private void playNormalFruitDetonateAnimation(TableSprite ft, UnityEngine.Vector2 cellPosition)
    {
        DragonBonesClipWrap clip = parent.getFruitClip(parent.animationsDetonation, ft.fruit);
        DragonBones.Unity.DragonBonesClip dragonBonesClip = null;
        if (clip != null)
        {
            dragonBonesClip = clip.clip;
        }
        else if (ft.fruit.type == 1)
        {
            FruitSprites.FruitDef colorDef = fruitSprites.getFruitColorSprites(ft.fruit);
            if (colorDef != null && DragonBones.Unity.DragonBonesClip.isValid(colorDef.particleDetonation))
            {
                dragonBonesClip = colorDef.particleDetonation;
            }
        }

        if (DragonBones.Unity.DragonBonesClip.isValid(dragonBonesClip))
        {
            TableSprite particle = createSpriteFromClip(dragonBonesClip, NORMAL_FRUIT_DETONATION_Z_INDEX);
            if (particle != null)
            {
                DragonBones.Unity.UIDragonBones dragonBones = particle.getDragonBonesRenderer();
                parent.placeParticle(cellPosition, particle);
                FeatureSprite sprite = particle.spriteName;
                if (dragonBones != null && sprite != null)
                {
                    dragonBones.playClip(sprite.dragonBonesAnimation, 1, delegate ()
                    {
                        tween.runAction(particle.node, UTweenAction.RemoveFromParent(), 0);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Pops a normal fruit. If the argument is a SuperFruitDetonationInfo with a super fruit point,
    /// the super fruit disappear sequence runs instead of the plain pop. A replacement fruit is
    /// created whether or not the old sprite was found.
    /// </summary>
    private void detonateNormal(StateChange state)
    {
        Point point = state.point;
        // Screen position is computed before the release, because the particles and the flash
        // below are placed with it.
        UnityEngine.Vector2 cellPos = parent.pointToPoint(point);
        Default_DetonateInfo info = state.argument as Default_DetonateInfo;
        int textureId = state.textureId;
        parent.releaseTableSprite(textureId);
        TableSprite ft = parent.getTableSprite(textureId);
        if (ft != null)
        {
            SuperFruitDetonationInfo superFruitInfo = state.argument as SuperFruitDetonationInfo;
            if (superFruitInfo != null && superFruitInfo.superFruitPoint != null)
            {
                runDisappearNormalFromSuperFruitAnimation(state, point, info);
            }
            else
            {
                playNormalFruitDetonateSound(info, ft);
                playNormalFruitDetonateAnimation(ft, cellPos);
                runHideAnimation(ft);
                // Adds a white flash at 0.7 scale under the fruits. getDetonateFruitFlashParticle
                // tweens and removes it on its own.
                parent.placeParticle(cellPos, getDetonateFruitFlashParticle(parent.textures_scale, UnityEngine.Color.white, 0.7f));
            }
        }

        // Assumes the argument is a Default_DetonateInfo, since it reads it without a null check.
        if (info.replacementFruit != null)
        {
            replaceFruitAnimation(state, info);
        }
    }

    private void runShowelBoosterAnimation(StateChange state)
    {
        Point point = state.point;
        showShowelBooster(point);
    }

    /// <summary>
    /// Returns four points one cell past the board in each direction, along the center's row and
    /// column. Center (2,3) on an 8x9 board gives (2,-1), (2,9), (-1,3) and (8,3).
    /// </summary>
    private List<Point> getEdgePoints(Point centerPoint, int tableWidth, int tableHeight)
    {
        List<Point> edgePoints = new List<Point>()
        {
            new Point(centerPoint.x, -1),
            new Point(centerPoint.x, tableHeight),
            new Point(-1, centerPoint.y),
            new Point(tableWidth, centerPoint.y)
        };

        return edgePoints;
    }

    /// <summary>
    /// Sends one tractor sprite from the booster cell toward each board edge. showLineBooster drops
    /// the directions with nothing to travel.
    /// </summary>
    private void runLineBoosterAnimation(StateChange state)
    {
        Point point = state.point;
        int tableWidth = parent.algorithm.table.width;
        int tableHeight = parent.algorithm.table.height;
        List<Point> edgePoints = getEdgePoints(point, tableWidth, tableHeight);
        if (edgePoints != null)
        {
            foreach (Point p in edgePoints)
            {
                showLineBooster(point, p);
            }
        }
    }

    /// <summary>
    /// Handles one step of a super fruit's effect on another fruit. It needs the sprite and a
    /// SuperFruitDetonationInfo with a super fruit point, and otherwise does nothing. The new state
    /// selects ray, radiance, pulse or disappear.
    /// </summary>
    private void runPartOfSuperFruitAnimation(StateChange state)
    {
        Point currentPoint = state.point;
        SuperFruitDetonationInfo oldInfo = state.argument as SuperFruitDetonationInfo;
        int textureId = state.textureId;
        TableSprite ft = parent.getTableSprite(textureId);

        if (ft != null && oldInfo != null && oldInfo.superFruitPoint != null)
        {
            int newState = state.newState;
            if (newState == DefaultFruitStates.DetonateFromSuperRay)
            {
                runSuperFruitRayAnimation((Point)oldInfo.superFruitPoint, currentPoint);
            }
            else if (newState == DefaultFruitStates.DetonateFromSuperRadiance)
            {
                runRadianceNormalFromSuperFruitAnimation(currentPoint);
            }
            else if (newState == DefaultFruitStates.DetonateFromSuperPulse)
            {
                runPulsatingNormalFromSuperFruitAnimation(state, currentPoint);
            }
            else if (newState == DefaultFruitStates.DetonateFromSuperDisappear)
            {
                runDisappearNormalFromSuperFruitAnimation(state, currentPoint, oldInfo);
            }
        }
    }

    /// <summary>
    /// Plays the front start radiance once at the fruit's cell with an empty completion callback.
    /// </summary>
    private void runRadianceNormalFromSuperFruitAnimation(Point p)
    {
        this.showRadiance(fruitSprites.superfruitDetonateNormalFruitFrontStart, p, delegate () { }, 1, NORMAL_FRUIT_DETONATION_Z_INDEX);
    }

    /// <summary>
    /// Pulses the fruit through four eased 0.2 s steps (1.1, 1.0, 1.2, 1.0), 0.8 s in total, while
    /// a radiance plays under it.
    /// </summary>
    private void runPulsatingNormalFromSuperFruitAnimation(StateChange state, Point p)
    {
        TableSprite ft = parent.getTableSprite(state.textureId);
        UTweenAction first = UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.2f, 1.1f));
        UTweenAction second = UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.2f, 1.0f));
        UTweenAction third = UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.2f, 1.2f));
        UTweenAction fourth = UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.2f, 1.0f));
        // The ceiling turns this constant into 3 loops of the under-fruit radiance.
        int times = (int)System.Math.Ceiling(2.3952095027633806);
        showRadiance(fruitSprites.superfruitDetonateNormalFruitUnder, p, delegate (){}, times, BELOW_FRUIT_Z_INDEX);
        // Clears earlier scale tweens so the pulse starts from a clean state. ft is used without a
        // null check.
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        tween.runAction(ft.node, first.then(second).then(third).then(fourth), 0);
    }

    /// <summary>
    /// Final super fruit effect on a fruit: plays its detonation sound, shows front (550) and back
    /// (250) end radiances that sandwich the fruit, and removes the fruit node 0.375 s (15 × 0.025)
    /// later.
    /// </summary>
    private void runDisappearNormalFromSuperFruitAnimation(StateChange state, Point p, Default_DetonateInfo info)
    {
        TableSprite ft = parent.getTableSprite(state.textureId);

        playNormalFruitDetonateSound(info, ft);
        this.showRadiance(fruitSprites.superfruitDetonateNormalFruitEndFront, p, delegate () { }, 1, NORMAL_FRUIT_DETONATION_Z_INDEX);
        this.showRadiance(fruitSprites.superfruitDetonateNormalFruitEndBack, p, delegate () { }, 1, BELOW_FRUIT_Z_INDEX);
        tween.delayTime(0.025f*15, delegate () 
        {
            tween.runAction(ft.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Creates the replacement fruit's sprite at the same cell, plays the entrance for its type
    /// and, if the parent has one, the fruit's creation sound.
    /// </summary>
    private void replaceFruitAnimation(StateChange state, Default_DetonateInfo info)
    {
        Fruit fruit = info.replacementFruit;
        Point point = state.point;
        TableSprite createdFruit = parent.createFruit(fruit, point, DrawZone.Default);
        showFruit(fruit, createdFruit, point);
        UnityEngine.AudioClip sound = parent.getFruitSound(parent.soundsCreation, createdFruit.fruit);
        if (sound != null)
        {
            SoundManager.playEffectOnce(sound, 200);
        }
    }

    /// <summary>
    /// Picks an entrance by fruit type: bomb, XFour, line and super have their own. A null or plain
    /// fruit gets the fade-and-grow entrance.
    /// </summary>
    private void showFruit(Fruit fruit, TableSprite sprite, Point p)
    {
        if (fruit != null && fruit.type == StandartFruitType.Bomb)
        {
            showBomb(sprite, p);
        }
        else if (fruit != null && fruit.type == StandartFruitType.XFour)
        {
            showXFour(sprite);
        }
        else if (fruit != null && fruit.type == StandartFruitType.Line)
        {
            showLine(sprite, p);
        }
        else if (fruit != null && fruit.type == StandartFruitType.Super)
        {
            showSuper(sprite, p);
        }
        else
        {
            runShowAnimation(sprite);
        }
    }

    private void showBomb(TableSprite bomb, Point p)
    {
        showBlink(fruitSprites.bombBlink, p, 0, SPECIAL_FRUIT_Z_INDEX);
        runShowBombAnimation(bomb);
    }

    private void showXFour(TableSprite xFour)
    {
        runShowLineOrSuperAnimation(xFour);
    }

    private void showLine(TableSprite line, Point p)
    {
        showBlink(fruitSprites.stripeBlink, p, 0, SPECIAL_FRUIT_Z_INDEX);
        runShowLineOrSuperAnimation(line);
    }

    private void showSuper(TableSprite super, Point p)
    {
        showBlink(fruitSprites.stripeBlink, p, SPECIAL_FRUIT_Z_INDEX, SPECIAL_FRUIT_Z_INDEX);
        runShowLineOrSuperAnimation(super);
    }

    /// <summary>
    /// Spawns a one-shot clip at a cell, optionally rotated around z by rotation degrees, and
    /// removes it when the clip finishes once. A rotation of 0 skips the Rotate call.
    /// </summary>
    private void showBlink(DragonBones.Unity.DragonBonesClip clip, Point p, int rotation = 0, int zIndex = SPECIAL_FRUIT_Z_INDEX)
    {
        UnityEngine.Vector2 point = parent.pointToPoint(p);
        TableSprite blink = createSpriteFromClip(clip, zIndex);
        if (rotation != 0)
        {
            blink.transform.Rotate(new UnityEngine.Vector3(0, 0, rotation));
        }
        parent.placeParticle(point, blink);
        DragonBones.Unity.UIDragonBones dragonBones = blink.getDragonBonesRenderer();
        FeatureSprite sprite = blink.spriteName;
        if (dragonBones != null && sprite != null)
        {
            dragonBones.playClip(sprite.dragonBonesAnimation, 1, delegate ()
            {
                tween.runAction(blink.node, UTweenAction.RemoveFromParent(), 0);
            });
        }
    }

    /// <summary>
    /// Wraps a clip in a sprite in the fruit draw zone and sizes it to one cell, rounding cell_size
    /// (63.6 becomes 64). Callers may resize it afterwards, as showShowelBooster does.
    /// </summary>
    private TableSprite createSpriteFromClip(DragonBones.Unity.DragonBonesClip clip, int zindex)
    {
        FeatureSprite sprite = new FeatureSprite(clip, null);
        TableSprite particle = parent.createSpriteOptimised(sprite, DrawZone.FruitZone, zindex);
        particle.width = UnityEngine.Mathf.RoundToInt(parent.cell_size);
        particle.height = UnityEngine.Mathf.RoundToInt(parent.cell_size);
        return particle;
    }

    /// <summary>
    /// Shows the bomb blast at the center. A bombRadius above 1 chooses the bigger bombBomb clip.
    /// The 400-degree rotation ends in the same pose as 40 degrees.
    /// </summary>
    private void showBombCenterDetonationState(StateChange change)
    {
        Default_DetonateInfo info = change.argument as Default_DetonateInfo;
        if (info.bombRadius > 1)
        {
            showBlink(fruitSprites.bombBombDetonation, change.point, 400, SPECIAL_FRUIT_Z_INDEX);
        }
        else
        {
            showBlink(fruitSprites.bombDetonation, change.point, 400, SPECIAL_FRUIT_Z_INDEX);
        }
        SoundManager.playEffectOnce(fruitSprites.Sound_DetonateBomb, 150);
    }

    /// <summary>
    /// Draws a ray from the super fruit toward one target cell. The sprite is anchored at the super
    /// fruit, turned by the negated table angle between the points and stretched along its local y
    /// by rayScale.
    /// </summary>
    private void runSuperFruitRayAnimation(Point fromPoint, Point toPoint)
    {
        float rayScale = Default_SuperFruit.getSuperRayScale(fromPoint, toPoint);
        UnityEngine.Vector2 point = parent.pointToPoint(fromPoint);
        DragonBones.Unity.DragonBonesClip clip = fruitSprites.superfruitRayDetonation;
        TableSprite ray = createSpriteFromClip(clip, BELOW_SUPER_FRUIT_Z_INDEX);
        DragonBones.Unity.UIDragonBones dragonBones = ray.getDragonBonesRenderer();
        FeatureSprite sprite = ray.spriteName;
        // Returns before placing anything when the clip cannot be played. The created sprite is
        // then left as it is.
        if (dragonBones == null || sprite == null)
        {
            return;
        }
        ray.transform.Rotate(new UnityEngine.Vector3(0, 0, -parent.algorithm.table.getAngleBetweenPoints(fromPoint, toPoint)));
        ray.transform.localScale = new UnityEngine.Vector3(1f, rayScale, 1f);
        parent.placeParticle(point, ray);
        // Slows playback in step with the stretch, so a ray scaled 2x plays at half speed.
        dragonBones.setTimeScale(1f/rayScale);
        SoundManager.playEffectOnce(fruitSprites.Sound_DetonateSpecial_Ray, 150);
        dragonBones.playClip(sprite.dragonBonesAnimation, 1, delegate ()
        {
            tween.runAction(ray.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Places the shovel booster clip one cell above the target cell and enlarges it to 2.5 cells.
    /// With a 60-unit cell it becomes 150 by 150. It removes itself after one play.
    /// </summary>
    private void showShowelBooster(Point point)
    {
        UnityEngine.Vector2 position = parent.pointToPoint(point);
        DragonBones.Unity.DragonBonesClip clip = fruitSprites.showelBooster;
        TableSprite bref = createSpriteFromClip(clip, CREATE_TAG);
        DragonBones.Unity.UIDragonBones dragonBones = bref.getDragonBonesRenderer();
        FeatureSprite sprite = bref.spriteName;
        if (dragonBones == null || sprite == null)
        {
            return;
        }
        position.y += parent.cell_size;
        parent.placeParticle(position, bref);
        bref.width = UnityEngine.Mathf.RoundToInt(parent.cell_size * 2.5f);
        bref.height = UnityEngine.Mathf.RoundToInt(parent.cell_size * 2.5f);
        dragonBones.playClip(sprite.dragonBonesAnimation, 1, delegate ()
        {
            tween.runAction(bref.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Moves a tractor sprite from the start cell to an edge point at 0.18 s per cell. Four cells
    /// take 0.72 s, and the clip loops ceil(4) = 4 times to cover the move.
    /// </summary>
    private void showLineBooster(Point startPoint, Point destinationPoint)
    {
        UnityEngine.Vector2 startPosition = parent.pointToPoint(startPoint);
        UnityEngine.Vector2 endPosition = parent.pointToPoint(destinationPoint);

        float distance = UnityEngine.Vector2.Distance(startPosition, endPosition);

        // An edge at most one cell away has no cells to cross, so no sprite is made. This happens
        // when the booster sits on that board edge.
        if (distance <= parent.cell_size)
        {
            return;
        }

        DragonBones.Unity.DragonBonesClip clip = fruitSprites.tractorBooster;
        TableSprite bref = createSpriteFromClip(clip, CREATE_TAG);
        DragonBones.Unity.UIDragonBones dragonBones = bref.getDragonBonesRenderer();
        FeatureSprite sprite = bref.spriteName;

        if (dragonBones == null || sprite == null)
        {
            return;
        }

        parent.placeParticle(startPosition, bref);

        // The clip faces right by default. Left is a 180-degree flip around y, and up or down is a
        // ±90-degree turn around z. The left test comes first, which fits the edge points, since
        // each differs from the start on only one axis.
        UnityEngine.Vector3 rotation = new UnityEngine.Vector3();
        if (endPosition.x < startPosition.x)
        {
            rotation.y = 180;
        }
        else if (endPosition.y > startPosition.y)
        {
            rotation.z = 90;
        }
        else if (endPosition.y < startPosition.y)
        {
            rotation.z = -90;
        }
        bref.transform.Rotate(rotation);

        float time = 0.18f * distance / parent.cell_size;

        tween.runAction(bref.node, UTweenAction.MoveTo(time, endPosition), 0);

        dragonBones.playClip(sprite.dragonBonesAnimation, UnityEngine.Mathf.CeilToInt(distance / parent.cell_size), delegate ()
        {
            tween.runAction(bref.node, UTweenAction.RemoveFromParent(), 0);
        });
    }

    /// <summary>
    /// Used on fruits affected by a super fruit swap. With a replacement, the old sprite is
    /// released and hidden and the new fruit appears and pulses. Without one, the existing fruit
    /// just starts pulsing.
    /// </summary>
    private void detonateSuperReplace(StateChange state)
    {
        int textureId = state.textureId;
        Point point = state.point;
        TableSprite ft = parent.getTableSprite(textureId);
        Default_DetonateInfo info = state.argument as Default_DetonateInfo;
        Fruit replacementFruit = info.replacementFruit;
        if (replacementFruit != null)
        {
            parent.releaseTableSprite(textureId);
            runHideAnimation(ft);
            replaceFruit(ft, replacementFruit, point);
        }
        else
        {
            higlightFruit(ft);
        }
    }

    /// <summary>
    /// Assigns the new sprite to the parameter. The old sprite is not touched here, so callers must
    /// hide it first, as detonateSuperReplace does.
    /// </summary>
    private void replaceFruit(TableSprite ft, Fruit newFruit, Point p)
    {
        ft = parent.createFruit(newFruit, p, DrawZone.Default);
        showFruit(newFruit, ft, p);
        higlightFruit(ft);
    }

    /// <summary>
    /// Runs the super fruit's own detonation. A create radiance hands off to a looping radiance
    /// while the fruit spins. After the spin, the loop is removed, the explode sound plays and a
    /// disappear radiance runs, removing the fruit when it ends.
    /// </summary>
    private void detonateSuperCenter(StateChange state)
    {
        int textureId = state.textureId;
        parent.releaseTableSprite(textureId);
        TableSprite ft = parent.getTableSprite(textureId);
        if (ft == null)
        {
            return;
        }
        // Puts the spinning fruit at the special effects depth, above plain fruits.
        ft.depth = SUPER_FRUIT_Z_INDEX;
        Point point = state.point;
        TableSprite superFruitLoopSprite = null;
        showRadiance(fruitSprites.superfruitRayCreate, point, delegate ()
        {
            // Set from the create radiance's callback, so the spin-end callback finds the loop
            // only if it has already started.
            superFruitLoopSprite = showRadianceLoop(fruitSprites.superfruitLoop, point);
        });

        // Holds back 800 ms for the two 0.4 s scale steps after the spin, so the whole sequence
        // fits state.duration. With a duration of 2000 ms, the fruit spins for 1.2 s.
        float rotationTime = (state.duration - 800) * 0.001f;
        // Stops position, highlight and scale tweens so none of them fight the spin and the final
        // scale steps.
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Position);
        tween.stopAllActionsByTag(ft.node, HIGHLIGHT_TAG);
        tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
        SoundManager.playEffect(fruitSprites.Sound_DetonateSpecial_Appear);
        tween.runAction(ft.node,
            UTweenAction.Ease(Easing.EaseOut, UTweenAction.RotateBy(rotationTime, -1080)).then(
                UTweenAction.CallFunc(delegate ()
                {
                    if (superFruitLoopSprite != null)
                    {
                        tween.runAction(superFruitLoopSprite.node, UTweenAction.RemoveFromParent(), 0);
                    }
                    SoundManager.playEffect(fruitSprites.Sound_DetonateSpecial_Explode);
                    showRadiance(fruitSprites.superfruitDisappear, point, delegate () {
                        tween.runAction(ft.node, UTweenAction.RemoveFromParent(), 0);
                    }, 1, SPECIAL_FRUIT_Z_INDEX);
                })).then(
                    UTweenAction.ScaleTo(0.4f, 1.1f).then(
                        UTweenAction.ScaleTo(0.4f, 0)
                )
        ), 0);
    }

    /// <summary>
    /// Plays a clip times times at a cell. When it finishes, it removes the sprite and then calls
    /// callback. If the clip cannot be played, the sprite is still placed and the callback never
    /// runs, so work chained on it, such as removing the super fruit, does not happen.
    /// </summary>
    private void showRadiance(DragonBones.Unity.DragonBonesClip clip, Point p, CallbackVoid callback, int times = 1, int zIndex = BELOW_FRUIT_Z_INDEX)
    {
        UnityEngine.Vector2 position = parent.pointToPoint(p);
        TableSprite radiance = createSpriteFromClip(clip, zIndex);
        parent.placeParticle(position, radiance);
        DragonBones.Unity.UIDragonBones dragonBones = radiance.getDragonBonesRenderer();
        FeatureSprite sprite = radiance.spriteName;
        if (dragonBones != null && sprite != null)
        {
            dragonBones.playClip(sprite.dragonBonesAnimation, times, delegate ()
            {
                tween.runAction(radiance.node, UTweenAction.RemoveFromParent(), 0);
                callback();
            });
        }
    }

    /// <summary>
    /// Like showRadiance, but the clip loops with no end. The sprite is returned so the caller can
    /// remove it later.
    /// </summary>
    private TableSprite showRadianceLoop(DragonBones.Unity.DragonBonesClip clip, Point p, int zIndex = BELOW_FRUIT_Z_INDEX)
    {
        UnityEngine.Vector2 position = parent.pointToPoint(p);
        TableSprite radiance = createSpriteFromClip(clip, zIndex);
        parent.placeParticle(position, radiance);
        DragonBones.Unity.UIDragonBones dragonBones = radiance.getDragonBonesRenderer();
        FeatureSprite sprite = radiance.spriteName;
        if (dragonBones != null && sprite != null)
        {
            dragonBones.playInifiniteClip(sprite.dragonBonesAnimation);
        }
        return radiance;
    }

    /// <summary>
    /// Starts an endless pulse, 1 to 1.2 and back over 0.6 s. Entrance and earlier highlight
    /// actions are stopped first, so a fruit never carries two pulses.
    /// </summary>
    private void higlightFruit(TableSprite ft)
    {

        if (ft == null)
        {
            return;
        }

        // The inner steps are tagged as well, so stopping by HIGHLIGHT_TAG catches the pulse
        // wherever it is.
        UTweenAction scaleIn = UTweenAction.ScaleTo(0.3f, 1.2f);
        scaleIn.tag = HIGHLIGHT_TAG;
        UTweenAction scaleOut = UTweenAction.ScaleTo(0.3f, 1);
        scaleOut.tag = HIGHLIGHT_TAG;
        tween.stopAllActionsByTag(ft.node, CREATE_TAG);
        tween.stopAllActionsByTag(ft.node, HIGHLIGHT_TAG);
        tween.runAction(ft.node, (UTweenAction.RepeatForever(scaleIn.then(scaleOut))), HIGHLIGHT_TAG);
    }

    private void higlightFruitState(StateChange state)
    {
        TableSprite ft = parent.getTableSprite(state.textureId);
        higlightFruit(ft);
    }

    /// <summary>
    /// First bomb stage: the bomb pulses in place while its blast plays.
    /// </summary>
    private void detonateBomb1(StateChange change)
    {
        higlightFruitState(change);
        showBombCenterDetonationState(change);
    }

    /// <summary>
    /// Second bomb stage: the blast plays again, then the bomb pops like a normal fruit, including
    /// any replacement.
    /// </summary>
    private void detonateBomb2(StateChange change)
    {
        showBombCenterDetonationState(change);
        detonateNormal(change);
    }

    /// <summary>
    /// Bonus fruit placement reuses the normal pop, so its replacement fruit, if any, appears with
    /// its type's entrance.
    /// </summary>
    private void placeBonusFruit(StateChange change)
    {
        detonateNormal(change);
    }

    /// <summary>
    /// Dispatches by the new state. States not listed here are ignored.
    /// </summary>
    private void onDetonate(StateChange change)
    {
        int newState = change.newState;
        if (newState == DefaultFruitStates.DetonateNormal)
        {
            detonateNormal(change);
        }
        else if (newState == DefaultFruitStates.DetonateLine)
        {
            detonateLine(change);
        }
        else if (newState == DefaultFruitStates.DetonateBomb1)
        {
            detonateBomb1(change);
        }
        else if (newState == DefaultFruitStates.DetonateBomb2)
        {
            detonateBomb2(change);
        }
        else if (newState == DefaultFruitStates.DetonateSuperCenter)
        {
            detonateSuperCenter(change);
        }
        else if (newState == DefaultFruitStates.DetonateSuperReplace)
        {
            detonateSuperReplace(change);
        }
        else if (
            newState == DefaultFruitStates.DetonateFromSuperRay ||
            newState == DefaultFruitStates.DetonateFromSuperRadiance ||
            newState == DefaultFruitStates.DetonateFromSuperPulse ||
            newState == DefaultFruitStates.DetonateFromSuperDisappear
        )
        {
            runPartOfSuperFruitAnimation(change);
        }
        else if (newState == DefaultFruitStates.PlaceBonusFruit)
        {
            placeBonusFruit(change);
        }
        else if (newState == DefaultFruitStates.DetonateXFour)
        {
            detonateXFour(change);
        }
        else if (newState == DefaultFruitStates.BoosterAnimation)
        {
            runShowelBoosterAnimation(change);
        }
        else if (newState == DefaultFruitStates.LineBoosterAnimation)
        {
            runLineBoosterAnimation(change);
        }
    }

    public override void registerStateListeners(StateRouter router)
    {
        // Subscribes onDetonate to changes carrying the detonate tag within the standard
        // combinations zone.
        router.registerNewStateListener(
            StandartCombinations.StateZone,
            DefaultFruitStates.Tag_Detonate,
            new StateListener(onDetonate));
    }

    /// <summary>
    /// Creation sound for the four special types. Plain and other types give null.
    /// </summary>
    private UnityEngine.AudioClip getCreateFruitSound(Fruit fruit)
    {
        if (fruit.type == StandartFruitType.Line)
        {
            return fruitSprites.Sound_CreateStripes;
        }
        else if (fruit.type == StandartFruitType.Bomb)
        {
            return fruitSprites.Sound_CreateBomb;
        }
        else if (fruit.type == StandartFruitType.Super)
        {
            return fruitSprites.Sound_CreateSpecial;
        }
        else if (fruit.type == StandartFruitType.XFour)
        {
            return fruitSprites.Sound_CreateXFour;
        }

        return null;
    }

    /// <summary>
    /// Handles only type 1 (plain) fruits and gives null otherwise, like the other creators in
    /// getFruitCreators.
    /// </summary>
    public TableSprite createFruit(Fruit fruit, Point p, DrawZone zone)
    {
        if (fruit.type == 1)
        {
            return createTableSprite(fruit, p, FRUIT_Z_INDEX, zone);
        }
        return null;
    }

    private TableSprite createSuper(Fruit fruit, Point p, DrawZone zone)
    {
        if (fruit.type != StandartFruitType.Super)
        {
            return null;
        }

        return createTableSprite(fruit, p, FRUIT_Z_INDEX, zone);
    }

    /// <summary>
    /// Builds a striped fruit sprite. On a table where table_info.direction_horizontal is set,
    /// Horizontal and Vertical are swapped for the sprite lookup only. Both is left alone.
    /// </summary>
    private TableSprite createStriped(Fruit fruit, Point p, DrawZone zone)
    {
        if (fruit.type != StandartFruitType.Line)
        {
            return null;
        }

        int oldDirection = fruit.lineDirection;
        if (fruit.type == StandartFruitType.Line && parent.table_info.direction_horizontal)
        {
            if (fruit.lineDirection == StandartFruitLineDirection.Horizontal)
                fruit.lineDirection = StandartFruitLineDirection.Vertical;
            else if (fruit.lineDirection == StandartFruitLineDirection.Vertical)
                fruit.lineDirection = StandartFruitLineDirection.Horizontal;
        }
        TableSprite result = createTableSprite(fruit, p, FRUIT_Z_INDEX, zone);
        // Restores the model's direction right after the lookup, so only the sprite choice sees
        // the swap.
        fruit.lineDirection = oldDirection;

        return result;
    }

    private TableSprite createBomb(Fruit fruit, Point p, DrawZone zone)
    {
        if (fruit.type != StandartFruitType.Bomb)
        {
            return null;
        }

        return createTableSprite(fruit, p, FRUIT_Z_INDEX, zone);
    }

    private TableSprite createXFour(Fruit fruit, Point p, DrawZone zone)
    {
        if (fruit.type != StandartFruitType.XFour)
        {
            return null;
        }

        return createTableSprite(fruit, p, FRUIT_Z_INDEX, zone);
    }

    /// <summary>
    /// Looks up the sprite for the fruit and asks the parent for its texture. With no sprite name,
    /// it logs an error and returns null.
    /// </summary>
    private TableSprite createTableSprite(Fruit fruit, Point p, int zIndex, DrawZone zone)
    {
        FeatureSprite name = fruitSprites.getFruitSpriteName(fruit);
        if (name == null)
        {
            UnityEngine.Debug.LogError("Unexpected null");
            return null;
        }
        return parent.createFruitTexture(name, p, fruit, zIndex, zone);
    }

    /// <summary>
    /// Makes a flash under the fruits, tinted with color. The scale expression reduces to 0.45 ×
    /// scale for any nonzero textures_scale, which is 0.315 at the default 0.7. The flash grows to
    /// 1 and fades out over 0.3 s, then removes itself.
    /// </summary>
    public TableSprite getDetonateFruitFlashParticle(float textures_scale, UnityEngine.Color color, float scale = 0.7f)
    {
        FeatureSprite fs = new FeatureSprite(fruitSprites.ParticleBlink);
        TableSprite ft = parent.createSpriteOptimised(fs, DrawZone.FruitZone, BELOW_FRUIT_Z_INDEX);
        float scl = textures_scale * 0.3f / textures_scale * scale * 1.5f;
        ft.node.setScale(new UnityEngine.Vector2(scl, scl));
        // The pixel size does use textures_scale: a 60-unit cell with scale 1 at 0.7 gives 63.
        ft.width = UnityEngine.Mathf.RoundToInt(parent.cell_size * textures_scale * scale * 1.5f);
        ft.height = UnityEngine.Mathf.RoundToInt(parent.cell_size * textures_scale * scale * 1.5f);
        UI2DSprite rend = ft.getSpriteRenderer();

        rend.color = color;

        tween.runAction(ft.node, UTweenAction.ScaleTo(0.3f, 1), 0);
        tween.runAction(ft.node, UTweenAction.FadeToWidget(0.3f, 0).then(UTweenAction.RemoveFromParent()), 0);

        return ft;
    }

    /// <summary>
    /// Gives score colors for plain fruits and the four special types, and null for any other fruit
    /// type.
    /// </summary>
    public ScoreColor getFruitColor(Fruit fruit)
    {
        if (fruit.type == 1 ||
            fruit.type == StandartFruitType.Line || 
            fruit.type == StandartFruitType.Bomb ||
            fruit.type == StandartFruitType.Super ||
            fruit.type == StandartFruitType.XFour)
        {
            return fruitSprites.getFruitColor(fruit);
        }
        return null;
    }

    public override List<FruitSound> getCreateFruitSounds()
    {
        List<FruitSound> res = new List<FruitSound>();
        res.Add(getCreateFruitSound);
        return res;
    }

    /// <summary>
    /// Exposes each type-specific creator. Each one returns null for types it does not handle.
    /// </summary>
    public override List<FruitSpriteCreator> getFruitCreators()
    {
        List<FruitSpriteCreator> res = new List<FruitSpriteCreator>();
        res.Add(createFruit);
        res.Add(createBomb);
        res.Add(createStriped);
        res.Add(createSuper);
        res.Add(createXFour);
        return res;
    }

    public override List<GetFruitColor> getFruitColors()
    {
        List<GetFruitColor> res = new List<GetFruitColor>();
        res.Add(getFruitColor);
        return res;
    }
}
