/*
 * Reports push permissions as already granted, and asking for them does nothing.
 */
using UnityEngine;

public class PushSupport
{
	public PushSupport()
	{
    }
    
    public static bool hasGivenPermissions()
    {
        return true;
    }
    
    public static void askForPermissions()
    {
    }
}
