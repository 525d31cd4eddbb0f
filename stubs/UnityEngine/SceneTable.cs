// Stand-in for the game's Unity scenes and prefabs, which do not exist here (UnityEngine stand-in), written for this
// project's callers: which component class a scene's root object, or a prefab loaded by name from Resources, holds.
// Classes are found by simple (or full) name among the loaded assemblies at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneTable
    {
        // Scene name -> class of its root component. A scene missing here holds the class of its own name, if any.
        public static readonly Dictionary<string, string> Scenes = new Dictionary<string, string>
        {
            { "Loading", "LoadingScene" },
            { "ChooseLevelScene", "ChooseLevelScene" },
            { "LevelScene", "LevelScene" },
            { "EndLevelScene", "EndLevelScene" },
            { "FriendVisitScene", "FriendVisitScene" },
            { "BonusCollectionScene", "BonusCollectionScene" },
            { "SocialLogIn", "SocialLogInPopUp" },
            { "InviteForCoinsPopUp", "MessagePopUp" },
            { "FreeUlivesPopUp", "MessagePopUp" },
            { "InWorkPopUp", "MessagePopUp" },
            { "LikeGamePopUp", "MessagePopUp" },
            { "NoInternetPopUp", "MessagePopUp" },
            { "NotificationPopUp", "MessagePopUp" },
            { "RateGamePopUp", "MessagePopUp" },
            { "ResetProgressConfirmationPopUp", "MessagePopUp" },
            { "StarsPopUp", "MessagePopUp" },
            { "TransactionProcessingPopUp", "MessagePopUp" },
        };

        // Prefab path in Resources (or name in an inspector list) -> the components on its root object: "Class", or
        // "Class field.field=value ..." for an entry whose fields the inspector set.
        public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
        {
            { "LoadPrefabsBeforeGame", new[] { "GlobalIconStorage", "MapConfig", "MapConfig_Heroes", "MDialogHerosHolder" } },
            { "CoreShuffleMatch3", new[] { "CoreShuffleMatch3Prefab" } },
            { "StandartCombinations", new[] { "FruitSprites" } },
            { "TimerFruit", new[] { "TimerFruit_Prefab" } },
            { "SpecialSale", new[] { "SaleIcon", "SaleButton", "GGButton" } },
            { "WeekendSale", new[] { "SaleIcon", "SaleButton", "GGButton" } },
            { "HalloweenSale", new[] { "SaleIcon", "SaleButton", "GGButton" } },
            // The map's heroes (MapConfig_Heroes.heroes) and the dialogs' portraits (MDialogHerosHolder.heroesMap).
            { "Alice", new[] { "AliceHero3D walkContorller.heroTrack=MainHero" } },
            { "Dog", new[] { "DogHero3D" } },
            { "Butterfly", new[] { "ButterflyController" } },
            { "OrdersCar", new[] { "OrdersCarHero3D walkContorller.heroTrack=OrdersCar" } },
            { "alice", new[] { "MDialogHero heroName=Alice mapHeroID=Alice" } },
            { "granny", new[] { "MDialogHero heroName=Granny mapHeroID=Granny" } },
            { "grandpa", new[] { "MDialogHero heroName=Grandpa mapHeroID=Grandpa" } },
        };

        static readonly string[] Heroes = { "Alice", "Dog", "Butterfly", "OrdersCar" }, Portraits = { "alice", "granny", "grandpa" };

        // The match-3 features' prefabs, by feature name -> the class of its component.
        static readonly Dictionary<string, string> features = new Dictionary<string, string>
        {
            { "Layers_Prefab", "Beton Jelly Grate Shell BlackShell Gum Chocolate ChocolateMaker FindUnderLayer MoveDownLayer Honey Rock PortalIn "
                + "PortalOut MultiCake Plate FindUnderBigCover FindUnderBig RollOut RollOutCreator Tap BlueBeton RedBeton YellowBeton GreenBeton OrangeBeton VioletBeton" },
            { "FruitCreatorPrefab", "FruitCreator2 FruitCreator5 FruitCreator6" },
            { "FlyingLayer_Prefab", "PositiveFlying NegativeFlying" },
            { "ColorEater_Prefab", "ColorEater1 ColorEater2 ColorEater3 ColorEater4 ColorEater5 ColorEater6" },
            { "CustomFruit_Prefab", "Spiral Collect1 Collect2 MysteryCell FindUnder MoveDown1 MoveDown2 Chameleon1 Chameleon2 Chameleon3 BeeHoney" },
        };

        static SceneTable()
        {
            foreach (KeyValuePair<string, string> f in features)
                foreach (string n in f.Value.Split(' ')) Prefabs[n] = new[] { f.Key };
        }

        // Inspector-filled lists of the prefabs, "Class.field[.field]" -> the names of their entries: a string entry or an entry's
        // string field holds the name, an int field its index, an enum field the value of that name,
        // a GameObject entry or field the prefab of that name (Prefabs).
        public static readonly Dictionary<string, Func<IEnumerable<string>>> Lists = new Dictionary<string, Func<IEnumerable<string>>>
        {
            { "GlobalIconStorage.extensions.prefabs", () => new[] { "CoreShuffleMatch3", "StandartCombinations", "TimerFruit" }
                .Concat(features.Values.SelectMany(v => v.Split(' '))) },
            { "GlobalIconStorage.saleButtons.prefabs", () => new[] { "SpecialSale", "WeekendSale", "HalloweenSale" } },
            { "MapConfig_Heroes.heroes.keys", () => Heroes },
            { "MapConfig_Heroes.heroes.values", () => Heroes },
            { "MDialogHerosHolder.heroesMap.dictionary.keys", () => Portraits },
            { "MDialogHerosHolder.heroesMap.dictionary.values", () => Portraits },
            { "ButterflyController._materials", () => Count("Butterfly", 3) },
            { "FruitSprites.fruitSprites", () => FruitColors },
            { "FruitSprites.ColorFruits", () => FruitColors },
            { "FruitSprites.Sound_Pop", () => Count("Pop", 9) },
            { "GlobalIconStorage.avatars", () => Count("Avatar", 6) },
            { "StartingBoosterPanel.boosterButtons", () => Count("Booster", 3) },
            { "BoosterPanel.boosters", () => new[] { "Bomb", "Stripes" } },
            { "LevelPopUp.aimsIcons", () => Count("Aim", 4) },
            { "LevelPopUp.bonusCollectionGifts", () => Count("Gift", 3) },
            { "BonusCollectionScene.levelButtons", () => Count("Level", 8) },
            { "BonusCollectionScene.prizes", () => Count("Prize", 3) },
            { "GrowUpEventBar.gifts", () => Count("Gift", 3) },
            { "GrowUpEventBar.giftsAnimations", () => Count("Gift", 3) },
            { "FarmFriendsPopUp.tabsSprites", () => Count("Tab", 2) },
            { "OneFarmMessage.mesagesPossibleIcons", () => Count("Message", 4) },
            { "PlayerAvatarPopUp.allButtons", () => Count("Avatar", 6) },
            { "OrdersPopUp.pointers", () => Count("Pointer", 10) },
            { "OrdersPopUp.productsList", () => Count("Product", 9) },
            { "OrdersPopUp.activeHeroPossiblePhotos", () => Count("Hero", 10) },
            { "OrdersOnePointer.allHeroesList", () => Count("Hero", 10) },
            { "FarmLevelUpPopUp.levelUpSpritesPlaces", () => Count("Place", 6) },
            { "AnimalHousePopUp.animalsList", () => Count("Animal", 6) },
            { "AnimalHousePopUp.animalsBackgroundsList", () => Count("Background", 6) },
            { "FactoryPopUp.shelves", () => Count("Shelf", 4) },
            { "FactoryPopUp.boxesPosition", () => Count("Box", 6) },
            { "PurchasePopUp.purchaseIconSprites", () => Count("Icon", 9) },
            { "PurchasePopUp.purchaseStatusAllIcons", () => Count("Status", 2) },
            { "DailyBonusPopUp.prizeIcons", () => Count("Prize", 2) },
            { "DailyBonusPopUp.jackpotList", () => Count("Jackpot", 5) },
            { "Wheel.categoryIcons", () => Count("Category", 8) },
            { "CrystalsPopUp.rows", () => Count("Row", 7) },
            { "CoinsPacksPopUp.coinsRowsNoScrollView", () => Count("Coins", 3) },
            { "CoinsPacksPopUp.coinspacksRowsNoScrollView", () => Count("Pack", 2) },
            { "CoinsPacksPopUp.coinsRowsScrollView", () => Count("Coins", 7) },
            { "CoinsPacksPopUp.coinspacksRowsScrollView", () => Count("Pack", 6) },
            { "RightPanel.settingsSprites", () => Count("Settings", 2) },
            { "RightPanel.promoSprites", () => Count("Promo", 2) },
            { "BarnIncreaseMPopUp.rows", () => Count("Tool", 2) },
            { "LoseLevelPopUp.bonusSpecialFruits", () => Count("Fruit", 2) },
            // Missing DragonBones art: a blank file holds one armature with one blank animation (no bones), as Values name them.
            { "DragonBonesFile.dragonBonesUnity.armatures", () => new[] { "Blank" } },
            { "ArmatureDataUnity.animations", () => new[] { "Blank" } },
            { "CompleteDayPopUp.possibleBoosterSprites", () => AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .Where(t => t.IsEnum && t.Name == "Booster").SelectMany(Enum.GetNames) },
            // A StateLayout's states: the names of the enums that the editor offers it; a state shows and hides nothing here.
            { "StateLayout.variants", () => AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .Where(t => t.IsEnum && t.GetCustomAttributes(false).Any(a => a.GetType().Name == "StateLayoutEnum"))
                .SelectMany(Enum.GetNames).Distinct() },
        };

        // Values of the fields of a blank placeholder, "Class.field" -> value: a blank DragonBones clip is the blank file's
        // animation, a short one (duration, scale, fade-in time).
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
        {
            { "DragonBonesClip.clipName", "Blank" },
            { "DragonBonesFile.armatureId", "Blank" },
            { "AnimationDataUnity.floatValues", new Vector3(0.1f, 1f, 0f) },
        };

        // Prefab GameObject fields, "Class.field[.field]" -> the classes of the prefab's root components (a nested key names a
        // field of a field); the key is the path of its lists (Lists).
        public static readonly Dictionary<string, string[]> PrefabFields = new Dictionary<string, string[]>
        {
            { "MDialogHerosHolder.heroesMap", new[] { "PrefabDictionaryBuilder_GameObject" } },
            { "WorldRenderer.prefabFieldStartGrowing", new[] { "FieldStartGrowingWidget" } },
            { "WorldRenderer.prefabFieldGather", new[] { "FieldGatherWidget" } },
            { "WorldRenderer.prefabFieldSpeedUp", new[] { "FieldSpeedUpWidget" } },
            { "WorldRenderer.prefabBuildingTimer", new[] { "BuildingTimer" } },
            { "WorldRenderer.prefabEditingArrow", new[] { "EditingArrow" } },
            { "WorldRenderer.prefabFarmNameLabel", new[] { "UILabel" } },
            { "FieldStartGrowingWidget.scrollView.prefabSingleDraggableIcon", new[] { "FieldStartGrowDraggableIcon" } },
            { "FieldGatherWidget.scrollView.prefabSingleDraggableIcon", new[] { "FieldGatherDraggableIcon" } },
            { "FactoryPopUp.prefabBox", new[] { "FactoryBoxItem" } },
            { "FactoryChooseProductPanel.prefabProductInfo", new[] { "FactoryProductIngredients" } },
            { "FactoryChooseProductPanel.scrollView.prefabSingleDraggableIcon", new[] { "FactoryDraggableIcon" } },
        };

        // Classes that a scene or pop-up holds once: a field of one of them is made and filled before its siblings, and a field
        // of that class (or of a class it derives from) further on in the scene points at it.
        public static readonly HashSet<string> Single = new HashSet<string>
            { "WorldRenderer", "TasksActionViewer", "MainDialogViewer", "AnimalHouseAnimations", "FactoryBoxAnimations", "ScorePanel", "ScoreAims" };

        // Components that a class's object holds below it with no field naming them, "Class" -> its children's entries (as in Prefabs).
        public static readonly Dictionary<string, Func<IEnumerable<string>>> Children = new Dictionary<string, Func<IEnumerable<string>>>
        {
            { "RightSettingsPanel", () => new[] { "SettingsButton mode=Music", "SettingsButton mode=Sound" } },
            // One button per language; the pop-up's own field holds the English one.
            { "LanguageSettingPopUp", () => Enum.GetNames(FindType("OneLanguageButton").GetNestedType("Language"))
                .Where(n => n != "en").Select(n => "OneLanguageButton languageToSet=" + n) },
        };

        static readonly string[] FruitColors = { "Special", "Green", "Yellow", "Violet", "Orange", "Red", "Blue", "Pink" };

        static IEnumerable<string> Count(string name, int n) => Enumerable.Range(0, n).Select(i => name + i);

        static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // An abstract component asked of a placeholder object -> the class that the prefab would have held.
        public static readonly Dictionary<string, string> Concrete = new Dictionary<string, string>
        {
            { "UIRect", "UIWidget" },
        };

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // A Component class by simple or full name, or null (assemblies referenced by loaded ones are loaded on a miss).
        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type r)) return r;
            for (int pass = 0; pass < 2 && r == null; pass++)
            {
                Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
                if (pass == 1)
                    foreach (AssemblyName n in loaded.SelectMany(a => a.GetReferencedAssemblies()).ToArray())
                        if (!n.Name.StartsWith("System") && !n.Name.StartsWith("Microsoft") && n.Name != "netstandard")
                            try { Assembly.Load(n); } catch (Exception) { }
                foreach (Assembly a in pass == 0 ? loaded : AppDomain.CurrentDomain.GetAssemblies())
                {
                    r = Types(a).FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                    if (r != null) break;
                }
            }
            if (r != null) types[name] = r;
            return r;
        }
    }
}
