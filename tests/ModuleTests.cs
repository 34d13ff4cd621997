/*
 * Starts the module in a test application and checks that its helper services resolve and that the
 * "yq" HTTP client retries and requests JSON. It also checks that EncryptionConverter's static
 * functions agree with the application's string encryption service, that base texts load from
 * embedded JSON, and that settings carry the expected defaults, visibility and providers.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Volo.Abp.Security.Encryption;
using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation.Tests;

public class ModuleTests
{
    /// <summary>
    /// Returns the given statuses in order and repeats the last one once they run out. For (503,
    /// 200), call 0 gets 503 and every later call gets 200. Calls counts requests, so the test can
    /// see retries.
    /// </summary>
    private sealed class CountingHandler(params HttpStatusCode[] statuses) : HttpMessageHandler
    {
        public int Calls;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var status = statuses[Math.Min(Calls++, statuses.Length - 1)];
            return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent("body") });
        }
    }

    [Fact]
    public async Task Module_starts_resolves_services_and_configures_yq_and_encryption()
    {
        var handler = new CountingHandler(HttpStatusCode.ServiceUnavailable, HttpStatusCode.OK);
        // The counting handler replaces the primary handler of the "yq" named client, so the
        // request never reaches the network.
        using var app = TestApp.Create(services =>
            services.AddHttpClient("yq").ConfigurePrimaryHttpMessageHandler(() => handler));

        Assert.NotNull(app.Get<IAppHelper>());
        Assert.NotNull(app.Get<IAppAssistant>());
        Assert.NotNull(app.Get<IFakeHelper>());
        Assert.NotNull(app.Get<IUniqueIdHelper>());
        Assert.NotNull(app.Get<ILookupFilterHelper>());
        Assert.NotNull(app.Get<IWordHelper>());
        Assert.NotNull(app.Get<RemoteServiceTokenHandler>());

        // The "yq" client retries a transient 503 and asks for JSON.
        var client = app.Get<IHttpClientService>();
        Assert.Equal("body", await client.SendGetAsync("http://127.0.0.1:9/ping"));
        // One failed attempt plus one retry makes two calls, and the body of the second is
        // returned.
        Assert.Equal(2, handler.Calls);
        Assert.Contains("application/json", client.GetHttpClient(null).DefaultRequestHeaders.Accept.ToString());

        // EncryptionConverter's functions go through the application's encryption service.
        var encryption = app.Get<IStringEncryptionService>();
        var cipher = EncryptionConverter.EncryptFunc("secret");
        // Ciphertext from EncryptFunc must differ from the input and decrypt with the resolved
        // service. The next line checks the reverse direction, so both sides use the same keys.
        Assert.NotEqual("secret", cipher);
        Assert.Equal("secret", encryption.Decrypt(cipher));
        Assert.Equal("secret", EncryptionConverter.DecryptFunc(encryption.Encrypt("secret")));
        // Empty input comes back empty rather than as ciphertext.
        Assert.Equal("", EncryptionConverter.EncryptFunc(""));
    }

    [Fact]
    public void Base_texts_come_from_the_embedded_json()
    {
        using var app = TestApp.Create();
        var localizer = app.Get<IAppHelper>().BaseStringLocalizer();

        Assert.Equal("超时", localizer["timeout"].Value);
        var missing = localizer["no-such-key"];
        // A missing key doesn't throw; it is flagged as not found and its value is the key itself.
        Assert.True(missing.ResourceNotFound);
        Assert.Equal("no-such-key", missing.Value);
    }

    [Fact]
    public async Task Setting_defaults_are_defined()
    {
        using var app = TestApp.Create();
        var definitions = app.Get<ISettingDefinitionManager>();

        Assert.Equal("示例培训管理系统", (await definitions.GetAsync(AppInformationSettingNames.AppTitle)).DefaultValue);
        // Defaults are compared exactly, and HomeTitle's default is the empty string.
        Assert.Equal("", (await definitions.GetAsync(AppInformationSettingNames.HomeTitle)).DefaultValue);
        Assert.Equal("Default", (await definitions.GetAsync(GridStyleSettingNames.TableSize)).DefaultValue);
        Assert.Equal("true", (await definitions.GetAsync(GridStyleSettingNames.Bordered)).DefaultValue);

        var pagination = await definitions.GetAsync(GridStyleSettingNames.PaginationPosition);
        Assert.Equal("bottomRight", pagination.DefaultValue);
        Assert.True(pagination.IsVisibleToClients);
        // The provider list is compared in order, not as a set.
        Assert.Equal(new[] { "D", "C", "G", "T" }, pagination.Providers);

        var menu = await definitions.GetAsync(MenuDisplaySettingNames.Mode);
        // The enum default is stored as the member's name text.
        Assert.Equal(nameof(MenuDisplayMode.LeftSide), menu.DefaultValue);
        Assert.Equal(new[] { "D", "C", "G", "T" }, menu.Providers);
    }
}
