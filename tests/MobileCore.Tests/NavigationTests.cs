/*
 * Tests for navigation. The constructor runs for each test and fully starts the app including its
 * UI, so the recording presenter and the mappings are registered. The tests cover serializing a
 * request with flags and tricky text, reading and writing bundles, rejecting malformed serialized
 * text, and sending navigate and close calls to the presenter.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using Xunit;

namespace MobileCore.Tests
{
    public class NavigationTests
    {
        public NavigationTests()
        {
            var bootstrapper = new TestBootstrapper();
            bootstrapper.Initialize(null);
            // The UI step creates the presenter and runs ConfigureNavigation; the mapping for
            // "SampleExplicit" exists only after it.
            bootstrapper.InitializeUI();
        }

        [Fact]
        public void A_request_survives_serialization_with_its_flags_and_quoted_parameters()
        {
            // The text mixes apostrophes and backslashes, so the round trip tests how the
            // serializer quotes and escapes them.
            var bundle = MxpBundle.WithParameter("Text", "it's a \\path\\ 'quoted'")
                .WithParameter("Id", 42)
                .WithParameter("Ids", new List<int> { 3, 7 });
            var request = new NavigationRequest("Page", new NavigationContext(bundle))
            {
                Flags = NavigationFlags.ClearTop | NavigationFlags.Force,
                CloseOnNavigate = true
            };

            var serializer = Mxp.IoC.Resolve<INavigationSerializer>();
            var read = serializer.ReadRequest(serializer.WriteRequest(request));

            Assert.Equal("Page", read.Key);
            Assert.Equal(NavigationFlags.ClearTop | NavigationFlags.Force, read.Flags);
            Assert.True(read.CloseOnNavigate);
            Assert.Equal("it's a \\path\\ 'quoted'", read.Context.Parameters.Read<string>("Text"));
            // Read with a default (0 here) is used when the stored value must be read as an int.
            Assert.Equal(42, read.Context.Parameters.Read("Id", 0));
            Assert.Equal(new List<int> { 3, 7 }, read.Context.Parameters.Read<List<int>>("Ids"));
        }

        [Fact]
        public void Bundles_keep_values_as_json_and_nest_other_bundles()
        {
            var inner = MxpBundle.WithParameter("Name", "Pump 7");
            var outer = new MxpBundle();
            outer.WriteBundle("Inner", inner);
            // A null value is stored under "Missing"; reading it later with a default of 5 gives
            // 5.
            outer.Write("Missing", null);

            Assert.Equal("Pump 7", outer.ReadBundle("Inner").Read<string>("Name"));
            // Reading a bundle that was never written gives an empty bundle rather than null.
            Assert.Equal(0, outer.ReadBundle("Absent").Count);
            Assert.Equal(5, outer.Read("Missing", 5));
        }

        [Fact]
        public void Malformed_serialized_text_is_refused()
        {
            var serializer = new MxpStringDictionarySerializer();

            // Two quoted tokens without "=" are rejected, and so is an unquoted key. Entries
            // separated by "; " with a null literal are accepted.
            Assert.Throws<MxpException>(() => serializer.Read("'a' 'b'"));
            Assert.Throws<MxpException>(() => serializer.Read("42='b'"));
            Assert.Equal("x", serializer.Read("'k'='x'; 'k2'=null")["k"]);
        }

        [Fact]
        public void Navigation_goes_to_the_presenter_and_close_goes_back_with_the_view_models_request()
        {
            var presenter = (RecordingPresenter)Mxp.IoC.Resolve<IMxpViewPresenter>();
            var viewModel = new ClosingViewModel();

            Mxp.IoC.Resolve<INavigationService>().Navigate(new NavigationRequest("SampleExplicit"));
            // Close sends the GoBackNavigationRequest from OnClose to the presenter's Close, which
            // is recorded as "close:".
            viewModel.Close();

            Assert.Equal(new[] { "show:SampleExplicit", "close:SampleExplicit" }, presenter.Requests);
            Assert.Equal(typeof(SampleView), new NavigationRequest("SampleExplicit").ResolveMapping().View);
            Assert.Throws<MxpException>(() => new NavigationRequest("Unknown").ResolveMapping());
            // Adding a key that is already mapped throws rather than replacing the mapping.
            Assert.Throws<MxpException>(() => Mxp.IoC.Resolve<INavigationMapper>().AddMapping<SampleViewModel, SampleView>("SampleExplicit"));
        }

        private class ClosingViewModel : MxpViewModel
        {
            protected override NavigationRequest OnClose() => new GoBackNavigationRequest("SampleExplicit");
        }
    }
}
