/*
 * Reports scrolling to its owner: every scroll-state change tells ScrolledAction whether the list
 * is moving, and reaching the bottom calls LoadMoreAction.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace TalsaTix.Fleet.Droid.Views.Notifications
{
    public class ScrollDetector : RecyclerView.OnScrollListener
    {
        public Action<bool> ScrolledAction;
        public Action LoadMoreAction;

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            ScrolledAction(newState != RecyclerView.ScrollStateIdle);
            // A direction of 1 checks downward scrolling, so this is true at the bottom on every
            // state change, including idle.
            if (!recyclerView.CanScrollVertically(1))
            {
                LoadMoreAction();
            }
        }
    }
}
