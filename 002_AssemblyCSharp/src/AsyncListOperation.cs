/*
 * Walks a list one item at a time, where each step may finish later. The item callback receives
 * the operation and must call ProcessNext to move on. The finished callback runs once the index
 * passes the end, or at once for an empty list.
 */
using System;
using System.Collections.Generic;

public class AsyncListOperation<T>
{
    private List<T> _list = null;
    private int _currentIndex = 0;
    private Action<T, AsyncListOperation<T>> _listItemOperation = null;
    private Action _finishedCallback = null;

    public AsyncListOperation(List<T> list, Action<T, AsyncListOperation<T>> listItemOperation, Action finishedCallback)
    {
        this._list = list;
        this._listItemOperation = listItemOperation;
        this._finishedCallback = finishedCallback;
    }

    public void StartProcessing()
    {
        this._currentIndex = 0;
        this.ProcessNext();
    }

    public bool ProcessNext()
    {
        if (_currentIndex <= (this._list.Count - 1))
        {
            // Advancing before the call means a callback that calls ProcessNext synchronously gets
            // the next item, not the same one again.
            this._currentIndex++;
            _listItemOperation(this._list[this._currentIndex-1], this);
            return true;
        }
        else 
        {
            _finishedCallback();
            return false;
        }
    }
}
