// Stand-in for Facebook's sign-in service: OAuth dialog, token and user endpoints.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;

namespace FacebookStandIn;

public static class FacebookSignInService
{
    private static readonly ConcurrentDictionary<string, (string Email, string Name)> Codes = new(), Tokens = new();

    public static void MapFacebookSignIn(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapGet("/facebook/dialog/oauth", () => Results.Text(
            "<form method=\"post\">Email <input name=\"email\"> Tên <input name=\"name\"> <button>OK</button></form>", "text/html; charset=utf-8"));
        // Unlike Facebook, which asks for the account's password, this accepts any typed email and
        // name.
        endpoints.MapPost("/facebook/dialog/oauth", (HttpRequest request) =>
        {
            var code = Guid.NewGuid().ToString();
            Codes[code] = (request.Form["email"], request.Form["name"]);
            return Results.Redirect(QueryHelpers.AddQueryString(request.Query["redirect_uri"], new Dictionary<string, string> { ["code"] = code, ["state"] = request.Query["state"] }));
        });
        // Facebook also checks client_id, client_secret and redirect_uri here; this reads only the
        // code.
        endpoints.MapPost("/facebook/oauth/access_token", (HttpRequest request) =>
        {
            if (!Codes.TryRemove(request.Form["code"].ToString(), out var account))
            {
                return Results.BadRequest();
            }
            var token = Guid.NewGuid().ToString();
            Tokens[token] = account;
            return Results.Json(new { access_token = token });
        });
        endpoints.MapGet("/facebook/me", (string access_token) => Tokens.TryGetValue(access_token, out var account)
            ? Results.Json(new { id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(account.Email)))[..16], name = account.Name, email = account.Email })
            : Results.Unauthorized());
    }
}
