/*
 * Every property reads Screen.safeArea again through safeArea on each access, so sizes follow
 * rotation, and the frame-rate methods pass straight through to Unity.
 */
using UnityEngine;

public static class SafeAreaScreen
{
    public static float width { //ширина экрана в пикселях
        get
        {
            return safeArea.width;
        }
    }
    public static float height //высота экрана в пикселях
    {
        get
        {
            return safeArea.height;
        }
    }

    public static int getFPS()
    {
        return Application.targetFrameRate;
    }

    public static void setFPS(int value)
    {
        // The value is stored unchecked; Unity treats -1 as the platform default rate.
        Application.targetFrameRate = value;
    }
    
    public static Rect safeArea
    {
        get { return Screen.safeArea; }
    }
}
