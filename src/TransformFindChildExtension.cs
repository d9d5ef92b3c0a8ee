/*
 * Depth-first search for a descendant transform, returning the first match or null.
 */
using UnityEngine;

public static class TransformFindChildExtension
{
    public static Transform FindChildRecursively(this Transform parent, string name)
    {
        // At each level the direct Find is tried first. Only then are the children searched in
        // order, each subtree fully before the next.
        Transform result = parent.Find(name);
        if (result != null)
            return result;

        foreach (Transform child in parent)
        {
            result = FindChildRecursively(child, name);
            if (result != null)
                return result;
        }

        return null;
    }
}
