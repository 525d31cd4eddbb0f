/*
 * Shows a button on the level-choice scene while the bonus-collection event is active and hides it
 * otherwise. The timer's time-up signal also hides it. Start wires the button and timer signals
 * and then calls init, which is public so other code can refresh the sticker. On a click, the
 * stored event id decides the path: if the player has not yet entered this event's scene, an info
 * popup opens first; otherwise the event scene opens directly. Opening the scene stores the
 * current event id, so later clicks skip the popup.
 */
using UnityEngine;
using Sources.Economics.Transactions;
using Sources.Economics.Sales.UI;

public class BonusEventSticker: MonoBehaviour
{
    /// <summary>
    /// Persisted key holding the id of the last event whose scene the player opened; the click
    /// handler compares it with eventId.
    /// </summary>
    private const string STORAGE_SHOWN = "bonuscollection.shown";
    public GGButton bonusCollectionButton;

    public BackwardTimer bonusCollectionTimer;
    /// <summary>
    /// Set by init only while an event is active, and left unchanged otherwise.
    /// </summary>
    private int eventId;

    private void Start()
    {
        bonusCollectionButton.signalOnClick.AddListener(onBonusCollectionClick);
        bonusCollectionTimer.signalOnTimeUp.AddListener(hide);

        init();
    }

    public void init()
    {
        if ( Sources.GameEvents.BonusCollection.BonusCollectionManager.Instance.isEventActive() )
        {
            // Устанавливаем эвент
            eventId = Sources.GameEvents.BonusCollection.BonusCollectionManager.Instance.getBonusCollection().eventId;

            // Показываем кнопку
            show();
        }
        else
        {
            hide();
        }
    }
    
    private void onBonusCollectionClick()
    {
        // Проверка, смотрел ли игрок эту иконку
        int isShown = KeyValue.readInt(STORAGE_SHOWN, 0);

        // Stored value 0 is the default when nothing was written. Example: stored 5 with current
        // event 5 goes straight to the scene, while stored 4 shows the popup first.
        if (isShown != eventId)
        {
            //Открываем попап
            openBonusLevelInfoPopUp();
        }
        else
        {
            // Переходим на сцену события
            openBonusCollectionScene();
        }
    }

    private void openBonusLevelInfoPopUp()
    {
        BonusLevelInfoPopUp.Params param = new BonusLevelInfoPopUp.Params();
        param.onPlayClickAction.AddListener(openBonusCollectionScene);
        BonusLevelInfoPopUp.createPopUp(GameScene.activeScene, param, null);
    }

    private void openBonusCollectionScene()
    {
        // Written before the scene opens, so both the popup's play action and a direct click mark
        // this event as seen.
        KeyValue.writeInt(STORAGE_SHOWN, eventId);
        Sources.scenes.BonusCollectionScene.Params args = new Sources.scenes.BonusCollectionScene.Params();
        args.openNextScene = false;
        Sources.GameEvents.BonusCollection.BonusCollectionManager.Instance.openBonusCollectionScene(args);
    }

    private void show()
    {
        // The timer is started only once, so later init calls that show the sticker again keep the
        // running countdown.
        if (!bonusCollectionTimer.isSet())
        {
            setTimer();
        }

        bonusCollectionButton.gameObject.SetActive(true);
    }

    private void hide()
    {
        bonusCollectionButton.gameObject.SetActive(false);
    }

    private void setTimer()
    {
        Sources.GameEvents.BonusCollection.BonusCollectionManager instance = Sources.GameEvents.BonusCollection.BonusCollectionManager.Instance;

        // Falls back to 0 when the event is no longer active by the time the timer is set.
        long endTime = 0;
        if (instance.isEventActive())
        {
            endTime = instance.getEndTime();
        }

        bonusCollectionTimer.startTimer(endTime);
    }
}
