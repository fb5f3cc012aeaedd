/*
 * Two searches over a transform's descendants. The first collects them recursively, each child
 * followed at once by its own subtree, and can skip inactive branches. The second walks a queue
 * level by level and stops at the first name match.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    /// <summary>Every descendant of t (not t itself); the inactive ones too when includeInactive.</summary>
    public static List<Transform> getAllChildren(this Transform t, bool includeInactive)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in t)
        {
            // An inactive child is dropped together with its whole subtree, because the recursion
            // into descendants happens only inside this branch.
            if (includeInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
                children.AddRange(child.getAllChildren(includeInactive));
            }
        }
        return children;
    }
}

namespace General.Extensions
{
    public static class TransformDeepChildExtension
    {
        /// <summary>The first descendant of that name, breadth first.</summary>
        public static Transform FindDeepChild(this Transform parent, string name)
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                Transform current = queue.Dequeue();
                if (current != parent && current.name == name)
                {
                    return current;
                }
                // Children are queued in sibling order, so of two matches at the same depth, the
                // one under the earlier sibling wins.
                foreach (Transform child in current)
                {
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
