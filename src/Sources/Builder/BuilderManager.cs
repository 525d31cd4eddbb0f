/*
 * A lazily created singleton whose init starts the sub-managers in a fixed order, hooks its tick
 * to the per-second signal, and ticks once immediately.
 */
using System.Collections.Generic;
using Sources.Builder.Barn;
using Sources.Builder.FarmLevel;
using Sources.Builder.Fields;
using Sources.Builder.Factory;
using Sources.Builder.AnimalHouse;
using Sources.Builder.Orders;


namespace Sources.Builder
{
    public class BuilderManager
    {

        private static BuilderManager instance;

        public BuilderManager()
        {
        }

        public void init()
        {
            FarmLevelManager.Instance.init();
            BarnManager.Instance.init();
            FieldsManager.Instance.init();
            FactoryManager.Instance.init();
            AnimalHouseManager.Instance.init();
            OrdersManager.Instance.init();

            EachSecond.Instance.signalEachSecond.AddListener(update);

            // Ticking right away brings fields current at startup rather than after the first
            // signal.
            update();
        }

        public List<FarmLevelUnlockedItem> getUnlockedOnLevel(int level)
        {
            List<FarmLevelUnlockedItem> list = new List<FarmLevelUnlockedItem>();
            // Field unlocks precede factory unlocks in the result; a level with neither yields an
            // empty list.
            list.AddRange(FieldsManager.Instance.getUnlockedOnLevel(level));
            list.AddRange(FactoryManager.Instance.getUnlockedOnLevel(level));
            return list;
        }


        private void update()
        {
            long now = TimeUtilsMS.Now;
            FieldsManager.Instance.update(now);
        }
        

        public static BuilderManager Instance
        {
            get
            {
                // The first access creates the instance, but the constructor does nothing, so init
                // must still be called.
                if (instance == null)
                {
                    instance = new BuilderManager();
                }
                return instance;
            }
        }
    }

}
