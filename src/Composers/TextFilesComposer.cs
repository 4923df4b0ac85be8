/*
 * Lets Umbraco serve plain-text files from content. Paths ending in ".txt" are marked as page
 * requests so they get an UmbracoContext. A pipeline filter then maps single-segment .txt paths,
 * other than robots.txt, to TextFilesController.Index.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Web.Common.ApplicationBuilder;
using Umbraco.Cms.Web.Common.Routing;
using DormeTix.Core;
using DormeTix.TextFiles.Controllers;

namespace DormeTix.TextFiles.Composers
{
    /// <summary>
    /// Umbraco runs this composer only after ContentComposer has composed.
    /// </summary>
    [ComposeAfter(typeof(ContentComposer))]
    public class TextFilesComposer : IComposer
    {
        public void Compose(IUmbracoBuilder builder)
        {
            // A path with a file extension gets no UmbracoContext unless it is marked as a page request.
            builder.Services.Configure<UmbracoRequestOptions>(options =>
                options.HandleAsServerSideRequest = request => request.Path.Value?.EndsWith(".txt") == true);
            builder.Services.Configure<UmbracoPipelineOptions>(options =>
            {
                // The filter's Endpoints callback adds the route to Umbraco's own endpoint setup
                // rather than to a separate pipeline.
                options.AddFilter(new UmbracoPipelineFilter(nameof(TextFilesController))
                {
                    Endpoints = app =>
                    {
                        app.UseEndpoints(endpoints =>
                        {
                            // The catch-all slug must hold no slash and end in .txt, and the
                            // lookahead rejects exactly robots.txt; so /humans.txt routes here
                            // with slug "humans.txt", while /a/b.txt and /robots.txt do not.
                            endpoints.MapControllerRoute("TextFiles", "/{*slug:regex(^(?!robots\\.txt$)[^\\/]*\\.txt$)}", new
                            {
                                controller = "TextFiles",
                                action = nameof(TextFilesController.Index)
                            });
                        });
                    }
                });
            });
        }
    }
}
