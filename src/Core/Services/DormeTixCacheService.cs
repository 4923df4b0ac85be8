/*
 * Implements the cache interface with no members and holds no state.
 */
namespace DormeTix.Core.Services
{
    public class DormeTixCacheService : IDormeTixCacheService
    {
    }
}
