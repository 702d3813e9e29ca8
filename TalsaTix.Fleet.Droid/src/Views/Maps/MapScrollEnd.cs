/*
 * Wraps one Action as a Google Maps camera-animation callback, running it whether the animation
 * finishes or is cancelled.
 */
using Android.Gms.Maps;

using System;

namespace TalsaTix.Fleet.Droid.Views.Maps
{
    public class MapScrollEnd : Java.Lang.Object, GoogleMap.ICancelableCallback
    {
        private readonly Action _moveCompletedAction;

        public MapScrollEnd(Action moveCompletedAction)
        {
            _moveCompletedAction = moveCompletedAction;
        }

        /// <summary>
        /// Cancellation still runs the action, so completion logic isn't skipped when the camera
        /// move is interrupted.
        /// </summary>
        public void OnCancel()
        {
            _moveCompletedAction.Invoke();
        }

        public void OnFinish()
        {
            _moveCompletedAction.Invoke();
        }
    }
}
