/*
 * Empty class with only a default constructor and no state or behaviour.
 */
namespace EvviTo.Shared
{
	public class ILoginView
	{
		public ILoginView ()
		{
		}
	}
}
