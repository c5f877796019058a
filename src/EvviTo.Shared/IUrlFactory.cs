/*
 * Maps each named application path to a URL string through the factory contract.
 */
namespace EvviTo.Shared {
	public interface IUrlFactory {
		string GetUrl(ApplicationPath path);
	}

	public enum ApplicationPath {
		AccountDetails,
		Default,
		Dashboard,
		DeviceDetails,
		DeviceSync,
		Exit, 
		FindDevices, 
		ForgotPassword,
		HowToPair,
		Login, 
		Logout, 
		MyDevices, 
		MyPatients,
		None, 
		Rewards,
		Reports,
		Settings,
		SignUp,
		SuccessfullyPaired
	}
}
