/*
 * Starts the item callback for every list element in one pass and runs the finished callback once
 * each item has been passed back to ProcessingFinished; an empty list finishes at once.
 */
using System;
using System.Collections.Generic;

public class AsyncParallelListOperation<T>
{
    private List<T> _list = null;
    private List<T> _itemsProcessing = null;
    private Action<T, AsyncParallelListOperation<T>> _listItemOperation = null;
    private Action _finishedCallback = null;

    public AsyncParallelListOperation(List<T> list, Action<T, AsyncParallelListOperation<T>> listItemOperation, Action finishedCallback)
	{
        this._list = list;
        this._itemsProcessing = null;
        this._listItemOperation = listItemOperation;
        this._finishedCallback = finishedCallback;
	}

    public void StartProcessing()
    {
        if (this._list.Count > 0)
        {
            // A separate copy tracks pending items, so removals made during callbacks leave the
            // list being iterated untouched.
            this._itemsProcessing = new List<T>(this._list);
            foreach (T item in _list)
            {
                _listItemOperation(item, this);
            }
        }
        else
        {
            _finishedCallback();
        }
    }

    public void ProcessingFinished(T forItem)
    {
        // Remove drops only the first equal element, so a value listed twice needs two calls.
        this._itemsProcessing.Remove(forItem);
        if (this._itemsProcessing.Count == 0)
        {
            this._finishedCallback();
        }
    }
}
