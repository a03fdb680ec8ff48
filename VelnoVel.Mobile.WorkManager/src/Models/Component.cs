/*
 * Plain IReferenceModel record with code, description, nullable local Id, server id and optional
 * user profile connection id, and no logic.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class Component : IReferenceModel {

        #region accessors

        public string Code { get; set; }
        public string Description { get; set; }
        public int? Id { get; set; }
        public long ServerId { get; set; }
        public int? UserProfileConnectionId { get; set; }

        #endregion

    }
}
