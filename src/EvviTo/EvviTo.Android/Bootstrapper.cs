using Autofac;
using EvviTo.Shared;
using Android.App;
using Android.Util;

namespace EvviTo.Android
{
	public class AndroidBootstrapper : Bootstrapper
    {
		protected override void RegisterPlatformSpecificDependencies(ContainerBuilder builder)
		{
		}
    }
}
