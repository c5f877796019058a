/*
 * Gives view models the action that navigates to an application path.
 */
using System;

namespace EvviTo.Shared {
	public interface IViewModelConfiguration {
		Action<ApplicationPath> NavigateToView { get; }
	}
}
