/*
 * Drives MainViewModel through its commands and records each path passed to NavigateToView. The
 * tests cover back navigation, leaving the app from a top screen, logging out, and a menu that
 * switches on whether the authentication fake reports a signed-in user. Every test builds a fresh
 * view model that shares the same recorded list and authentication fake.
 */
using System.Collections.Generic;
using System.Linq;
using EvviTo.Shared;
using Xunit;

namespace EvviTo.Tests.Rules
{
    public class NavigationTests
    {
        readonly FakeAuthenticationService authentication = new FakeAuthenticationService();
        readonly List<ApplicationPath> shown = new List<ApplicationPath>();

        MainViewModel MainViewModel()
        {
            // Every navigation lands in shown, so tests can assert the whole sequence of screens.
            var configuration = new ViewModelConfiguration { NavigateToView = shown.Add };
            return new MainViewModel(configuration, new MenuFactory(authentication), authentication, new FakeDialogs());
        }

        [Theory]
        [InlineData(ApplicationPath.DeviceDetails, ApplicationPath.MyDevices)]
        [InlineData(ApplicationPath.FindDevices, ApplicationPath.HowToPair)]
        [InlineData(ApplicationPath.SignUp, ApplicationPath.Login)]
        public void BackFollowsTheNavigation(ApplicationPath from, ApplicationPath to)
        {
            var viewModel = MainViewModel();
            viewModel.NavigateToPathCommand.Execute(from);

            viewModel.GoBackCommand.Execute(null);

            // Only one screen was visited before going back, so the second path comes from the
            // navigation map, not from history.
            Assert.Equal(new[] { from, to }, shown);
            Assert.False(viewModel.ShouldExitApplication);
            // The title follows the destination route's display text.
            Assert.Equal(ApplicationNavigation.Routes.First(route => route.Path == to).DisplayText, viewModel.Title);
        }

        [Fact]
        public void BackFromATopScreenLeavesTheApp()
        {
            var viewModel = MainViewModel();
            viewModel.NavigateToPathCommand.Execute(ApplicationPath.Dashboard);

            viewModel.GoBackCommand.Execute(null);

            Assert.True(viewModel.ShouldExitApplication);
            // No second navigation is recorded; leaving the app is signalled only through
            // ShouldExitApplication.
            Assert.Equal(new[] { ApplicationPath.Dashboard }, shown);
        }

        [Fact]
        public void BackWhenSignedOutGoesToLogin()
        {
            authentication.IsLoggedIn = false;

            // With no earlier navigation, going back while signed out lands on Login.
            MainViewModel().GoBackCommand.Execute(null);

            Assert.Equal(new[] { ApplicationPath.Login }, shown);
        }

        [Fact]
        public void LogoutSignsOutFromTheMenu()
        {
            var viewModel = MainViewModel();

            // Log out is the last item of the signed-in menu, as the menu test below lists.
            viewModel.NavigateToSelectedPathIndexCommand.Execute(viewModel.GetMenu().Length - 1);

            Assert.Equal(1, authentication.Logouts);
            Assert.Equal(new[] { ApplicationPath.Logout }, shown);
        }

        [Theory]
        [InlineData(true, "Dashboard My Patients My Devices Rewards Reports Device Sync Account Details Log out")]
        [InlineData(false, "Sign Up Forgot Password Login")]
        public void TheMenuDependsOnBeingSignedIn(bool signedIn, string items)
        {
            authentication.IsLoggedIn = signedIn;

            // Item texts are joined with single spaces, so multi-word items such as Account
            // Details run into their neighbours in the expected string.
            Assert.Equal(items, string.Join(" ", new MenuFactory(authentication).GetMenu().Select(item => item.DisplayText)));
        }
    }
}
