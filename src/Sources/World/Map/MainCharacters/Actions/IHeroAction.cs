/*
 * Defines the start, cancel and finish protocol shared by all hero actions, plus a parameter
 * holder for the object being interacted with.
 */
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;

namespace Sources.World.Map.MainCharacters.Actions
{
    /** Параметры для выполнения действия героя */
    public class HeroActionParameter
    {
        /** Объект, с которым сейчас взаимодействуем */
        public SerObject interactionWith;
    }

    /** Базовый класс для действий героя */
    public abstract class IHeroAction
    {
        public enum Result
        {
            Success,
            Failed,
            Canceled
        }

        public delegate void Callback(Result result);

        private bool is_finished;
        private Callback _callback;
        protected Hero3D targetHero;

        public void start(Callback callback)
        {
            // A null callback means the action never starts.
            if (callback != null)
            {
                _callback = callback;
                onActionStart();
            }
        }

        public void cancel()
        {
            if (!is_finished)
            {
                // Skipped once the action has finished, so cancelling a completed action does
                // nothing.
                onActionCancel();
            }
        }

        public virtual void setTargetHero(Hero3D hero)
        {
            targetHero = hero;
        }

        protected abstract void onActionStart();
        protected abstract void onActionCancel();

        protected void finish(Result result)
        {
            is_finished = true;
            if (_callback != null)
            {
                // The callback is cleared before it runs, so only the first finish reaches the
                // caller, even when another finish happens inside the callback or after a cancel.
                Callback cb = _callback;
                _callback = null;
                cb(result);
            }
        }
    }
}
