// Example site: it does the CMS host's part for DormeTix.CacheBust and no more. The CMS's own type
// loader finds and runs CacheBustComposer; the middleware, static files and one page follow.
using System.Reflection;
using DormeTix.CacheBust.Middleware;
using Microsoft.Extensions.Logging.Abstractions;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
// Umbraco's core registrations need the rest of the CMS, so Development's build-time check is off.
builder.Host.UseDefaultServiceProvider(options => options.ValidateOnBuild = false);
builder.Services.AddRazorPages();

var loggerFactory = NullLoggerFactory.Instance;
var typeFinder = new TypeFinder(loggerFactory.CreateLogger<TypeFinder>(), new DefaultUmbracoAssemblyProvider(Assembly.GetEntryAssembly(), loggerFactory, null), null, null);
new UmbracoBuilder(builder.Services, builder.Configuration, new TypeLoader(typeFinder, loggerFactory.CreateLogger<TypeLoader>(), null)).AddComposers();

var app = builder.Build();
app.UseDormeTixCacheBustMiddleware();
app.UseStaticFiles();
app.MapRazorPages();
app.Run();
