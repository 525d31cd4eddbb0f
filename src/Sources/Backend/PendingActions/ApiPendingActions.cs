/*
 * The queue of pending actions. An added action is applied to the current player at once, then
 * queued and saved (secured storage), so it survives a restart until the server confirms it.
 * Api takes the queue into each request and then confirms the delivery or returns the actions.
 * A player that comes from the server gets the still-queued actions applied again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sources.Backend.PendingActions
{
    public class ApiPendingActions
    {
        private const string STORAGE_KEY = "pending_actions";
        private const string PLAYER_URL = "/play/player/";

        private static ApiPendingActions _instance;
        public static ApiPendingActions Instance
        {
            get { return _instance ??= new ApiPendingActions(); }
        }

        private readonly List<PendingAction> _queue = new List<PendingAction>();
        private readonly List<PendingAction> _sending = new List<PendingAction>();

        // Reads the saved queue back (taken actions that were never settled included).
        public void init()
        {
            _queue.Clear();
            _sending.Clear();
            string json = SecuredKeyValue.readString(STORAGE_KEY, null);
            if (string.IsNullOrEmpty(json))
                return;
            JSONArray arr = new JSONArray(json);
            for (int i = 0; i < arr.Count; i++)
            {
                PendingAction action = PendingAction.create(arr.getObject(i));
                if (action != null)
                    _queue.Add(action);
                else
                    Debug.LogWarning("[PendingAction] unknown saved action " + arr.getObject(i));
            }
        }

        public void addAction(PendingAction action)
        {
            addMultipleActions(action);
            saveMultipleActions();
        }

        // Applies and queues without saving; saveMultipleActions ends the batch.
        public void addMultipleActions(PendingAction action)
        {
            action.updatePlayer(Api.Instance.currentPlayer);
            _queue.Add(action);
        }

        public void saveMultipleActions()
        {
            Api.Instance.notifyPlayerUpdated();
            save();
        }

        public List<PendingAction> takePendingActions()
        {
            List<PendingAction> list = new List<PendingAction>(_queue);
            _queue.Clear();
            _sending.AddRange(list);
            return list;
        }

        // Puts actions the server did not take back at the head of the queue, in their order.
        public void returnPendingActions(List<PendingAction> actions, string url)
        {
            Debug.Log("[PendingAction] " + actions.Count + " actions returned from " + url);
            foreach (PendingAction action in actions)
                _sending.Remove(action);
            _queue.InsertRange(0, actions);
            save();
        }

        public void confirmDelivery()
        {
            _sending.Clear();
            save();
        }

        public void updatePlayer(Player player)
        {
            foreach (PendingAction action in _queue)
            {
                if (action.shouldBeRepeated())
                    action.updatePlayer(player);
            }
        }

        // Sends the queue with an authorised request whose reply carries the player.
        public void updatePlayerFromBackend(float timeout, Api.CallbackApi callback)
        {
            Api.Instance.apiAuthRequest(timeout, PLAYER_URL, new JSONObject(), callback);
        }

        private void save()
        {
            List<PendingAction> all = new List<PendingAction>(_sending);
            all.AddRange(_queue);
            SecuredKeyValue.writeArray(STORAGE_KEY, all);
            SecuredKeyValue.flush();
        }
    }
}
