// The heroes' short bubble phrases: a batch "id" holds the dialogs named "id" or "id/..." in the
// dialogs data, and one of them is picked at random each time.
using System.Collections.Generic;
using Sources.World.Dialogs.Entities;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class ShortPhraseList
    {
        public readonly List<SerDialog> dialogs = new List<SerDialog>();

        public SerDialog getDialog()
        {
            return dialogs.Count == 0 ? null : dialogs[UnityEngine.Random.Range(0, dialogs.Count)];
        }
    }

    public class ShortPhrasesHolder
    {
        private static ShortPhrasesHolder instance;
        private readonly Dictionary<string, ShortPhraseList> batches = new Dictionary<string, ShortPhraseList>();

        public static ShortPhrasesHolder Instance
        {
            get { return instance ?? (instance = new ShortPhrasesHolder()); }
        }

        public ShortPhraseList getDialogs(string batchId)
        {
            ShortPhraseList list;
            if (batchId == null)
                return null;
            if (!batches.TryGetValue(batchId, out list))
            {
                list = new ShortPhraseList();
                foreach (var pair in WorldHolder.Instance.dialogs.dialogs)
                {
                    if (pair.Key == batchId || pair.Key.StartsWith(batchId + "/"))
                        list.dialogs.Add(pair.Value);
                }
                batches[batchId] = list;
            }
            return list.dialogs.Count > 0 ? list : null;
        }
    }
}
