/*
 * Starts every given action at once and runs the finished callback when each action has reported
 * back through ProcessingFinished; with no actions the callback runs straight away.
 */
using System;

public class AsyncParallelActionsOperation
{
    private Action<AsyncParallelActionsOperation>[] _actions = null;
    private int _itemsProcessing;
    private Action _finishedCallback = null;

    public AsyncParallelActionsOperation(Action finishedCallback, params Action<AsyncParallelActionsOperation>[] actions)
    {
        this._actions = actions;
        this._itemsProcessing = 0;
        this._finishedCallback = finishedCallback;
    }

    public void StartProcessing()
    {
        if (this._actions.Length > 0)
        {
            // The count is set before any action runs, so an action that finishes synchronously
            // cannot drive it to zero early.
            this._itemsProcessing = this._actions.Length;
            foreach (Action<AsyncParallelActionsOperation> op in this._actions)
            {
                op(this);
            }
        }
        else
        {
            this._finishedCallback();
        }
    }

    public void ProcessingFinished()
    {
        // Each action must report exactly once; with 3 actions, the third call takes the count
        // from 1 to 0 and fires the callback.
        this._itemsProcessing--;
        if (this._itemsProcessing == 0)
        {
            this._finishedCallback();
        }
    }

}
