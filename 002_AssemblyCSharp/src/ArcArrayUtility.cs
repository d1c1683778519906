/*
 * Reports whether an index lies outside an array, meaning below zero or at least its length.
 */
using UnityEngine;

public static class ArcArrayUtility
{
    public static bool IndexOutOfRange<T>(T[] array, int index)
    {
        if (index < 0)
            return true;
        
        if (index >= array.Length)
            return true;
        
        return false;
    }
}
