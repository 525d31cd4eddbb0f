
/*
 * Displays one task's title and icon on the map and fades the widget in or out over 0.3 seconds.
 */
using Sources.World.Map.Config;
using Sources.World.Tasks.Entities;

using UnityEngine;

public class MapNewTask : MonoBehaviour {
    [SerializeField]
    private UI2DSprite taskIcon;
    [SerializeField]
    private CandyLabel taskTitle;

    public UTweenable node;
    public UTweenManager tween;

    public void setTaskIcon(Sprite icon) {
        
        taskIcon.sprite2D = icon;
    }

    public void setTaskTitle(string title) {
        
        taskTitle.text = title;
    }

    public void setTaskInfo(SerTask task) {
        
        setTaskTitle(Translation._(task.title));
        // The title goes through Translation._ and the icon is looked up by task.icon in the tasks
        // of MapConfig.Instance.
        setTaskIcon(MapConfig.Instance.tasks.getValue(task.icon));
    }
    
    public void show() {
        
        tween.stopAllActions(node);
        node.setAlphaWidget(0);
        tween.runAction(node, UTweenAction.FadeToWidget(0.3f, 1));
    }

    public void hide() {
        
        // Clears any running fade on node before the fade-out, which is followed by
        // RemoveFromParent.
        tween.stopAllActions(node);
        tween.runAction(node, UTweenAction.FadeToWidget(0.3f, 0).then(UTweenAction.RemoveFromParent()));        
    }    
}
