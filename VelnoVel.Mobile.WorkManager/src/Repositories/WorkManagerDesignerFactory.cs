/*
 * Builds a fixed WorkManagerProfile with seventeen UI elements and one option, each made by a
 * helper that sets only Id with Sequence or Value. Sequences form two series, tabs from
 * WorkOrder_DetailsTab at 0 to WorkOrder_DocumentsTab at 4 and detail fields from WorkOrder_Site
 * at 0 to WorkOrder_SiteContact2 at 11, so a number repeats across them.
 */
using VelnoVel.Mobile.WorkManager.Factories;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class WorkManagerDesignerFactory : IDesignerFactory<WorkManagerProfile>
    {
        public WorkManagerProfile Create()
        {
            // Elements and Options use collection initializers, which call Add on the collections
            // the profile already holds rather than assigning new ones, so WorkManagerProfile must
            // create them itself or this throws NullReferenceException.
            return new WorkManagerProfile()
            {
                Elements =
                {
                    CreateUIElement("WorkOrder_DetailsTab", 0),
                    CreateUIElement("WorkOrder_Site", 0),
                    CreateUIElement("WorkOrder_GeoLocation", 1),
                    CreateUIElement("WorkOrder_Asset", 2),
                    CreateUIElement("WorkOrder_AssetGeoLocation", 3),
                    CreateUIElement("WorkOrder_WorkRequired", 4),
                    CreateUIElement("WorkOrder_CompleteByDate", 5),
                    CreateUIElement("WorkOrder_Importance", 6),
                    CreateUIElement("WorkOrder_GeneralLedger", 7),
                    CreateUIElement("WorkOrder_Spares", 8),
                    CreateUIElement("WorkOrder_Requester", 9),
                    CreateUIElement("WorkOrder_SiteContact1", 10),
                    CreateUIElement("WorkOrder_SiteContact2", 11),
                    CreateUIElement("WorkOrder_FeedbackTab", 1),
                    CreateUIElement("WorkOrder_TasksTab", 2),
                    CreateUIElement("WorkOrder_LabourTab", 3),
                    CreateUIElement("WorkOrder_DocumentsTab", 4)
                },

                Options =
                {
                    CreateUIOption("WorkOrderListCardOption", 0)
                }
            };
        }

        private UserInterfaceElement CreateUIElement(string id, int sequence)
        {
            return new UserInterfaceElement()
            {
                Id = id,
                Sequence = sequence
            };
        }

        /// <summary>
        /// The option's int goes into Value, not Sequence; WorkOrderListCardOption gets 0.
        /// </summary>
        private UserInterfaceOption CreateUIOption(string id, int value)
        {
            return new UserInterfaceOption()
            {
                Id = id,
                Value = value
            };
        }
    }
}
