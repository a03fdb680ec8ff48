using System;

namespace VelnoVel.Mobile.Core.Navigation
{
    [Flags]
    public enum NavigationFlags
    {
        /// <summary>
        /// AddHistory is zero, so it is the default and cannot be tested with HasFlag.
        /// </summary>
        AddHistory = 0,
        NoHistory = 1 << 0,
        ClearTop = 1 << 1,
        SingleTop = 1 << 2,
        ClearTask = 1 << 3,
        ShowModal = 1 << 4,
        /// <summary>
        /// Shows the view even when it is shown already.
        /// </summary>
        Force = 1 << 5,
        /// <summary>
        /// The view being replaced is removed without saving its state.
        /// </summary>
        RemoveViewWithoutStateSave = 1 << 6
    }
}
