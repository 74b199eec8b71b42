/*
 * Extension methods that find a descendant by name with a breadth-first search and set one layer
 * on a whole hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CustomTransformUtility
{
	// Find grandchild by name
	public static Transform FindGrandchild(this Transform parentTransform, string childName)
	{
		Transform grandchild = null;

		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(parentTransform);

		while (queue.Count > 0)
		{
			Transform currentTransform = queue.Dequeue();

			// The starting transform is skipped even if its name matches. Because the search is
			// breadth-first, the shallowest match wins, and null is returned when nothing matches.
			if (currentTransform.name == childName && currentTransform != parentTransform)
			{
				grandchild = currentTransform;
				break;
			}

			foreach (Transform child in currentTransform)
			{
				queue.Enqueue(child);
			}
		}

		return grandchild;
	}

	// Set layer recursively
	public static void SetLayerRecursively(this Transform parentTransform, string layerName)
	{
		// Passing true includes inactive objects, and the array also holds parentTransform itself.
		Transform[] children = parentTransform.GetComponentsInChildren<Transform>(true);

		int layer = LayerMask.NameToLayer(layerName);

		for (int i = 0; i < children.Length; i++)
		{
			children[i].gameObject.layer = layer;
		}
	}
}
