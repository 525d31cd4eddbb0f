/*
 * Describes one kind of level goal by name and difficulty. getIconName builds an icon key from the
 * name, e.g. name X with tag 3 gives "X_3", while a zero or negative tag gives the bare name.
 */
using System;

[Serializable]
public class AimInfo
{
    public int taskType;
    public string taskTypeName;
    public float hardness = 1;

    private AimInfo()
    {
    }

    public string getIconName(int taskTag = 0)
    {
        if (taskTag > 0)
        {
            return taskTypeName + "_" + taskTag;
        }
        else
        {
            return taskTypeName;
        }
    }

    public static AimInfo create(string taskTypeName, float hardness = 1)
    {
        return new AimInfo() { taskTypeName = taskTypeName, hardness = hardness };
    }
}
