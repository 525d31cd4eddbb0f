/*
 * Shows one dialog from a phrase batch near the hero and reports the dialog's outcome as Success
 * or Failed.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_DialogBatch : IHeroAction
    {
        readonly string dialogs;

        public HeroAction_DialogBatch(string batch_id)
        {
            dialogs = batch_id;
        }

        protected override void onActionStart()
        {
            ShortPhraseList list = ShortPhrasesHolder.Instance.getDialogs(dialogs);
            // An unknown batch id counts as success, so a surrounding list carries on.
            if (list == null)
            {
                finish(Result.Success);
            }
            else
            {
                targetHero.showOneDialogNearMe(
                    list.getDialog(),
                    (bool success) =>
                    {
                        if (success)
                        {
                            finish(Result.Success);
                        }
                        else
                        {
                            finish(Result.Failed);
                        }
                    }
                );
            }
        }

        protected override void onActionCancel()
        {
            // Cancelling calls stopDialogs on the floating dialog viewer of the hero's parent.
            targetHero.parent.actionViewer.floatingDialogViewer.stopDialogs();
            finish(Result.Canceled);
        }
    }
}
