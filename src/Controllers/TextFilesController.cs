/*
 * Serves text files whose content lives in Umbraco nodes. As a virtual page controller,
 * FindContent resolves the routed slug to a published node before the action runs. Index then
 * renders that node's name and "fileContent" value through a fixed view.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.Extensions.Logging;
using DormeTix.Core.Services;
using DormeTix.TextFiles.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.Controllers;
using Umbraco.Extensions;

namespace DormeTix.TextFiles.Controllers
{
    public class TextFilesController : UmbracoPageController, IVirtualPageController
    {
        private readonly ILogger<TextFilesController> _logger;
        private readonly IDormeTixContentService _contentService;
        private readonly IPublishedValueFallback _publishedValueFallback;
        private readonly IDormeTixCacheService _cacheService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        public const string DefaultFileSuffix = "uncategorised";

        public TextFilesController(
            ILogger<TextFilesController> logger,
            ICompositeViewEngine compositeViewEngine,
            IDormeTixContentService contentService,
            IPublishedValueFallback publishedValueFallback,
            IDormeTixCacheService cacheService,
            IHttpContextAccessor httpContextAccessor)
            : base(logger, compositeViewEngine)
        {
            _logger = logger;
            _contentService = contentService;
            _httpContextAccessor = httpContextAccessor;
            _publishedValueFallback = publishedValueFallback;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Walks from the settings node to its first child with alias "textFiles", then to that
        /// folder's first child whose Name equals the slug. It returns null as soon as any step is
        /// missing.
        /// </summary>
        public IPublishedContent? FindContent(ActionExecutingContext actionExecutingContext)
        {
            var slug = actionExecutingContext.RouteData.Values["slug"]?.ToString();
            if (slug == null)
                return null;
            var settings = _contentService.GetSettings<IPublishedContent>();
            if (settings == null)
                return null;
            var rootFolders = settings.Children();
            if (rootFolders == null)
                return null;
            // If several children share the alias, only the first one is searched.
            var textFilesFolder = rootFolders.FirstOrDefault(item => item.ContentType.Alias == "textFiles");
            if (textFilesFolder == null)
                return null;
            var textFiles = textFilesFolder.Children();
            if (textFiles == null)
                return null;
            // The slug keeps its extension, so a node must be named "humans.txt", matched
            // case-sensitively, to serve /humans.txt.
            return textFiles.FirstOrDefault(x => x.Name == slug);
        }

        [HttpGet]
        public IActionResult Index()
        {
            var viewModel = new TextFilesViewModel();
            // Without a current page the model keeps its empty defaults, so an empty file is
            // rendered.
            if (CurrentPage != null)
            {
                viewModel.FileName = CurrentPage.Name;
                // A missing or null property value becomes an empty string, so the view never
                // receives null.
                viewModel.FileContent = CurrentPage.Value<string>("fileContent") ?? string.Empty;
            }

            return View("~/Views/TextFile.cshtml", viewModel);
        }
    }
}
