// Stand-in for Akavache's ISecureBlobCache.
namespace Akavache
{
	public interface ISecureBlobCache : IBlobCache
	{
	}
}
