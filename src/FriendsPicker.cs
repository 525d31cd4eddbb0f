/*
 * Shows a searchable, multi-select friend grid. The selection is a list compared by friend id,
 * kept apart from the item widgets, which are created lazily per id and only for the first 24
 * visible friends. Selecting a friend with no widget still updates the list, and a widget made
 * later takes its state from that list. Every selection change recomputes the select-all state,
 * which is signalled as 1 or 0 only when it changes.
 */
using UnityEngine;
using System.Collections.Generic;
public class FriendsPicker : MonoBehaviour
{
    public UITable friendsList;
    public UIPanel scrollViewPanel;
    public UIScrollView scrollView;
    public GameObject oneItemPrefab;
    readonly private Dictionary<string,CheckBoxFriend> checkbox_friends=new Dictionary<string,CheckBoxFriend>();
    public SignalInt signalSelectAllChanged = new SignalInt ();

    private List<SocialFriend> all_friends = new List<SocialFriend>();
    private List<SocialFriend> visible_friends = new List<SocialFriend> ();

    private readonly List<SocialFriend> selected = new List<SocialFriend>();

    /// <summary>
    /// Starts true, so the first recompute that finds the visible friends not all selected raises
    /// 0.
    /// </summary>
    private bool select_all_checked = true;

    public
    List<SocialFriend>
    getSelectedFriends()
    {
        // Returns the live internal list, so callers see later changes.
        return selected;
    }

    public void
    filterFriends(string text)
    {
        text = text.Trim ();
        if ( text.Length == 0 )
        {
            // A blank query shows a copy of every friend; otherwise the transliterated query is
            // matched as a substring of each transliterated name.
            visible_friends = all_friends.GetRange( 0, all_friends.Count );
        }
        else
        {
            text = SocialFriend.transliterate (text);

            visible_friends = new List<SocialFriend> ();
            foreach (var one in all_friends) {
                if (one.transliterateName.Contains (text)) {
                    visible_friends.Add (one);
                }
            }
        }
        updateSelectAllCheckbox ();
        updateVisibleFriends();
    }

    private void updateSelectAllCheckbox(){
        bool value = false;
        // With 3 visible friends and 2 selected, the count check fails and the result is false
        // without any loop.
        if (selected.Count > 0 && selected.Count >= visible_friends.Count)
        {
            value = true;
            foreach (var one in visible_friends)
            {
                if (!isSelected(one)){
                    value = false;
                    break;
                }
            }
        }

        if (value != select_all_checked)
        {
            select_all_checked = value;
            signalSelectAllChanged.Invoke(value? 1: 0);
        }
    }
    private bool
    isSelected(SocialFriend player){
        for(int i=0;i<selected.Count;i++)
        {
            if(selected[i].id == player.id)
            {
                return true;
            }
        }
        return false;
    }
    // флаг force select всегда устанавливает всех в выделенное состояние
    public
    void
    selectAll(bool force_select=false){
        // Determine if all displayed friends has been already selected
        List<SocialFriend> selected_friends = new List<SocialFriend>();
        foreach(var one in visible_friends){
            if(isSelected(one)){
                selected_friends.Add(one);
            }
        }
        // Deselect only when every visible friend is already selected and force_select is false.
        // With no visible friends both counts are 0, so this branch runs and signals 0.
        if (selected_friends.Count == visible_friends.Count && !force_select) // deselect
        {
            foreach(var one in selected_friends)
            {
                deselectItem(one);
            }
            select_all_checked = false;
            signalSelectAllChanged.Invoke(0);
        }
        else // select the necessary ones
        {
            foreach(var one in visible_friends)
            {
                if(!isSelected(one)){
                    selectItem(one);
                }
            }
            select_all_checked = true;
            signalSelectAllChanged.Invoke(1);
        }
    }

    private CheckBoxFriend
    getNode(SocialFriend player,bool create=false){
        // Widgets are cached by id; with create false, a friend without a widget yields null.
        var id=player.id;
        if(!checkbox_friends.ContainsKey(id)){
            if(create){
                // A new widget starts in the state the selection list holds, reports clicks to
                // onItemClick and scrolls with the shared scroll view.
                var g = NGUITools.AddChild(friendsList.gameObject,oneItemPrefab);
                var box = g.GetComponent<CheckBoxFriend>();
                CheckBoxFriend.Params info = new CheckBoxFriend.Params ();
                info.friend = player;
                info.is_selected = isSelected (player);
                box.createCheckBoxFriend( info);
                box.signalOnCheckBoxClick.AddListener (onItemClick);
                box.dragScroll.scrollView = scrollView;
                checkbox_friends[id]=box;

                // Раздвигаем все мышью
                var bcollider = g.GetComponent<BoxCollider2D>();
                var bsize = bcollider.size;
                bsize.x = 132;
                bsize.y = 173;
                var boffset = bcollider.offset;
                boffset.y = -0.5f;
                bcollider.size = bsize;
                bcollider.offset = boffset;
            }else{
                return null;
            }
        }
        return checkbox_friends [id];
    }

    private
    void
    selectItem(SocialFriend player){
        var node = getNode (player);

        if(node!=null){
            node.select ();
        }

        // The id check keeps duplicates out of the selection.
        if (!isSelected (player))
        {
            selected.Add (player);
        }
    }

    private
    void
    deselectItem(SocialFriend player){
        var node = getNode (player);

        if(node!=null){
            node.deselect ();
        }

        // Only the first entry with this id is removed.
        int pos = -1;
        for(int i=0; i < selected.Count; ++i) {
            if ( selected[i].id == player.id ) {
                pos = i;
                break;
            }
        }
        if ( pos >= 0 ) {
            selected.RemoveAt ( pos );
        }
    }

    /**
     * пересчитывает размещения объектов в сроллинге.
     */
    private
    void
    reposition(){
        // Lays the table out now and again on its next update, then resets the scroll position.
        friendsList.Reposition ();
        friendsList.repositionNow = true;
        scrollView.ResetPosition();
    }

    private
    void
    updateVisibleFriends(){
        // Hides every cached widget first so friends dropped by a filter disappear, then shows at
        // most the first 24 visible friends, creating widgets as needed.
        foreach(var one in checkbox_friends){
            if(one.Value!=null){
                one.Value.gameObject.SetActive (false);
            }
        }

        List<SocialFriend> friends = visible_friends;
        if (friends.Count > 24) {
            friends = friends.GetRange (0, 24);
        }

        foreach(var one in friends){
            var node=getNode (one, true);
            node.gameObject.SetActive(true);
        }
        reposition ();
    }

    private void toggleItem(SocialFriend player){
        if (isSelected (player)) {
            deselectItem (player);
        } else {
            selectItem (player);
        }
    }

    private void onItemClick(SocialFriend player){
        toggleItem (player);
        updateSelectAllCheckbox();
    }

    public void
    initFriends( List<SocialFriend> friends )
    {
        // Keeps a reference to the caller's list and refills visible_friends with every friend.
        all_friends = friends;
        visible_friends.Clear ();
        foreach (var one in friends) {
            visible_friends.Add (one);
        }
        updateVisibleFriends ();
    }
}
