// Stand-in for the Android platform: Android.Views.ViewTreeObserver.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    /// <summary>
    /// Tells listeners about changes in a view tree (scrolls and layouts).
    /// </summary>
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnScrollChangedListener> scrollListeners = new List<IOnScrollChangedListener>();

        public event EventHandler GlobalLayout;

        public event EventHandler ScrollChanged;

        public bool IsAlive
        {
            get { return true; }
        }

        public void AddOnScrollChangedListener(IOnScrollChangedListener listener)
        {
            scrollListeners.Add(listener);
        }

        public void RemoveOnScrollChangedListener(IOnScrollChangedListener listener)
        {
            scrollListeners.Remove(listener);
        }

        internal void DispatchOnScrollChanged()
        {
            foreach (IOnScrollChangedListener listener in scrollListeners.ToArray())
            {
                listener.OnScrollChanged();
            }
            ScrollChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void DispatchOnGlobalLayout()
        {
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Told when something in the tree scrolled.</summary>
        public interface IOnScrollChangedListener
        {
            void OnScrollChanged();
        }

        /// <summary>Told when the tree was laid out.</summary>
        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }
}
