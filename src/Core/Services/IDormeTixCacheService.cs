/*
 * Declares no members; the composer registers the cache service under it.
 */
namespace DormeTix.Core.Services
{
    public interface IDormeTixCacheService
    {
    }
}
