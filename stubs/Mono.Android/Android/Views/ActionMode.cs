// Stand-in for Mono.Android (Android host): ActionMode, the contextual action bar an activity starts.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Concrete here, with an internal constructor that builds its own menu; Android's ActionMode
    /// is abstract and implemented by the platform.
    /// </summary>
    public class ActionMode : Java.Lang.Object
    {
        private readonly ICallback _callback;
        private readonly Menu _menu;
        private bool _finished;

        internal ActionMode(Context context, ICallback callback)
        {
            _callback = callback;
            _menu = new Menu(context) { Callback = item => _callback.OnActionItemClicked(this, item) };
            MenuInflater = new MenuInflater(context);
        }

        public IMenu Menu => _menu;

        public MenuInflater MenuInflater { get; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public Java.Lang.Object Tag { get; set; }

        internal bool IsFinished => _finished;

        /// <summary>Runs OnCreateActionMode (false cancels the mode) and OnPrepareActionMode.</summary>
        internal bool Start()
        {
            if (!_callback.OnCreateActionMode(this, _menu))
                return false;
            _callback.OnPrepareActionMode(this, _menu);
            return true;
        }

        public void Invalidate() => _callback.OnPrepareActionMode(this, _menu);

        public void Finish()
        {
            if (_finished)
                return;
            _finished = true;
            _callback.OnDestroyActionMode(this);
            Finished?.Invoke();
        }

        internal System.Action Finished { get; set; }

        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }
}
