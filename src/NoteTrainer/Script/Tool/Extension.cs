/*
 * Small helpers: the lane count for a key layout, an in-place shuffle by random swaps, and picking
 * a random array element.
 */
using UnityEngine;

public static class Extension
{
    public static int ToCount(this KEY key)
    {
        // Every layout other than Key4 counts as 6 lanes.
        return key == KEY.Key4 ? 4 : 6;
    }

    public static void Shuffle<T>(this T[] array, int count)
    {
        // Makes count swaps of random pairs; a pair can be the same index, so some swaps change
        // nothing.
        for (int i = 0; i < count; i++)
        {
            int a = Random.Range(0, array.Length);
            int b = Random.Range(0, array.Length);
            T temp = array[a];
            array[a] = array[b];
            array[b] = temp;
        }
    }

    public static T GetRandom<T>(this T[] array)
    {
        // Unity's integer Random.Range excludes the maximum, so any index from 0 to Length - 1 can
        // be picked.
        return array[Random.Range(0, array.Length)];
    }
}
