/*
 * Contract that produces the array of menu items to show.
 */
namespace EvviTo.Shared {
	public interface IMenuFactory {
		MenuItem[] GetMenu ();
	}
}
