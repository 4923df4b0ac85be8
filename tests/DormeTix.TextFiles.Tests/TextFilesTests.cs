/*
 * Integration tests start the whole site in memory on a throwaway SQLite file and build one
 * content tree per test class. They then request text-file URLs through an in-process client.
 * Because of IClassFixture, both tests share the same tree: a settings root holding two textFiles
 * folders of textFile nodes.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Xunit;

namespace DormeTix.TextFiles.Tests
{
    // Boots the real site on a new database, with the README's content made through Umbraco's services.
    public class SiteFixture : WebApplicationFactory<Program>, IAsyncLifetime
    {
        /// <summary>
        /// A GUID file name in the temp folder stops repeated runs from sharing a database.
        /// </summary>
        private readonly string _database = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.sqlite.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // UseSetting overrides the site's own connection string, and Foreign Keys=True turns
            // on SQLite constraint checks, which are off by default.
            builder.UseSetting("ConnectionStrings:umbracoDbDSN", $"Data Source={_database};Cache=Shared;Foreign Keys=True;Pooling=True");
            // Without a key Umbraco would write a new imaging secret into the site's appsettings.json.
            builder.UseSetting("Umbraco:CMS:Imaging:HMACSecretKey", Convert.ToBase64String(Guid.NewGuid().ToByteArray()));
        }

        /// <summary>
        /// xUnit awaits this before the first test, and reading Services builds and starts the
        /// site.
        /// </summary>
        public async Task InitializeAsync()
        {
            var textArea = await Services.GetRequiredService<IDataTypeService>().GetAsync(Constants.DataTypes.Guids.TextareaGuid);
            var file = await CreateTypeAsync("textFile", textArea);
            var folder = await CreateTypeAsync("textFiles", null);
            // Settings is the only type allowed at root, so it is published first and becomes the
            // parent of both folders.
            var settings = Publish("settings", await CreateTypeAsync("settings", null), null);
            var textFiles = Publish("textFiles", folder, settings);
            Publish("humans.txt", file, textFiles, "Ada & Bob");
            Publish("robots.txt", file, textFiles, "robots");
            // A second sibling folder of the same type, created after the first, so its other.txt
            // tests which folder the site reads.
            Publish("other.txt", file, Publish("textFiles", folder, settings), "other");
        }

        /// <summary>
        /// Implemented explicitly because WebApplicationFactory already has a DisposeAsync
        /// returning ValueTask; it stops the site before deleting its file.
        /// </summary>
        async Task IAsyncLifetime.DisposeAsync()
        {
            await base.DisposeAsync();
            System.IO.File.Delete(_database);
        }

        private async Task<IContentType> CreateTypeAsync(string alias, IDataType? fileContent)
        {
            var shortStringHelper = Services.GetRequiredService<IShortStringHelper>();
            var contentType = new ContentType(shortStringHelper, Constants.System.Root) { Alias = alias, Name = alias, AllowedAsRoot = alias == "settings" };
            if (fileContent != null)
                contentType.AddPropertyType(new PropertyType(shortStringHelper, fileContent, "fileContent"));
            await Services.GetRequiredService<IContentTypeService>().CreateAsync(contentType, Constants.Security.SuperUserKey);
            return contentType;
        }

        private IContent Publish(string name, IContentType contentType, IContent? parent, string? fileContent = null)
        {
            var contentService = Services.GetRequiredService<IContentService>();
            // A null parent puts the node at content root; otherwise it goes under the parent,
            // with the type given by its alias.
            var content = parent == null
                ? contentService.Create(name, Constants.System.Root, contentType)
                : contentService.Create(name, parent, contentType.Alias);
            if (fileContent != null)
                content.SetValue("fileContent", fileContent);
            contentService.Save(content);
            // The node is saved first, and "*" publishes all of its cultures.
            contentService.Publish(content, new[] { "*" });
            return content;
        }
    }

    public class TextFilesTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public TextFilesTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task ServesTheNodesFileContentAsPlainText()
        {
            var response = await _site.CreateClient().GetAsync("/humans.txt");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // MediaType drops any charset parameter, so "text/plain; charset=utf-8" still passes.
            Assert.Equal("text/plain", response.Content.Headers.ContentType?.MediaType);
            Assert.Equal("Ada & Bob", await response.Content.ReadAsStringAsync());
        }

        [Theory]
        [InlineData("/robots.txt")] // left to its own handler although a node has that name
        [InlineData("/Humans.txt")] // names match case-sensitively
        [InlineData("/missing.txt")] // no such node
        [InlineData("/other.txt")] // only the first "textFiles" folder is searched
        [InlineData("/files/humans.txt")] // one path segment only
        public async Task AnswersNotFound(string path)
        {
            var response = await _site.CreateClient().GetAsync(path);

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
