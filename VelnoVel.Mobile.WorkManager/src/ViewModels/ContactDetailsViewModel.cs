namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using System;
    using System.Threading.Tasks;

    using Core;
    using Core.Navigation;
    using Core.ViewModels;
    using MvvmCross.Commands;
    using Plugin.ExternalMaps.Abstractions;
    using Plugins;
    using Converters;
    using Models;

    /// <summary>
    /// Work Order - Contact Details View Model
    /// </summary>
    /// <seealso cref="MxpViewModel" />
    /// <seealso cref="IContactDetailsViewModel" />
    public class ContactDetailsViewModel : MxpViewModel, IContactDetailsViewModel
    {
        #region Fields

        private WorkOrder _workOrder;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="ContactDetailsViewModel"/> class.
        /// </summary>
        /// <param name="mapLauncher">The map launcher.</param>
        public ContactDetailsViewModel(IExternalMaps mapLauncher)
        {
            this.MapLauncher = mapLauncher;
            // Navigation is async because the map launcher call is awaited. Phone and email take
            // the tapped detail as their string parameter.
            this.NavigateToSiteCommand = new MvxAsyncCommand(this.NavigateToSiteAsync);
            this.PhoneSiteContactCommand = new MvxCommand<string>(this.PhoneSiteContact);
            this.EmailSiteContactCommand = new MvxCommand<string>(this.EmailSiteContact);
        }

        #endregion

        #region Properties (MVVM)

        /// <summary>
        /// Gets the email site contact command.
        /// </summary>
        /// <value>
        /// The email site contact command.
        /// </value>
        public IMvxCommand<string> EmailSiteContactCommand
        {
            get;
        }

        /// <summary>
        /// Gets the navigate to site command.
        /// </summary>
        /// <value>
        /// The navigate to site command.
        /// </value>
        public IMvxAsyncCommand NavigateToSiteCommand
        {
            get;
        }

        /// <summary>
        /// Gets the phone site contact command.
        /// </summary>
        /// <value>
        /// The phone site contact command.
        /// </value>
        public IMvxCommand<string> PhoneSiteContactCommand
        {
            get;
        }

        /// <summary>
        /// Gets or sets the work order.
        /// </summary>
        /// <value>
        /// The work order.
        /// </value>
        public WorkOrder WorkOrder
        {
            get
            {
                return this._workOrder;
            }

            set
            {
                this.SetProperty(ref this._workOrder, value);
            }
        }

        #endregion

        #region Properties

        private IExternalMaps MapLauncher
        {
            get;
        }

        #endregion

        #region Methods (MVVM)

        /// <summary>
        /// Initalises the view model with the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // A missing "WorkOrder" entry leaves WorkOrder null, and NavigateToSiteAsync and
            // PhoneSiteContact read from it.
            this.WorkOrder = parameters.Read("WorkOrder", default(WorkOrder));
        }

        #endregion

        #region Methods

        private void EmailSiteContact(string email)
        {
            // The email is only tracked and sent when the detail is real and the device reports it
            // can send email. Otherwise the tap does nothing.
            if (this.IsValidContactDetails(email) && Mxp.Device.Messaging().EmailMessenger.CanSendEmail)
            {
                Mxp.Insights.Track("EmailContact");
                Mxp.Device.Messaging().EmailMessenger.SendEmail(email);
            }
        }

        private bool IsValidContactDetails(string detail)
        {
            // The placeholder is the text the display converter shows for an empty value. A bound
            // label can hand it back as the command parameter, so it is treated like an empty
            // detail.
            return !string.IsNullOrEmpty(detail) && detail != EmptyStringNotDefinedConverter.NotDefined;
        }

        private async Task NavigateToSiteAsync()
        {
            // Blank lines and lines equal to the "not defined" placeholder become null, so the map
            // launcher never gets the placeholder text as part of an address.
            var addressLine1 = this.IsValidContactDetails(this.WorkOrder.SiteAddressLine1) ? this.WorkOrder.SiteAddressLine1 : null;
            var addressLine2 = this.IsValidContactDetails(this.WorkOrder.SiteAddressLine2) ? this.WorkOrder.SiteAddressLine2 : null;
            var addressLine3 = this.IsValidContactDetails(this.WorkOrder.SiteAddressLine3) ? this.WorkOrder.SiteAddressLine3 : null;

            // With all three lines dropped there is nothing to search for, so the command
            // completes without opening the maps app. One usable line, for example only line 2, is
            // enough to launch navigation.
            if (string.IsNullOrEmpty(addressLine1) && string.IsNullOrEmpty(addressLine2) && string.IsNullOrEmpty(addressLine3))
            {
                // No address to navigate to.
                return;
            }

            // Only the address lines are checked; the site description is passed as it stands.
            // This reads WorkOrder, so Initialise must have set it before the command runs.
            await this.MapLauncher.NavigateTo(this.WorkOrder.SiteDescription, addressLine1, addressLine2, addressLine3);
        }

        private void PhoneSiteContact(string number)
        {
            if (this.IsValidContactDetails(number) && Mxp.Device.Messaging().PhoneDialer.CanMakePhoneCall)
            {
                Mxp.Insights.Track("PhoneContact");
                // The dialer gets SiteContact1 as the display name, whichever number was tapped.
                Mxp.Device.Messaging().PhoneDialer.MakePhoneCall(number, this.WorkOrder.SiteContact1);
            }
        }

        #endregion
    }
}
