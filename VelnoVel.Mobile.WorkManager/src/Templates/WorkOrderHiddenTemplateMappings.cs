/*
 * Holds two constant keys for the task and task-spare template codes; changing a value changes it
 * for every user of the constant.
 */
namespace VelnoVel.Mobile.WorkManager.Templates
{
    public static class WorkOrderHiddenTemplateMappings
    {
        public const string WorkTaskTemplateCode = "WorkOrder_TaskTemplateCode";
        public const string WorkTaskSpareTemplateCode = "WorkOrder_TaskSpareTemplateCode";
    }
}
