using UnityEngine;

/**
 * FPS counter for debug builds that keeps a smoothed (exponential moving
 * average) frame time and shows the resulting frame time and frame rate
 * in the top-left corner of the safe area every frame.
 */
public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Start()
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
            return;
        }

        GameObject.DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        float w = SafeAreaScreen.width;
        float h = SafeAreaScreen.height;
        Rect safeArea = SafeAreaScreen.safeArea;

        GUIStyle style = new GUIStyle();
        Rect rect = new Rect(safeArea.xMin, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = Mathf.RoundToInt(h * 2 / 100);
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        GUI.Label(rect, text, style);
    }
}
