/*
 * Turns off input on a UI subtree while a tutorial runs and later restores it: blockLayer records
 * and disables the active colliders, ignoreLayer re-enables a chosen subtree without recording it,
 * and unblockGUI re-enables everything recorded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sources.common;

public class BlockGUI
{
	private readonly List<BoxCollider2D> colliders = new List<BoxCollider2D>();
		
	public BlockGUI(GameObject parent)
	{
		this.blockLayer(parent);
	}
		
	public void blockLayer(GameObject parent)
	{
		BoxCollider2D[] colliders = parent.GetComponentsInChildren<BoxCollider2D>();
		
		foreach (BoxCollider2D collider in colliders)
		{
			// Only colliders enabled now are recorded, so ones already off stay off after
			// unblockGUI.
			if(collider.isActiveAndEnabled) 
				this.colliders.Add(collider);
		}
		setCollidersValue(this.colliders, false);
	}
		

	private void setCollidersValue(IEnumerable<BoxCollider2D> list, bool value)
	{
		foreach(BoxCollider2D collider in list)
		{
			if(collider != null)
			{
				var button = collider.GetComponent<UIButton>();
				// Buttons are toggled through isEnabled instead of through their collider.
				if(button != null)
				{
					button.isEnabled = value;
				}
				else
				{
					collider.enabled = value;
				}
			}
		}
	}
		
	public void ignoreLayer(GameObject layer)
	{
		BoxCollider2D[] new_colliders = layer.GetComponentsInChildren<BoxCollider2D>();
		setCollidersValue(new_colliders, true);
	}
		
	public void unblockGUI()
	{
		setCollidersValue(this.colliders, true);
	}
}
