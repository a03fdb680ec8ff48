/*
 * Plain holder, with no table mapping or change notices, pairing a work order's local MobileId and
 * ServerId with its MobileStatus.
 */
using System.Linq.Expressions;
using SQLite;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderDownloadData
  {
    public int MobileId { get; set; }

    public MobileStatus MobileStatus { get; set; }

    public long ServerId { get; set; }
  }
}
