/*
 * Shows a work order's sync errors as a flat list in which each group header is followed by its
 * error rows. Initialise or LoadState must run before StartAsync, because fetching reads the error
 * list or error path they store. StartAsync uses a supplied list or queries the repository. When
 * the notification is valid it builds the grouped rows; otherwise it shows the notification as an
 * error alert. Tapping an authentication error closes this screen and opens the login for the
 * active connection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{

	public class WorkOrderErrorsViewModel : MxpViewModel, IWorkOrderErrorsViewModel
	{
		int _errorCount;
        string _errorHeading;
        List<WorkOrderError> _errorList;
        ErrorPath _errorPath;
        readonly IWorkOrderErrorsRepository _errorRepository;
        ObservableCollection<WorkOrderErrorItemViewModel> _errors;

        public WorkOrderErrorsViewModel(IWorkOrderErrorsRepository errorRepository)
        {
            _errorRepository = errorRepository;

            HandleErrorCommand = new MvxCommand<WorkOrderErrorItemViewModel>(HandleError);
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // A supplied error list takes precedence in FetchErrorsAsync, and the path is then not
            // consulted.
            _errorList = parameters.Read<List<WorkOrderError>>("ErrorList");
            _errorPath = parameters.Read<ErrorPath>("ErrorPath");
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            _errorList = state.Read<List<WorkOrderError>>("ErrorList");
            _errorPath = state.Read<ErrorPath>("ErrorPath");
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            // These keys match the ones LoadState reads, so a restored screen fetches its errors
            // the same way as before.
            state.Write("ErrorList", _errorList);
            state.Write("ErrorPath", _errorPath);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            var notification = new Notification();
			var errors = await FetchErrorsAsync(notification);
			if (notification.IsValid())
            {
                // Errors is replaced only on success; on failure it keeps whatever collection it
                // already held.
                Errors = CreateErrorGroups(errors);
            }
			else
			{
				await ShowAlertAsync(notification.ToStringWithLineFeeds(), AlertSeverity.Error);
			}
        }

        public ObservableCollection<WorkOrderErrorItemViewModel> Errors
        {
            // Created lazily so bindings never receive null.
            get { return _errors ?? (_errors = new ObservableCollection<WorkOrderErrorItemViewModel>()); }
            set
            {
                SetProperty(ref _errors, value);
                if (_errors != null)
                {
					// Only rows with no GroupType are counted, which excludes headers; for
					// example, three errors in two groups give five rows and a count of 3. Setting
					// ErrorCount also rebuilds the heading.
					ErrorCount = _errors.Count(e => e.GroupType == null);
                }
            }
        }


        public int ErrorCount
        {
            get { return _errorCount; }
            set
            {
                SetProperty(ref _errorCount, value);
                // For example, a count of 3 gives "3 " followed by the localised errors label.
                ErrorHeading = $"{_errorCount} {AppResources.LabelErrors}";
            }
        }

        public string ErrorHeading
        {
            get { return _errorHeading; }
            private set { SetProperty(ref _errorHeading, value); }
        }

		public IMvxCommand<WorkOrderErrorItemViewModel> HandleErrorCommand { get; set; }

        /// <summary>
        /// The tests run in order and the first match wins. An error that fits none of them, such
        /// as one with no WorkOrderId or one with both labour and spare ids, becomes General. The
        /// Spare and Labour tests ignore WorkTaskId, so an error with WorkOrderId, WorkTaskId and
        /// WorkTaskSpareId set fails the Task test and lands in Spare.
        /// </summary>
        static WorkOrderErrorGroupType GroupError(WorkOrderError error)
        {
            WorkOrderErrorGroupType errorType;
            if (error.WorkOrderId != null && error.WorkTaskId == null && error.WorkTaskLabourId == null && error.WorkTaskSpareId == null && error.DocumentId == null && error.WorkOrderDowntimeId == null)
            {
                errorType = WorkOrderErrorGroupType.WorkOrder;
            }
            else if (error.WorkOrderId != null && error.WorkTaskId != null && error.WorkTaskLabourId == null && error.WorkTaskSpareId == null && error.DocumentId == null && error.WorkOrderDowntimeId == null)
            {
                errorType = WorkOrderErrorGroupType.Task;
            }
			else if (error.WorkOrderId != null && error.WorkTaskLabourId == null && error.WorkTaskSpareId != null && error.DocumentId == null && error.WorkOrderDowntimeId == null)
			{
				errorType = WorkOrderErrorGroupType.Spare;
			}
            else if (error.WorkOrderId != null && error.WorkTaskLabourId != null && error.WorkTaskSpareId == null && error.DocumentId == null && error.WorkOrderDowntimeId == null)
            {
                errorType = WorkOrderErrorGroupType.Labour;
            }
            else if (error.WorkOrderId != null && error.WorkTaskId == null && error.WorkTaskLabourId == null && error.WorkTaskSpareId == null && error.DocumentId != null && error.WorkOrderDowntimeId == null)
            {
                errorType = WorkOrderErrorGroupType.Document;
            }
            else if (error.WorkOrderId != null && error.WorkTaskId == null && error.WorkTaskLabourId == null && error.WorkTaskSpareId == null && error.DocumentId == null && error.WorkOrderDowntimeId != null)
            {
                errorType = WorkOrderErrorGroupType.WorkOrderDowntime;
            }
            else
            {
                errorType = WorkOrderErrorGroupType.General;
            }
            return errorType;
        }

        ObservableCollection<WorkOrderErrorItemViewModel> CreateErrorGroups(IEnumerable<WorkOrderError> errors)
        {
            // Groups are ordered by the enum value of their key, so the header order follows the
            // values of WorkOrderErrorGroupType.
            var groupedErrors = errors.Select(error => new { error, groupType = GroupError(error) })
				.GroupBy(c => c.groupType, c => new { c.groupType, c.error })
				.OrderBy(errorGroup => errorGroup.Key);

            var errorList = new ObservableCollection<WorkOrderErrorItemViewModel>();
            foreach (var errorGroup in groupedErrors)
			{
				// Within each group, the rows are sorted by ErrorType.
				IEnumerable< WorkOrderErrorItemViewModel > groupChildren = errorGroup
					.OrderBy(e => e.error.ErrorType)
					.Select(e => new WorkOrderErrorItemViewModel(e.error));

				// Materialising the rows once makes the header's GroupChildren and the flat list
				// hold the same instances. The deferred Select would otherwise create new objects
				// on each enumeration.
				List< WorkOrderErrorItemViewModel > children = groupChildren.ToList();

				var group = new WorkOrderErrorItemViewModel(errorGroup.Key, children);

				// The header goes in before its children, so the list reads header, its rows, then
				// the next header.
				errorList.Add(group);
				foreach (WorkOrderErrorItemViewModel child in children)
				{
					errorList.Add(child);
				}
            }
			return errorList;
        }

        async Task<List<WorkOrderError>> FetchErrorsAsync(Notification results)
        {
            List<WorkOrderError> workOrderErrors;
            if (_errorList != null)
            {
                workOrderErrors = _errorList;
            }
            else
            {
                // A General classification (ShowAllErrors) fetches by connection id alone; every
                // other classification passes the whole path.
                if (_errorPath.Classification == ErrorClassification.General)
                {
                    // Only the connection id is sent here; the rest of the path is ignored.
                    workOrderErrors = await _errorRepository.FetchErrorsForUserProfileConnectionAsync(_errorPath.UserProfileConnectionId, results);
                }
                else
                {
                    workOrderErrors = await _errorRepository.FetchErrorsAsync(_errorPath, results);
                }
            }

            return workOrderErrors;
        }

        void HandleError(WorkOrderErrorItemViewModel workOrderError)
        {
            // Header rows have a null Error, so tapping one does nothing here.
            if (workOrderError.Error != null && workOrderError.Error.Classification == ErrorClassification.Authentication)
            {
				// This screen is closed first, and then the login is shown for the active user
				// profile connection, which must exist and have an id.
				Close();
				Mxp.App.NavigationService().ShowUserProfileLogin(Mxp.App.State().ActiveUserProfileConnection.Id.Value);
            }
        }

        protected override NavigationRequest OnClose()
        {
            // Closing navigates back, using "WorkOrderErrors" as the request's name.
            return new GoBackNavigationRequest("WorkOrderErrors");
        }
	}
}
