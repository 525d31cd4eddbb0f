/// <summary>
/// Builds a chain of actions one at a time, linking each added action after the previous one; Head
/// returns the first action, ready to pass to UTweenManager.runAction.
/// </summary>
public class UTweenActionList
{
    private UTweenAction head;
    private UTweenAction end;

    public UTweenActionList()
    {
    }
    public void Add(UTweenAction action)
    {
        if (head == null)
        {
            head = action;
        }
        else
        {
            end.then(action);
        }
        end = action;
    }

    public UTweenAction Head
    {
        get { return head; }
    }

}
