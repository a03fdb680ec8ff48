using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// View helpers shared by activities and fragments: toolbar title and home button, soft keyboard, and whether a
    /// view shows a given view model.
    /// </summary>
    public static class MxpViewExtensions
    {
        /// <summary>
        /// True when the view's data context is that very view model.
        /// </summary>
        public static bool OwnsDataContext(this IMxpView view, object viewModel)
        {
            return viewModel != null && ReferenceEquals(view.DataContext, viewModel);
        }

        public static void OnViewIsVisible(this IMxpView view, bool isVisible)
        {
            Mxp.Logger.Trace("Mxp: {0} visible={1}", view.GetType().Name, isVisible);
            // A view shown again (e.g. back from another app) gets back the events SaveDataContext removed.
            if (isVisible)
                view.ViewModel?.SubscribeEvents();
        }

        public static ActionBar SupportActionBar(this FragmentActivity activity)
        {
            return (activity as AppCompatActivity)?.SupportActionBar;
        }

        public static void SetToolBarTitle(this FragmentActivity activity, string title)
        {
            var actionBar = activity?.SupportActionBar();
            if (actionBar != null)
                actionBar.Title = title;
        }

        public static void SetToolBarTitle(this Fragment fragment, string title)
        {
            fragment.Activity.SetToolBarTitle(title);
        }

        /// <summary>
        /// Shows or hides the toolbar's home (drawer or Up) button.
        /// </summary>
        public static void ShowToolBarHome(this FragmentActivity activity, bool show)
        {
            var actionBar = activity.SupportActionBar();
            if (actionBar == null)
                return;
            actionBar.SetDisplayHomeAsUpEnabled(show);
            actionBar.SetHomeButtonEnabled(show);
        }

        public static void HideSoftKeyboard(this Activity activity)
        {
            var focus = activity.CurrentFocus;
            if (focus == null)
                return;
            var inputManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// A screen reached from another: the toolbar shows the Up arrow and the screen's title
        /// (a null title keeps the current one, e.g. the labour tab under its work order's code).
        /// </summary>
        public static void SetHomeAsUpIndicator(this Fragment fragment, string title)
        {
            var actionBar = fragment.Activity?.SupportActionBar();
            if (actionBar == null)
                return;
            actionBar.SetDisplayHomeAsUpEnabled(true);
            if (title != null)
                actionBar.Title = title;
        }

        /// <summary>
        /// The toolbar's title and colour, and its Up indicator when one is given.
        /// </summary>
        public static void UpdateActionBar(this ActionBar actionBar, string title, Color color, int homeAsUpIndicatorResId = 0)
        {
            actionBar.Title = title;
            actionBar.SetBackgroundDrawable(new ColorDrawable(color));
            if (homeAsUpIndicatorResId != 0)
                actionBar.SetHomeAsUpIndicator(homeAsUpIndicatorResId);
        }

        public static EditText ShowSoftKeyboard(this EditText editText, Activity activity)
        {
            editText.RequestFocus();
            var inputManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputManager.ShowSoftInput(editText, ShowFlags.Implicit);
            return editText;
        }

        public static EditText SelectEndOfText(this EditText editText)
        {
            editText.SetSelection(editText.Text?.Length ?? 0);
            return editText;
        }
    }
}
