using System;
using System.Collections.Generic;

public static class ArrayUtils
{
    public static List<T> Clone<T>(List<T> list) where T : ICloneable
    {
        // Each element's Clone is called, so the copy holds new element objects unless Clone
        // returns the same one.
        List<T> clone = new List<T>(list.Count);
        foreach (T element in list)
        {
            clone.Add((T)element.Clone());
        }
        return clone;
    }

    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Random.Range with ints excludes the maximum, so i + 1 lets j equal i.
            int j = UnityEngine.Random.Range(0, i + 1);
            T swapped = list[i];
            list[i] = list[j];
            list[j] = swapped;
        }
    }
}
