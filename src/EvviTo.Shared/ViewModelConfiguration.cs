/*
 * Carries the navigation callback that MainViewModel requires; leaving it null makes that
 * constructor throw.
 */
using System;

namespace EvviTo.Shared
{
    public class ViewModelConfiguration : IViewModelConfiguration
    {
        public Action<ApplicationPath> NavigateToView { get; set; }
    }
}
