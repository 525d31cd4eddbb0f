/// <summary>
/// Normal fruits are removed here: the emptied cell may take a replacement fruit the figure has
/// queued, a sound id is chosen, and a DetonateNormal animation is queued on the figure. Figures
/// that come from a super fruit get a longer super-fruit variant of that animation.
/// Default_DetonateInfo is the payload attached to the animation, and its protected copy
/// constructor lets subclasses such as SuperFruitDetonationInfo start from an existing payload. The
/// Default_NormalFruit constructor registers the instance on ComboUtils, which is how
/// Default_SuperFruit reaches removePointAsNormalFruit. applyBombBooster starts a standalone
/// detonation from a single point.
/// </summary>
public class Default_DetonateInfo
{
    public int normalSoundId;
    public Fruit replacementFruit;
    public int bombRadius = 1;

    public Default_DetonateInfo()
    {
    }

    /// <summary>
    /// Copies all three fields, so a derived payload built with base(other) keeps the sound id,
    /// replacement and radius.
    /// </summary>
    protected Default_DetonateInfo(Default_DetonateInfo other)
    {
        normalSoundId = other.normalSoundId;
        replacementFruit = other.replacementFruit;
        bombRadius = other.bombRadius;
    }
}

public class Default_NormalFruit
{
    private readonly Algorithm algorithm;
    private readonly ComboUtils comboUtils;

    /// <summary>
    /// Upper bound for normalSoundId, so every iteration coefficient above 8 plays sound 8.
    /// </summary>
    private const int MaxNormalSoundId = 8;

    public const int DetonationTime = 180;

    public Default_NormalFruit(Algorithm algorithm, ComboUtils comboUtils)
    {
        this.algorithm = algorithm;
        this.comboUtils = comboUtils;
        // Default_SuperFruit calls removePointAsNormalFruit through comboUtils.normalFruit, which
        // this assignment sets.
        this.comboUtils.normalFruit = this;
    }

    public void removePointAsNormalFruit(int delay, FigureDetonation info, Point point, Fruit f,
        Default_DetonateInfo detonation_info = null)
    {
        DefaultSwipeCombos defaultSwipe = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
        DefaultFigureDetonation defaultInfo = defaultSwipe.getDefaultInfo(info);
        bool shouldPlaySuperFruitDetonationAnimation = defaultInfo != null &&
                                                       defaultInfo.type == DefaultFigureDetonation
                                                           .FigureDetonationType.SuperFruit;
        // A caller-supplied payload is rebuilt as a SuperFruitDetonationInfo so the animation also
        // gets the super fruit's center. Its static type Default_DetonateInfo selects the
        // base-copy constructor, which clears superFruitPoint before the line below sets it.
        if (shouldPlaySuperFruitDetonationAnimation && detonation_info != null)
        {
            SuperFruitDetonationInfo newInfo =
                new SuperFruitDetonationInfo(detonation_info);
            newInfo.superFruitPoint = defaultInfo.specialFruitDetonationCenter;
            detonation_info = newInfo;
        }

        // With no payload, one is made: a super-fruit payload aimed at the detonation center for
        // super-fruit figures, a plain default otherwise.
        if (detonation_info == null)
        {
            //Default behaviour: then play animation depending
            //on if figure is supper fruit detonation
            if (shouldPlaySuperFruitDetonationAnimation)
            {
                detonation_info = new SuperFruitDetonationInfo();
                ((SuperFruitDetonationInfo) detonation_info).superFruitPoint =
                    defaultInfo.specialFruitDetonationCenter;
            }
            else
            {
                detonation_info = new Default_DetonateInfo();
            }
        }

        int durationForAnimation = DetonationTime;
        if (shouldPlaySuperFruitDetonationAnimation)
        {
            durationForAnimation = 375;
        }

        StateChange normal = StateChange.create(DefaultFruitStates.DetonateNormal,
            point, durationForAnimation, delay, f.ID, detonation_info);
        info.addAnimationAction(point, normal);
    }

    public FruitDetonationResult normalFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        if (is_neighboor) return null;
        Fruit f = cell.fruit;
        if (f.type == StandartFruitType.Normal)
        {
            cell.fruit = null;
            info.waitUntilMovedownDoneBeforeDetonation = true; //Confirm detoation after movedown
            int iterationCoeficientScore = comboUtils.getIterationCoeficient();
            info.addFigureScore(0 
                * iterationCoeficientScore);

            Default_DetonateInfo detonationInfo = new Default_DetonateInfo();

            Fruit replacement = info.getReplacementFruit(point);
            if (replacement != null)
            {
                detonationInfo.replacementFruit = replacement;
                detonationInfo.normalSoundId = 0;
                cell.fruit = replacement;
            }
            else
            {
                // Without a replacement, the sound follows the iteration coefficient and is
                // capped: coefficient 3 gives sound 3, coefficient 11 gives 8.
                detonationInfo.normalSoundId = iterationCoeficientScore;
                if (detonationInfo.normalSoundId > MaxNormalSoundId)
                {
                    detonationInfo.normalSoundId = MaxNormalSoundId;
                }
            }

            // The original fruit f, not the replacement, is animated away and counted toward the
            // collection aim by its color.
            removePointAsNormalFruit(delay, info, point, f, detonationInfo);
            comboUtils.core.aims.onAimIsCollected(delay, info, point, comboUtils.Task_AimFruits, f.color);
            return comboUtils.createFruitNormalResult(f, delay);
        }
        return null;
    }

    public void applyBombBooster(Point p)
    {
        // The booster animation runs for 1000 with no delay, and the point is processed with delay
        // 1000, so its detonation is scheduled for when the booster animation ends.
        FigureDetonation info = FigureDetonation.createFromPoint(p);
        StateChange anim = StateChange.create(DefaultFruitStates.BoosterAnimation, p, 1000, 0, 0);
        info.addAnimationAction(p, anim);
        comboUtils.core.calculateDetonation.processFigurePoint(info, p, 1000, 0);
        comboUtils.core.calculateDetonation.sendToAnimation(info);
    }
}
