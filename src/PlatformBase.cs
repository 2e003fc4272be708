/*
 * Base for platform classes, whose virtual Share does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class PlatformBase 
{
	
	public PlatformBase ()
	{
		
	}

	public virtual void Share()
	{
	
	}

}
