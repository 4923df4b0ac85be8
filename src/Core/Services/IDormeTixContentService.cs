/*
 * Declares one lookup that returns a settings node of type T, or null.
 */
using Umbraco.Cms.Core.Models.PublishedContent;

namespace DormeTix.Core.Services
{
    public interface IDormeTixContentService
    {
        T? GetSettings<T>() where T : class, IPublishedContent;
    }
}
