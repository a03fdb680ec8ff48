using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// A view model that edits one model. Every change of a model property sets HasChanges; OldModel is a copy of the
    /// model as it was set or last saved, which DiscardChangesAsync restores.
    /// </summary>
    public abstract class MxpViewModel<TModel> : MxpViewModel where TModel : class
    {
        private static readonly JsonSerializerSettings CopySettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private TModel _model;
        private bool _hasChanges;

        /// <summary>
        /// Setting another model starts over: OldModel becomes a copy of it and HasChanges false.
        /// </summary>
        public TModel Model
        {
            get => _model;
            set
            {
                if (ReferenceEquals(_model, value))
                {
                    return;
                }

                if (_model is INotifyPropertyChanged oldModel)
                {
                    oldModel.PropertyChanged -= OnModelPropertyChanged;
                }
                _model = value;
                OldModel = Copy(value);
                if (_model is INotifyPropertyChanged newModel)
                {
                    newModel.PropertyChanged += OnModelPropertyChanged;
                }

                HasChanges = false;
                OnPropertyChanged(nameof(Model));
                OnModelChanged();
            }
        }

        public TModel OldModel { get; private set; }

        public bool HasChanges
        {
            get => _hasChanges;
            set
            {
                if (SetProperty(ref _hasChanges, value))
                {
                    OnHasChangesChanged();
                }
            }
        }

        /// <summary>
        /// OnBeforeSaveChangesAsync (validation by default), OnSaveChangesAsync and, once saved, OnAfterSaveChangesAsync;
        /// each step runs only when the ones before left no error. Errors are shown to the user.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            var results = await OnBeforeSaveChangesAsync();
            if (results.IsValid())
            {
                results.AddRange(await OnSaveChangesAsync());
            }

            if (results.IsValid())
            {
                OldModel = Copy(Model);
                HasChanges = false;
                results.AddRange(await OnAfterSaveChangesAsync());
            }

            if (!results.IsValid())
            {
                Mxp.Logger.Warn("Mxp: " + GetType().Name + " save failed: " + results);
                await ShowErrorsAlertAsync(results);
            }
        }

        /// <summary>
        /// Gives up the unsaved changes; with confirm the user is asked first when there are any.
        /// </summary>
        public async Task DiscardChangesAsync(bool confirm)
        {
            if (confirm && HasChanges)
            {
                var answer = await ShowConfirmationAsync(CoreResources.MessageDiscardChanges, CoreResources.AlertWarningTitle);
                if (answer != ConfirmationButtonResult.Yes)
                {
                    return;
                }
            }

            await OnDiscardChangesAsync();
        }

        /// <summary>
        /// Validates with the Validator when one is set, else the model with its own rules (those of the ValidationMap).
        /// </summary>
        protected virtual Task<Notification> OnBeforeSaveChangesAsync()
        {
            var results = Validator?.Validate() ?? Notification.Success();
            if (Validator == null && Model != null)
            {
                Validation.Instance.TryValidate(ValidationContext.ForClient(Model), results);
            }

            return Task.FromResult(results);
        }

        protected virtual Task<Notification> OnSaveChangesAsync()
        {
            return Task.FromResult(Notification.Success());
        }

        protected virtual Task<Notification> OnAfterSaveChangesAsync()
        {
            return Task.FromResult(Notification.Success());
        }

        /// <summary>
        /// Puts a copy of OldModel back as the model; returns true.
        /// </summary>
        protected virtual Task<bool> OnDiscardChangesAsync()
        {
            Model = Copy(OldModel);
            return Task.FromResult(true);
        }

        protected virtual void OnHasChangesChanged()
        {
        }

        protected virtual void OnModelChanged()
        {
        }

        protected virtual void OnModelPropertyChanged(string propertyName)
        {
        }

        private static TModel Copy(TModel model)
        {
            return model == null
                ? null
                : (TModel)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(model, CopySettings), model.GetType(), CopySettings);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
            OnModelPropertyChanged(e.PropertyName);
        }
    }
}
