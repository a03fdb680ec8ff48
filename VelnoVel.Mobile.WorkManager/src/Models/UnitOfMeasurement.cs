/*
 * Holds the same five auto-properties as TypeOfWork and Warehouse, exposed through
 * IReferenceModel, with no logic of its own.
 */
namespace VelnoVel.Mobile.WorkManager.Models {
  public class UnitOfMeasurement : IReferenceModel {
    public string Code { get; set; }
    public string Description { get; set; }
    public int? Id { get; set; }
    public long ServerId { get; set; }
    public int? UserProfileConnectionId { get; set; }
  }
}
