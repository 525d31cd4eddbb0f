/*
 * Builds composite hero actions by wrapping an action in a HeroAction_List followed by a wait, a
 * dialog or a return to the walking track. The wait and dialog helpers end with
 * HeroAction_PlayAnimation(null), which runs only if every earlier step succeeded, because the
 * list stops at the first failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sources.World.Map.Isometry;
using Sources.World.Map.Walking;
using Sources.World.Map.MainCharacters.Alice;

namespace Sources.World.Map.MainCharacters.Actions
{
    public static class HeroAction
    {
        public static IHeroAction appendWaitTime(this IHeroAction action, float time, IHeroAction actionAfterWaitTime = null)
        {
            var actions = new List<IHeroAction> {
                action,
                new HeroAction_Wait(time)
            };

            if (actionAfterWaitTime != null)
            {
                actions.Add(actionAfterWaitTime);
            }

            actions.Add(new HeroAction_PlayAnimation(null));
            return new HeroAction_List(actions);
        }

        public static IHeroAction appendDialog(IHeroAction action, string dialogId, float timeAfterDialog, IHeroAction actionAfterDialog)
        {
            var actions = new List<IHeroAction> {
                action,
                new HeroAction_DialogBatch(dialogId),
                new HeroAction_Wait(timeAfterDialog)
            };

            if (actionAfterDialog != null)
            {
                actions.Add(actionAfterDialog);
            }

            actions.Add(new HeroAction_PlayAnimation(null));
            return new HeroAction_List(actions);
        }

        public static IHeroAction appendDialogOrWaitTime(IHeroAction action, float time, string dialogId, float dialogProbability, float dialogTime, IHeroAction actionAfterDialog = null)
        {
            // Random.value lies in [0, 1], so a dialogProbability of 0.3 picks the dialog about
            // 30% of the time and 1 always picks it. Both branches append actionAfterDialog; the
            // wait branch waits time seconds, while the dialog branch waits dialogTime after the
            // dialog.
            if (UnityEngine.Random.value <= dialogProbability)
            {
                return appendDialog(action, dialogId, dialogTime, actionAfterDialog);
            }
            else
            {
                return appendWaitTime(action, time, actionAfterDialog);
            }
        }

        public static IHeroAction appendReturnToTrack(IHeroAction action)
        {
            var actions = new List<IHeroAction> {
                action,
                new HeroAction_ReturnToTrack()
            };

            return new HeroAction_List(actions);
        }
    }
}
