/*
 * JSON shape of an API error body; the errors array is read by name.
 */
namespace EvviTo.Shared
{
	public class ErrorResponse
	{
		public string[] errors {get;set;}

		public ErrorResponse ()
		{
		}
	}
}
