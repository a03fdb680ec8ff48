/*
 * Presentation hint that passes a sound record duration time color value along with a view model;
 * the view model goes through Check.ArgumentNotNull, the color is stored unchecked.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class SoundRecordDurationTimeColorHint : IMxpPresentationHint
    {
        public SoundRecordDurationTimeColorHint(IMxpViewModel viewModel, SoundRecordDurationTimeColor color)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            Color = color;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public SoundRecordDurationTimeColor Color { get; set; }
    }
}
