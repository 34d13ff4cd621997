// Stand-in for an OAuth2 token server (the AuthServer the code names), which is not run here: client-credentials tokens for one client, on 127.0.0.1.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AuthServer;

/// <summary>
/// Serves POST /connect/token (form: grant_type=client_credentials, client_id, client_secret,
/// optional scope) on a free port of 127.0.0.1. The configured client gets a new random token
/// each time; any other form gets 400 or 401 with an OAuth2 error JSON.
/// </summary>
public sealed class TokenEndpoint : IAsyncDisposable
{
    private readonly WebApplication _app;
    private int _requests;

    private TokenEndpoint(WebApplication app) => _app = app;

    /// <summary>For example http://127.0.0.1:43121; the token path is BaseAddress + "/connect/token".</summary>
    public string BaseAddress { get; private set; }

    /// <summary>Requests received on /connect/token, refused ones included.</summary>
    public int Requests => Volatile.Read(ref _requests);

    /// <summary>The access token issued last, null before the first.</summary>
    public string LastToken { get; private set; }

    public static async Task<TokenEndpoint> StartAsync(string clientId, string clientSecret, int expiresInSeconds = 3600)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var endpoint = new TokenEndpoint(app);

        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            Interlocked.Increment(ref endpoint._requests);
            if (!request.HasFormContentType)
            {
                return Error(400, "invalid_request");
            }

            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "client_credentials")
            {
                return Error(400, "unsupported_grant_type");
            }
            if (form["client_id"] != clientId || form["client_secret"] != clientSecret)
            {
                return Error(401, "invalid_client");
            }

            endpoint.LastToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = endpoint.LastToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = expiresInSeconds
            });
        });

        await app.StartAsync();
        endpoint.BaseAddress = app.Urls.First();
        return endpoint;
    }

    private static IResult Error(int status, string error) =>
        Results.Json(new Dictionary<string, string> { ["error"] = error }, statusCode: status);

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
