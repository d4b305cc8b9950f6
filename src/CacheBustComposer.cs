/*
 * Registers the cache-busting service as a singleton, so view components share one instance and
 * its stored results.
 */
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using DormeTix.CacheBust.Services;
namespace DormeTix.CacheBust;

public class CacheBustComposer : IComposer
{
    public void Compose(IUmbracoBuilder builder) => builder.Services.AddSingleton<ICacheBustService, CacheBustService>();
}
