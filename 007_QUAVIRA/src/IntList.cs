/*
 * Appends ints into a backing array that doubles in size when full. It exposes the count, indexed
 * reads and a copy trimmed to the items actually added.
 */
using System;

internal class IntList
{
    private int[] items;

    private int count;

    public int Count => count;

    public int this[int index] => items[index];

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int a)
    {
        int result;
        // When full, the array doubles, so 16 slots grow to 32.
        if (count == items.Length)
        {
            int[] array = new int[count * 2];
            Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = a;
        // Returns the slot index of the new value.
        result = count;
        count++;
        return result;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
