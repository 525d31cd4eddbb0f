/*
 * Runs child actions one after another, starting each one from the previous one's success
 * callback. The first result that is not Success ends the list with that result. setTargetHero
 * passes the hero to every child, so it has to be called before start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_List : IHeroAction
    {
        readonly List<IHeroAction> actions = new List<IHeroAction>();
        int next_action;
        bool canceled;

        public HeroAction_List(List<IHeroAction> list)
        {
            actions = list;
        }

        protected override void onActionStart()
        {
            next_action = 0;
            canceled = false;
            performNextAction();
        }

        protected override void onActionCancel()
        {
            canceled = true;
            // next_action still points at the running child; cancelling that child makes its
            // callback see canceled and finish the list as Canceled. Past the end of the list, the
            // list finishes directly.
            if (next_action < actions.Count)
            {
                IHeroAction action = actions[next_action];
                action.cancel();
            }
            else
            {
                finish(Result.Canceled);
            }
        }

        private void performNextAction()
        {
            // Also covers a list started with no hero.
            if (canceled || targetHero == null)
            {
                finish(Result.Canceled);
                return;
            }

            // Example: [Wait(2), PlayAnimation] waits 2 seconds, then the animation step succeeds
            // inside its own start call, next_action becomes 2 and the list finishes with Success.
            if (next_action < actions.Count)
            {
                IHeroAction action = actions[next_action];
                action.start((Result result) =>
                {
                    if (canceled)
                    {
                        finish(Result.Canceled);
                        return;
                    }

                    if (result != Result.Success)
                    {
                        finish(result);
                    }
                    else
                    {
                        next_action++;
                        performNextAction();
                    }
                });
            }
            else
            {
                finish(Result.Success);
            }
        }

        public override void setTargetHero(Hero3D ren)
        {
            base.setTargetHero(ren);
            foreach (IHeroAction action in actions)
            {
                action.setTargetHero(ren);
            }
        }
    }
}
