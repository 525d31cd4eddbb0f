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

        // Prefab path in Resources -> classes of the components on its root object.
        public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
        {
            { "LoadPrefabsBeforeGame", new[] { "GlobalIconStorage" } },
        };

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
                    Type[] all;
                    try { all = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                    r = all.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                    if (r != null) break;
                }
            }
            if (r != null) types[name] = r;
            return r;
        }
    }
}
