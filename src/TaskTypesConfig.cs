/// <summary>
/// Registers with FeatureManager one boss task info and thirteen task types, each an AimInfo made
/// from a name and a float value, e.g. Jelly with 3 and MoveDown1 with 10. Match3Config.init calls
/// this before adding any feature.
/// </summary>
public static class TaskTypesConfig
{
    public static void registerTaskTypes()
    {
        FeatureManager feature = FeatureManager.Instance;

        feature.registerBossTaskInfo(AimInfo.create("Boss", 1f));
        feature.registerTaskType(AimInfo.create("AimFruits", 1f));
        feature.registerTaskType(AimInfo.create("Jelly", 3f));
        feature.registerTaskType(AimInfo.create("Honey", 4f));
        feature.registerTaskType(AimInfo.create("Collect1", 1.5f));
        feature.registerTaskType(AimInfo.create("Collect2", 1.5f));
        feature.registerTaskType(AimInfo.create("MoveDown1", 10f));
        feature.registerTaskType(AimInfo.create("MoveDown2", 10f));
        feature.registerTaskType(AimInfo.create("FindUnder", 4f));
        feature.registerTaskType(AimInfo.create("Chocolate", 2f));
        feature.registerTaskType(AimInfo.create("Shell", 2f));
        feature.registerTaskType(AimInfo.create("BlackShell", 8f));
        feature.registerTaskType(AimInfo.create("FindUnderBig", 7f));
        feature.registerTaskType(AimInfo.create("RollOut", 3f));
    }
}
