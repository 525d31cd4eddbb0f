/*
 * Shows a task countdown. init stores the timer, sets the hero icon from the task's config entry
 * when everything it needs exists, and fills the label at once. Update then rewrites the remaining
 * time each frame, clamped at zero, until hideTimer destroys the object.
 */
using System;
using Sources.World.Map.Config;
using Sources.World.Tasks;
using UnityEngine;

namespace Sources.World.Map.Viewer.UI
{
    public class BuildingTimer : MonoBehaviour
    {
        public UILabel timeLabel;
        public UI2DSprite heroIcon;

        private TimerInfo info;

        public void init(TimerInfo newInfo)
        {
            info = newInfo;
            if (heroIcon != null && info.task != null && MapConfig.Instance != null)
                heroIcon.sprite2D = MapConfig.Instance.tasks.getValue(info.task.timerHeroIcon);
            Update();
        }

        public void hideTimer()
        {
            Destroy(gameObject);
        }

        private void Update()
        {
            if (info != null && timeLabel != null)
                timeLabel.text = TimeFormatMS.formatTime(Math.Max(0L, info.getTimeTillEnd()));
        }
    }
}
