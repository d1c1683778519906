using System.Collections.Generic;


/// <summary>
/// Simple queue backed by a List created once with the given initial capacity.
/// </summary>
/// <typeparam name="T"></typeparam>
public class CustomQueue<T> {
    private List<T> _queue;

    public CustomQueue(int defaultSize)
    {
        _queue = new List<T>(defaultSize);
    }

    public int Count
    {
        get
        {
            return _queue.Count;
        }
    }
    /// <summary>
    /// Returns default(T) when empty rather than throwing, so for reference types null can mean
    /// empty or a stored null. RemoveAt(0) shifts every item, so cost grows with Count.
    /// </summary>
    public T Dequeue()
    {
        T obj = default(T);
        if (Count > 0)
        {
            obj = _queue[0];
            _queue.RemoveAt(0);
        }
        return obj;
    }
    public void Enqueue(T obj)
    {
        _queue.Add(obj);
    }
    public void Clear()
    {
        _queue.Clear();
    }
}
