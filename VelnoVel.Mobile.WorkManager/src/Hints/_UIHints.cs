/*
 * Enums used as user-interface hints for context menus, buttons, the keyboard, the drawer and
 * titles. None of them sets explicit values, so the first member of each is 0 and is the value an
 * unset field holds.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Most of the menu enums start with HideContextMenu, so their default value hides the menu.
    /// </summary>
    public enum TaskDetailsContextMenu
    {
        HideContextMenu,
        ShowTaskDetailsEditActions
    }

    public enum SoundRecordContextMenu
    {
        HideContextMenu,
        ShowSaveAction
    }

    /// <summary>
    /// Here None, not Default, is the zero value; Default is 1.
    /// </summary>
    public enum TaskSparesContextMenu
    {
        None,
        Default,
        BatchOperations
    }

    public enum WorkOrderContextMenu
    {
        HideContextMenu,
        ShowWorkOrderListActions,
        ShowResolveIssueActions,
        ShowWorkOrderEditActions
    }

    public enum WorkOrderTasksContextMenu
    {
        HideContextMenu,
        ShowWorkTaskListActions
    }

    public enum WorkOrderDocumentsContextMenu
    {
        HideContextMenu,
        ShowWorkOrderDocumentsActions
    }

    public enum LabourDetailsContextMenu
    {
        HideContextMenu,
        ShowLabourDetailsEditActions
    }

    public enum SpareDetailsContextMenu
    {
        HideContextMenu,
        ShowSpareDetailsEditActions,
        ShowResolveIssueActions
    }

    public enum SoundRecordDurationTimeColor
    {
        SuppressDurationTimeColor,
        NormalDurationTimeColor
    }

    /// <summary>
    /// Has the same four members in the same order as WorkOrderContextMenu, so members with equal
    /// names have equal numbers.
    /// </summary>
    public enum FailureAnalysisContextMenu
    {
        HideContextMenu,
        ShowWorkOrderListActions,
        ShowResolveIssueActions,
        ShowWorkOrderEditActions
    }

    /// <summary>
    /// ServerConnectionHintEnum, DrawerShowHintEnum and WorkOrderDowntimesGeneral each have a
    /// single member, with the value 0.
    /// </summary>
    public enum ServerConnectionHintEnum
    {
        HideSoftKeyboard
    }

    public enum DrawerShowHintEnum
    {
        HideDrawer
    }

    /// <summary>
    /// Unlike the menu enums above, its zero value, ShowAddButton, shows something rather than
    /// hiding it.
    /// </summary>
    public enum WorkOrderDowntimesContextMenu
    {
        ShowAddButton,
        HideAddButton
    }

    public enum DowntimeDetailsContextMenu
    {
        HideContextMenu,
        ShowDowntimeDetailsEditActions
    }

    public enum WorkOrderDowntimesGeneral
    {
        ShowTitle
    }

    /// <summary>
    /// ListLookupContextMenu and AssetLookupContextMenu have the same members with the same values.
    /// </summary>
    public enum ListLookupContextMenu
    {
        None,
        Search
    }

    public enum AssetLookupContextMenu
    {
        None,
        Search
    }

    public enum UserProfileContextMenu
    {
        HideContextMenu,
        ShowUserProfileEditActions
    }

    /// <summary>
    /// Uses Hide and EditActions instead of the HideContextMenu naming; Hide is still 0.
    /// </summary>
    public enum UserProfileConnectionContextMenu
    {
        Hide,
        EditActions
    }
}
