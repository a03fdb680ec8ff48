/*
 * Shows a searchable list of staff members to pick for a labour entry and reports the choice back
 * through the messenger. StartAsync and the refresh command both load the list from the offline
 * store, filter it by SearchText, then order and group it. IsRefreshing stops loads from
 * overlapping. My-team members come first and each part is sorted by first name. The active user's
 * own staff member is moved to the top, and header rows are inserted before each section. Choosing
 * a row that is not a header publishes a LookupSelectionEvent and closes the screen.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using MvvmCross.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class LabourStaffLookupViewModel : MxpViewModel, ILabourStaffLookupViewModel
    {
        private readonly IOfflineStore _offlineStore;
        private bool _isRefreshing;
        private bool _searchOpen;
        private string _searchText;
        /// <summary>
        /// Created on first read, so bindings never see null before the first load finishes.
        /// </summary>
        private ObservableCollection<StaffMemberItemViewModel> _staffMembers;

        public LabourStaffLookupViewModel(IOfflineStore offlineStore)
        {
            Check.ArgumentNotNull(offlineStore);
            _offlineStore = offlineStore;

            AssignStaffMemberCommand = new MvxCommand<StaffMemberItemViewModel>(AssignStaffMember);
            RefreshStaffMembersCommand = new MvxAsyncCommand(RefreshStaffMembersAsync);
        }

        public IMvxCommand<StaffMemberItemViewModel> AssignStaffMemberCommand { get; }

        public IMvxAsyncCommand RefreshStaffMembersCommand { get; }

        public bool SearchOpen
        {
            get => _searchOpen;
            set => SetProperty(ref _searchOpen, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();
            await FetchStaffMembersAsync();
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ObservableCollection<StaffMemberItemViewModel> StaffMembers
        {
            get
            {
                if (_staffMembers == null)
                {
                    _staffMembers = new ObservableCollection<StaffMemberItemViewModel>();
                }

                return _staffMembers;
            }
            set => SetProperty(ref _staffMembers, value);
        }

        private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("LabourStaffLookup");
        }

        private void AssignStaffMember(StaffMemberItemViewModel staffMemberItem)
        {
            // Header rows are ignored, so tapping a section title neither publishes an event nor
            // closes the screen.
            if (!staffMemberItem.IsGroupItem)
            {
                Mxp.Messenger.Publish(new LookupSelectionEvent<LookupStaffMember>(this, staffMemberItem.StaffMember));
                Close();
            }
        }

        private async Task FetchStaffMembersAsync()
        {
            // A call made while a load is running returns at once without waiting for it, for
            // example a pull-to-refresh during StartAsync.
            if (IsRefreshing)
            {
                return;
            }

            IsRefreshing = true;
            try
            {
                var results = new Notification();
                var lookupList = await _offlineStore.StaffMembers.FetchLookupStaffMembersAsync(CurrentUserProfileConnectionId, results);
                lookupList = FilterStaffMembersBySearchText(lookupList);
                UpdateStaffMemberOrderAndGrouping(lookupList);
            }
            finally
            {
                // Reset in finally, so a failed load does not block later refreshes.
                IsRefreshing = false;
            }
        }

        private List<LookupStaffMember> FilterStaffMembersBySearchText(List<LookupStaffMember> list)
        {
            var filteredList = list;
            // A null or empty search returns the same list unfiltered.
            if (!string.IsNullOrEmpty(SearchText))
            {
                // Case-insensitive substring match on first or last name: "ann" matches both
                // "Joanne" and "ANNA".
                var searchText = SearchText.ToLowerInvariant();
                filteredList = filteredList
                    .Where(x => x.FirstName.ToLowerInvariant().Contains(searchText) || x.LastName.ToLowerInvariant().Contains(searchText))
                    .ToList();
            }

            return filteredList;
        }

        private async Task RefreshStaffMembersAsync()
        {
            await FetchStaffMembersAsync();
        }

        private void UpdateStaffMemberOrderAndGrouping(IList<LookupStaffMember> list)
        {
            var userProfileConnection = Mxp.App.State().ActiveUserProfileConnection;
            // OrderByDescending on a bool puts MyTeam members first.
            var orderedList = list.OrderByDescending(x => x.MyTeam)
                .ThenBy(x => x.FirstName)
                .ToList();

            // The active user is moved to index 0 whether or not they are in my team.
            var currentStaffMember = orderedList.FirstOrDefault(x => x.ServerId == userProfileConnection.StaffMemberId);
            if (currentStaffMember != null)
            {
                orderedList.Remove(currentStaffMember);
                orderedList.Insert(0, currentStaffMember);
            }

            var groupedList = orderedList.Select(staffMember =>
            {
                return new StaffMemberItemViewModel(staffMember);
            })
            .AsObservable();

            // When filtering leaves nothing, both checks fail and no header is added.
            if (list.Any(x => x.MyTeam))
            {
                var myTeamGroupItem = new StaffMemberItemViewModel(new LookupStaffMember
                {
                    FirstName = AppResources.StaffMyTeam
                })
                { IsGroupItem = true };
                // For example, with team members A and C, non-team member B, and C as the active
                // user, the ordered list C, A, B becomes C, [My team], A, B.
                var index = currentStaffMember == null ? 0 : 1;
                groupedList.Insert(index, myTeamGroupItem);
            }

            if (list.Any(x => !x.MyTeam))
            {
                // Headers wrap a LookupStaffMember whose MyTeam is false, so IsGroupItem must
                // exclude them. Continuing the example, B is found at index 3, giving C, [My
                // team], A, [All staff], B.
                var allStaffMember = groupedList.First(x => !x.StaffMember.MyTeam && !x.IsGroupItem);
                var index = groupedList.IndexOf(allStaffMember);
                var allStaffMemberGroupItem = new StaffMemberItemViewModel(new LookupStaffMember
                {
                    FirstName = AppResources.StaffAllStaff
                })
                { IsGroupItem = true };
                groupedList.Insert(index, allStaffMemberGroupItem);
            }

            // Replaces the whole collection rather than editing the bound one item by item.
            StaffMembers = groupedList;
        }
    }
}
