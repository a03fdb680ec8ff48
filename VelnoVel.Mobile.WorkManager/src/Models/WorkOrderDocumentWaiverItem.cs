/*
 * Bindable view item for one document waiver, answered with a yes/no button pair. YesCompleted,
 * NoNotCompleted and WaiverResult are kept in step, so at most one flag is true and WaiverResult
 * mirrors it. Setting a flag updates the other flag and WaiverResult. Setting WaiverResult writes
 * both flag fields directly, so it never feeds back into the flag setters. The two commands toggle
 * one flag each.
 */
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using MvvmCross.Commands;

namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderDocumentWaiverItem : BindableObject
  {
    private ExpressFeedbackDocumentMandatoryOption _mandatory;
    private bool _noNotCompleted;
    private int _parentWorkOrderId;
    private string _waiverDescription;
    private DocumentWaiverOption _waiverResult;
    private string _workOrderDocumentName;
    private bool _yesCompleted;

    public WorkOrderDocumentWaiverItem()
    {
      // Commands are built once here and only read afterwards, because their setters are private.
      YesCompletedButtonClickedCommand = new MvxCommand( YesCompletedButtonClicked );
      NoNotCompletedButtonClickedCommand = new MvxCommand( NoNotCompletedButtonClicked );
    }

    /// <summary>
    /// Button captions read from the localised resources on each get.
    /// </summary>
    public string LabelNoNotCompletedProperty
    {
      get
      {
        return AppResources.LabelNoNotCompleted;
      }
    }

    public string LabelYesCompletedProperty
    {
      get
      {
        return AppResources.LabelYesCompleted;
      }
    }

    public ExpressFeedbackDocumentMandatoryOption Mandatory
    {
      get { return _mandatory; }
      set { SetProperty( ref _mandatory, value, "Mandatory" ); }
    }

    /// <summary>
    /// Setting true clears YesCompleted and records NoNotCompleted as the waiver result. Setting
    /// false resets the result to NotChosen only when Yes is not set either.
    /// </summary>
    public bool NoNotCompleted
    {
      get { return _noNotCompleted; }
      set
      {
        SetProperty( ref _noNotCompleted, value, "NoNotCompleted" );

        if ( value )
        {
          YesCompleted = false;
          WaiverResult = DocumentWaiverOption.NoNotCompleted;
        }
        else
        {
          // Don't touch waiver result if yes is still set
          if ( !YesCompleted )
          {
            WaiverResult = DocumentWaiverOption.NotChosen;
          }
        }
      }
    }

    public IMvxCommand NoNotCompletedButtonClickedCommand
    {
      get;
      private set;
    }

    public int ParentWorkOrderId
    {
      get { return _parentWorkOrderId; }
      set { SetProperty( ref _parentWorkOrderId, value, "ParentWorkOrderId" ); }
    }

    /// <summary>
    /// Settable only inside this assembly, with no change notice, unlike the bound fields.
    /// </summary>
    public int SharedMandatoryDocumentId{ get; internal set; }

    public string WaiverDescription
    {
      get { return _waiverDescription; }
      set { SetProperty( ref _waiverDescription, value, "WaiverDescription" ); }
    }

    /// <summary>
    /// Writes _noNotCompleted and _yesCompleted straight to their fields, which skips the flag
    /// setters and their cross-updates. That avoids a loop but sends no change notices for those
    /// two flags. Any value other than the two answers, such as NotChosen, clears both flags.
    /// </summary>
    public DocumentWaiverOption WaiverResult
    {
      get { return _waiverResult; }
      set
      {
        SetProperty( ref _waiverResult, value, "WaiverResult" );
        if ( value == DocumentWaiverOption.NoNotCompleted )
        {
          _noNotCompleted = true;
          _yesCompleted = false;
        }
        else if ( value == DocumentWaiverOption.YesCompleted )
        {
          _yesCompleted = true;
          _noNotCompleted = false;
        }
        else
        {
          _yesCompleted = false;
          _noNotCompleted = false;
        }
      }
    }

    public int WorkOrderDocumentId { get; internal set; }

    public string WorkOrderDocumentName
    {
      get { return _workOrderDocumentName; }
      set { SetProperty( ref _workOrderDocumentName, value, "WorkOrderDocumentName" ); }
    }

    /// <summary>
    /// Trace for true: the flag is stored, and then NoNotCompleted = false runs. That setter sees
    /// Yes already set and leaves the result alone. WaiverResult = YesCompleted then sets the
    /// fields to yes true and no false. Turning it back off with No unset resets the result to
    /// NotChosen.
    /// </summary>
    public bool YesCompleted
    {
      get { return _yesCompleted; }
      set
      {
        SetProperty( ref _yesCompleted, value, "YesCompleted" );

        if ( value )
        {
          NoNotCompleted = false;
          WaiverResult = DocumentWaiverOption.YesCompleted;
        }
        else
        {
          // Don't touch waiver result if no is still set
          if ( !NoNotCompleted )
          {
            WaiverResult = DocumentWaiverOption.NotChosen;
          }
        }
      }
    }

    public IMvxCommand YesCompletedButtonClickedCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Both handlers flip the current flag, so pressing a selected button again clears the answer.
    /// </summary>
    private void NoNotCompletedButtonClicked()
    {
      NoNotCompleted = !NoNotCompleted;
    }

    private void YesCompletedButtonClicked()
    {
      YesCompleted = !YesCompleted;
    }
  }
}
