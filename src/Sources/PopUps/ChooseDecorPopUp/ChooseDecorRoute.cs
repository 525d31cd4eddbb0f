/*
 * Drives the decor choice for one task group. It records the group's current state, builds the
 * list of candidate states, opens ChooseDecorPopUp and turns the player's approve or cancel into
 * saved state. start must run first, because it sets args.parentRoute and buttonStates, which the
 * popup reads during init. Approving a paid decor that is not yet bought goes through
 * EnsureEnoughCoinsRoute. On success it queues a purchase action and saves; on failure it restores
 * the earlier state and reopens the popup. Saving or cancelling reports the chosen server id
 * through saveStateCallback and then runs the caller's callback once.
 */
using System.Collections.Generic;
using Sources.Economics.Coins.Routes;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using Sources.Backend.PendingActions;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.PendingActions;

namespace Sources.PopUps.ChooseDecorPopUp
{
    public class ChooseDecorRoute
    {
        private GameScene parentScene;
        private ChooseDecorPopUp.Params args;
        private CallbackVoid callback;

        /// <summary>
        /// Group state when the route started; cancel and a declined purchase both restore it.
        /// </summary>
        internal string stateBefore;

        /// <summary>
        /// Candidate states in button order: the three variants, then the paid decors in
        /// paidDecorOrder order.
        /// </summary>
        internal readonly List<string> buttonStates = new List<string>();

        private ChooseDecorPopUp chooseDecorPopUp;

        private void start()
        {
            stateBefore = args.group.currentState;
            args.parentRoute = this;
            
            buttonStates.Add(serverIdToState(args.variants.serverId1));
            buttonStates.Add(serverIdToState(args.variants.serverId2));
            buttonStates.Add(serverIdToState(args.variants.serverId3));

            if (args.task.paidDecorOrder != null &&
                args.task.paidDecorOrder.Count > 0)
            {
                foreach (int serverId in args.task.paidDecorOrder)
                {
                    string state = serverIdToState( serverId);
                    buttonStates.Add(state);
                }
            }

            showChooseDecorPopUp();
        }

        /// <summary>
        /// The callback is cleared after its first run, so it fires at most once; the first-session
        /// log still runs on every call.
        /// </summary>
        private void callCallback()
        {
            logDecorFinished();
            
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        private void saveActiveDecor()
        {
            // Reports the server id of the previewed state, then performs the transition to that
            // same state with full animation.
            args.saveStateCallback(stateToServerId(args.group.currentState));

            args.group.performTransition(args.group.currentState, true,
                IsoTransform.AnimationType.FullAnimation, true);

            callCallback();
        }

        /// <summary>
        /// Queues a BuyNewDecorAction for the backend and logs the coin usage. The price is
        /// args.variants.price, whichever paid decor is chosen.
        /// </summary>
        private void buyDecor(PurchaseReferer referer, int serverId)
        {
            int price = args.variants.price;
            int taskId = args.task.taskId;

            BuyNewDecorAction action = new BuyNewDecorAction()
                { price = price, taskId = taskId, serverId = serverId };
            ApiPendingActions.Instance.addAction(action);

            AnalyticsManager.Instance.logInnerCurrencyUsage(price, PaymentCurrency.Coins, referer);
        }

        /// <summary>
        /// Returns the map to the starting state and opens a new popup so the player can choose
        /// again.
        /// </summary>
        private void rejectPaidDecor()
        {
            setCurrentState(stateBefore);
            showChooseDecorPopUp();
        }

        private void tryToBuyMissingDecor(int serverId)
        {
            int price = args.variants.price;

            // The referer text combines the task id and the server id; for example, task 5 and
            // server id 12 give "Decor.Task5.V12".
            PurchaseReferer referer = new PurchaseReferer(RefererCategory.MapTasks, "Decor.Task" + args.task.taskId + ".V" + serverId);

            EnsureEnoughCoinsRoute.ensureEnough(price, referer, delegate (bool success)
            {
                if (success == true)
                {
                    // approved
                    buyDecor(referer, serverId);
                    saveActiveDecor();
                }
                else
                {
                    // rejected
                    rejectPaidDecor();
                }
            });
        }

        /// <summary>
        /// Free variants and paid decors already bought are saved at once; only an unbought paid
        /// decor asks for coins first.
        /// </summary>
        internal void onApproveDecor()
        {
            // approve
            string state = args.group.currentState;
            int serverId = stateToServerId(state);

            int taskId = args.task.taskId;
            
            bool isPaidDecor = TaskManager.Instance.isPaidDecor(taskId, serverId);
            if (isPaidDecor)
            {
                bool isBought = TaskManager.Instance.isPaidDecorBought(taskId, serverId);
                if (isBought)
                {
                    saveActiveDecor();
                }
                else
                {
                    tryToBuyMissingDecor(serverId);
                }
            }
            else
            {
                saveActiveDecor();
            }
        }

        internal void onCancelDecor()
        {
            setCurrentState(stateBefore);

            args.saveStateCallback(stateToServerId(stateBefore));

            callCallback();
        }

        /// <summary>
        /// Transitions only when the state actually changes, using simplified animation; picking
        /// the current tile again does nothing to the map.
        /// </summary>
        internal void setCurrentState(string state)
        {
            if (args.group.currentState != state)
            {
                args.group.transitToState(state, true, IsoTransform.AnimationType.Simplified, false);
            }
        }

        /// <summary>
        /// Index into buttonStates; an unknown state maps to button 0 rather than -1.
        /// </summary>
        internal int getButtonId(string state)
        {
            var buttonIndex = buttonStates.IndexOf(state);
            if (buttonIndex >= 0)
            {
                return buttonIndex;
            }

            return 0;
        }

        /// <summary>
        /// Goes through the popup's tiles, because they hold the server ids in button order. Before
        /// the popup is assigned, or for an index past the tiles, it falls back to the first
        /// variant's server id.
        /// </summary>
        internal int stateToServerId(string state)
        {
            int id = getButtonId(state);
            if (chooseDecorPopUp != null &&
                id >= 0 && id < chooseDecorPopUp.decors.Count)
            {
                ChooseDecorOneItem item = chooseDecorPopUp.decors[id];
                int serverId = item.getServerId();
                return serverId;
            }

            return args.variants.serverId1;
        }

        private string serverIdToState(int server_id)
        {
            return args.task.getStateByServerId(server_id);
        }

        /// <summary>
        /// Task id 3 counts as the first-session decor step.
        /// </summary>
        private void logDecorFinished()
        {
            SerTask task = args.task;
            if (task != null && task.taskId == 3)
            {
                FirstSession.logFirstSessionStep(FirstSessionEvent.Task2_DecoreChoosen);
            }
        }

        private void showChooseDecorPopUp()
        {
            // The popup reference is stored only once the popup opens; until then stateToServerId
            // uses its fallback.
            ChooseDecorPopUp.createPopUp(parentScene, args, delegate(ChooseDecorPopUp popup)
            {
                chooseDecorPopUp = popup;
            });
        }

        public static void startChooseDecore(GameScene parent, ChooseDecorPopUp.Params args, CallbackVoid callback)
        {
            ChooseDecorRoute route = new ChooseDecorRoute()
            {
                parentScene = parent,
                args = args,
                callback = callback
            };

            route.start();
        }
    }
}
