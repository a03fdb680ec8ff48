/*
 * Links a page name to a view-model type and a view type. The attribute sits on a view class and
 * carries the page name and view-model. CreateMapping combines them with the view type it is given
 * into a NavigationMapEntry. The generic entry builds the same record from type parameters.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Navigation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NavigationMapAttribute : Attribute
    {
        public NavigationMapAttribute(string pageName, Type viewModel)
        {
            // Both arguments are validated with Check when the attribute is instantiated, so a bad
            // declaration surfaces as soon as the attribute is read through reflection.
            Check.ArgumentNotNullOrEmptyString(pageName, nameof(pageName));
            Check.ArgumentNotNull(viewModel, nameof(viewModel));

            PageName = pageName;
            ViewModel = viewModel;
        }

        public string PageName { get; private set; }

        public Type ViewModel { get; private set; }

        public virtual NavigationMapEntry CreateMapping(Type view)
        {
            return new NavigationMapEntry(PageName, ViewModel, view);
        }
    }

    public class NavigationMapEntry
    {
        public NavigationMapEntry(string pageName, Type viewModel, Type view)
        {
            PageName = pageName;
            ViewModel = viewModel;
            View = view;
        }

        /// <summary>
        /// Unlike View and ViewModel, PageName has a public setter, so it can be changed after the
        /// entry is built.
        /// </summary>
        public string PageName { get; set; }

        public Type View { get; private set; }

        public Type ViewModel { get; private set; }
    }

    public class NavigationMapEntry<TView, TViewModel> : NavigationMapEntry
        where TView : IMxpView
        where TViewModel : IMxpViewModel
    {
        public NavigationMapEntry(string pageName) : base(pageName, typeof(TViewModel), typeof(TView))
        {
        }
    }
}
