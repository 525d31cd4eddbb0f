/*
 * Shows loading progress as a percent label, a bar and a caption from five fixed strings: Awake
 * resets them and picks a random caption, and updatePercents then steps the caption by quarter of
 * progress.
 */
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

public class LoadingBar : MonoBehaviour
{
    public UILabel percentsLabel;
    public UIProgressBar loadingLine;
    public UILabel textsLabel;

	/// <summary>
	/// Static, so every LoadingBar shares one list and each Awake replaces it.
	/// </summary>
	private static List<string> texts = null;
	
    private void Awake()
    {
	    texts = new List<string>
	    {
		    Translation._("Alice is cooking apple jam"),
		    Translation._("Grandpa is repairing the tractor"),
		    Translation._("Grandma plants a coconut palm in the garden"),
		    Translation._("William tries to recognize Alice`s farm"),
		    Translation._("Uncle Robert helps to choose new bushes with granny Ann.")
	    };
	    percentsLabel.text = string.Empty;
        loadingLine.value = 0f;
	    // With int bounds the upper one is excluded, so this is 0 to Count-1 and Floor leaves it
	    // unchanged.
	    float rand = Mathf.Floor(Random.Range(0, texts.Count));
	    textsLabel.text = texts[(int)rand];
    }

    public void updatePercents(float percents)
    {
	    percentsLabel.text = Mathf.RoundToInt(percents) + "%";
        loadingLine.value = percents / 100f;
	    
	    // Each 25 percent moves one caption on: 30 gives index 1 and 100 gives 4, the last; 125 or
	    // more passes the end and the caption stays as it is.
	    int textIndex = (int)(percents / 25);
	    
	    if(textIndex < 0)
	    	textIndex = 0;
	    
	    if(texts != null && textIndex < texts.Count)
		    textsLabel.text = texts[textIndex];
    }
}
