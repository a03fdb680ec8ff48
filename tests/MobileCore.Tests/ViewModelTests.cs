/*
 * Exercises the view-model base classes against a test bootstrapper. It covers saving and
 * discarding a model under validation with a scripted user, stepping a wizard that publishes each
 * move over the messenger, and carrying list selection over to rebuilt items. xUnit makes a new
 * instance per test, so the constructor's setup and its cast to ScriptedUserInteraction run before
 * every test. The nested types at the end are the minimal subclasses the tests drive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Events;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using Xunit;

namespace MobileCore.Tests
{
    public class ViewModelTests
    {
        private readonly ScriptedUserInteraction _user;

        public ViewModelTests()
        {
            var bootstrapper = new TestBootstrapper();
            bootstrapper.Initialize(null);
            bootstrapper.InitializeUI();
            ValidationMap.Add<PumpValidator>();
            // The cast throws InvalidCastException if the bootstrapper registered another
            // IUserInteraction; the tests read its Shown list and queue its Answers.
            _user = (ScriptedUserInteraction)Mxp.IoC.Resolve<IUserInteraction>();
        }

        [Fact]
        public async Task Save_validates_first_and_only_a_valid_model_is_saved()
        {
            var viewModel = new PumpViewModel { Model = new Pump { Name = "P1" } };
            viewModel.Validator = new BindableValidator(viewModel.Model, new TranslateErrorOptions(new Labels()));

            // A single space is enough for Required to fail, and the message carries the
            // translated label because Labels answers the LabelName key.
            viewModel.Model.Name = " ";
            Assert.True(viewModel.HasChanges);
            Assert.Contains("Pump name", viewModel.Validator["Name"]);
            // An invalid model stops the save before OnSaveChangesAsync: Saves stays 0, the errors
            // are shown to the user and the changes are kept.
            await viewModel.SaveChangesAsync();

            Assert.Equal(0, viewModel.Saves);
            Assert.Contains(_user.Shown, shown => shown.Contains("Pump name"));
            Assert.True(viewModel.HasChanges);

            viewModel.Model.Name = "P2";
            Assert.Null(viewModel.Validator[BindableValidator.AllErrors]);
            await viewModel.SaveChangesAsync();

            // A valid save runs OnSaveChangesAsync once and takes the saved state as the new
            // baseline, so HasChanges drops and OldModel holds P2.
            Assert.Equal(1, viewModel.Saves);
            Assert.False(viewModel.HasChanges);
            Assert.Equal("P2", viewModel.OldModel.Name);
        }

        [Fact]
        public async Task Discard_restores_the_last_saved_model_and_asks_first_when_told_to()
        {
            var viewModel = new PumpViewModel { Model = new Pump { Name = "Original" } };
            viewModel.Model.Name = "Edited";

            // The queued false answers the confirmation that DiscardChangesAsync(true) asks for,
            // so the edit survives; the call with false then restores Original without consulting
            // the user.
            _user.Answers.Enqueue(false);
            await viewModel.DiscardChangesAsync(true);
            Assert.Equal("Edited", viewModel.Model.Name);

            await viewModel.DiscardChangesAsync(false);
            Assert.Equal("Original", viewModel.Model.Name);
            Assert.False(viewModel.HasChanges);
        }

        [Fact]
        public void Wizard_steps_only_forward_when_the_step_allows_and_publishes_the_move()
        {
            var wizard = new SampleWizard();
            var moves = new List<WizardStepNavigation>();
            var token = Mxp.Messenger.Subscribe<WizardStepNavigationEvent>(e => moves.Add(e.Navigation));
            // The wizard is its own current step, so CanStepNext on it reads Allowed.
            wizard.CurrentStep = wizard;

            wizard.Allowed = false;
            wizard.StepNextCommand.Execute();
            wizard.Allowed = true;
            // Trace: the blocked call leaves index 0; with Allowed true the moves go 0 to 1 and 1
            // to 2, and the fourth call at the last step moves nothing, so exactly two events are
            // published and the stepper text counts from one.
            wizard.StepNextCommand.Execute();
            wizard.StepNextCommand.Execute();
            wizard.StepNextCommand.Execute();
            // Disposing the token before the asserts stops further events from reaching the list.
            token.Dispose();

            Assert.Equal(2, wizard.CurrentStepIndex);
            Assert.Equal(new[] { "Second:1<0", "Third:2<1" }, moves.Select(m => m.StepName + ":" + m.NewStepIndex + "<" + m.PreviousStepIndex));
            Assert.Equal("Step 3 of 3", wizard.WizardStepperText);
        }

        [Fact]
        public void Rebuilt_list_items_keep_their_selection_by_id_and_the_view_is_told_the_count()
        {
            var presenter = (RecordingPresenter)Mxp.IoC.Resolve<IMxpViewPresenter>();
            var list = new SampleList();
            var items = new[] { new Item(1), new Item(2), new Item(3) };
            list.SelectAll(items.Take(2));
            // Selecting ids 1 and 2 and then toggling id 1 off leaves only id 2 selected; the
            // presenter records one hint per change, with counts 2 and then 1.
            list.ToggleSelection(items[0]);

            var rebuilt = new[] { new Item(3), new Item(2) };
            // The rebuilt items are new instances, so selection is matched by Id: id 3 stays
            // unselected, id 2 is marked and becomes SelectedItem itself, and a third hint reports
            // 1.
            list.ApplySelectionState(rebuilt);

            Assert.Equal(new[] { false, true }, rebuilt.Select(item => item.IsSelected));
            Assert.Same(rebuilt[1], list.SelectedItem);
            Assert.Equal(new[] { 2, 1, 1 }, presenter.Hints.OfType<ListViewSelectedItemsChangedHint>().Select(h => h.SelectedItemCount));
        }

        public class Pump : Entity
        {
            private string _name;
            public string Name { get => _name; set => SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Metadata class that ties validation attributes to Pump by property name; the constructor
        /// registers it with ValidationMap.
        /// </summary>
        [ValidationMetadata(typeof(Pump))]
        public class PumpValidator
        {
            [Required]
            [Visible]
            public string Name { get; set; }
        }

        private class Labels : ResourceManager
        {
            /// <summary>
            /// Answers only the LabelName key; every other lookup gets null.
            /// </summary>
            public override string GetString(string name) => name == "LabelName" ? "Pump name" : null;
        }

        private class PumpViewModel : MxpViewModel<Pump>
        {
            public int Saves { get; private set; }

            /// <summary>
            /// Counts how often the base class gets past validation to the actual save.
            /// </summary>
            protected override Task<Notification> OnSaveChangesAsync()
            {
                Saves++;
                return Task.FromResult(Notification.Success());
            }
        }

        private class SampleWizard : MxpWizardViewModel, IMxpWizardStepViewModel
        {
            public SampleWizard() : base(new Steps()) { }
            public bool Allowed { get; set; }
            public override string WizardTitle => "Sample";
            /// <summary>
            /// Only the forward move is gated; stepping back is always allowed.
            /// </summary>
            public bool CanStepNext() => Allowed;
            public bool CanStepPrevious() => true;
            public override void WizardStepErrorsOccured(int errorCount) { }
            protected override Task OnCompleteWizardAsync() => Task.CompletedTask;
            protected override void OnCurrentStepIndexChanged() { }

            /// <summary>
            /// Three steps, so index 2 is the last one and the stepper reads Step 3 of 3 there.
            /// </summary>
            private class Steps : MxpWizardStepRegistry
            {
                public Steps() => WizardSteps = new List<MxpWizardStepInfo>
                {
                    new MxpWizardStepInfo("First", "1"), new MxpWizardStepInfo("Second", "2"), new MxpWizardStepInfo("Third", "3")
                };
            }
        }

        private class SampleList : MxpListViewModel { }

        /// <summary>
        /// Id is what ApplySelectionState matches on when items are rebuilt.
        /// </summary>
        private class Item : ISelectable
        {
            public Item(long id) => Id = id;
            public long Id { get; }
            public bool IsSelected { get; set; }
        }
    }
}
