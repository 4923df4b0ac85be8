/*
 * Finds the first published root node whose document type alias is "settings" and returns it cast
 * to the caller's model type.
 */
using System.Linq;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;

namespace DormeTix.Core.Services
{
    /// <summary>
    /// The settings node is the published root node of document type "settings".
    /// </summary>
    public class DormeTixContentService : IDormeTixContentService
    {
        private readonly IPublishedContentQuery _publishedContentQuery;

        public DormeTixContentService(IPublishedContentQuery publishedContentQuery)
        {
            _publishedContentQuery = publishedContentQuery;
        }

        public T? GetSettings<T>() where T : class, IPublishedContent
        {
            // Only root nodes are searched. If none matches, or the match is not a T, the "as"
            // cast gives null instead of throwing.
            return _publishedContentQuery.ContentAtRoot()
                .FirstOrDefault(item => item.ContentType.Alias == "settings") as T;
        }
    }
}
