/*
 * Plain IReferenceModel record for a failure type: code, description, nullable local Id, server id
 * and optional connection id, with no logic.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class FailureType : IReferenceModel {

        #region accessors

        public string Code { get; set; }
        public string Description { get; set; }
        public int? Id { get; set; }
        public long ServerId { get; set; }
        public int? UserProfileConnectionId { get; set; }

        #endregion

    }
}
