/*
 * Wires a configured list of booster buttons to BoosterManager and switches them on and off
 * together. Start gives each button its id and click handler. Clicks go through onBoosterClick,
 * which routes the booster marked unlimited differently.
 */
using System;
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.UI;
using UnityEngine;
using UnityEngine.Events;

public class BoosterPanel : MonoBehaviour
{
    [SerializeField] private List<Pair> boosters;

    private int boosterDisables;

    private bool is_unlimited;
    private Booster unlimited_id;

    /// <summary>
    /// Returns a copy of the list, so callers cannot change the panel's own list, although the Pair
    /// objects themselves are shared.
    /// </summary>
    public List<Pair> getBoosters()
    {
        return new List<Pair>(boosters);
    }

    /// <summary>
    /// The unlimited state is passed to the manager before every click; only a click on the
    /// unlimited booster signals selection instead of taking the normal click path.
    /// </summary>
    void onBoosterClick(Booster id)
    {
        BoosterManager.Instance.makeNextBoosterUnlimited(is_unlimited, unlimited_id);
        if (is_unlimited && unlimited_id == id)
        {
            BoosterManager.Instance.signalBoosterSelected.Invoke(id);
        }
        else
        {
            BoosterManager.Instance.onBoosterClick(id, true, true);
        }
    }

    void Start()
    {
        foreach (Pair booster in boosters)
        {
            booster.button.booster = booster.id;
            NGUITools.AddMissingComponent<BoosterButtonAutoupdate>(booster.button.gameObject);
            booster.button.signalOnClick.AddListener(onBoosterClick);
        }
    }

    /// <summary>
    /// id must belong to one of the panel's pairs, since getBoosterButton returns null for any
    /// other id.
    /// </summary>
    public void makeBoosterUnlimited(Booster id)
    {
        is_unlimited = true;
        unlimited_id = id;
        this.getBoosterButton(id).makeUnlimited();
    }

    public BoosterButton getBoosterButton(Booster id)
    {
        foreach (Pair booster in boosters)
        {
            if (booster.id == id)
            {
                return booster.button;
            }
        }
        return null;
    }

    /// <summary>
    /// Disables nest: two disables followed by one enable leave the buttons off. The counter never
    /// drops below 0, so an extra enable is ignored.
    /// </summary>
    public void disableBoosters()
    {
        foreach (Pair booster in boosters)
        {
            booster.button.isEnabled = false;
        }
        boosterDisables++;
    }
	
    public void enableBoosters()
    {
        boosterDisables--;
        if (boosterDisables < 0)
        {
            boosterDisables = 0;
        }
        if (boosterDisables == 0)
        {
            foreach (Pair booster in boosters)
            {
                booster.button.isEnabled = true;
            }
        }
    }

    [Serializable]
    public class Pair
    {
        public BoosterButton button;
        public Booster id;
    }
}
