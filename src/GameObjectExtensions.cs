/*
 * Sets GameObject layers by name or by index, either from a component method on its own object or
 * through extension methods that can also reach every descendant.
 */
using UnityEngine;

public class GameObjectExtensions : MonoBehaviour {

	public GameObjectExtensions ()
	{
		
	}

	public void SetLayer (string requestedLayer)
	{
		gameObject.layer = LayerMask.NameToLayer(requestedLayer);
	}
}

public static class GameObjectExtensions_Static
{
	public static void SetLayer (this GameObject parent, string requestedLayer, bool includeChildren = false)
	{
		parent.layer = LayerMask.NameToLayer(requestedLayer);
		if(includeChildren)
		{
			// GetComponentsInChildren with true includes inactive children and the parent's own
			// Transform, so the parent is set again here.
			foreach(Transform trans in parent.transform.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = LayerMask.NameToLayer(requestedLayer);
			}
		}
	}

	public static void SetLayer (this GameObject parent, int requestedLayerIndex, bool includeChildren = false)
	{
		parent.layer = requestedLayerIndex;
		
		if(includeChildren)
		{
			foreach(Transform trans in parent.transform.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = requestedLayerIndex;
			}
		}
	}
}
