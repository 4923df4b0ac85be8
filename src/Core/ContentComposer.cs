/*
 * Registers the content service with scoped lifetime and the cache service as one shared instance
 * when Umbraco runs its composers at startup.
 */
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using DormeTix.Core.Services;

namespace DormeTix.Core
{
    public class ContentComposer : IComposer
    {
        public void Compose(IUmbracoBuilder builder)
        {
            builder.Services.AddScoped<IDormeTixContentService, DormeTixContentService>();
            builder.Services.AddSingleton<IDormeTixCacheService, DormeTixCacheService>();
        }
    }
}
