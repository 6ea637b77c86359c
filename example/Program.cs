/*
 * Runs a small web host around the Facebook sign-in module. It registers the services the module's
 * controllers and components take, a main cookie scheme, a second cookie scheme named "External"
 * and an OAuth scheme under Facebook's name, and maps the Facebook endpoints of FacebookStandIn
 * into the same app. The OAuth handler first leaves a Facebook identity in the "External" cookie.
 * CookieSignInManager, registered for ISignInManager, writes the main cookie because it signs in
 * without naming a scheme, and the pages below show the result.
 */
using System.Security.Claims;
using System.Text.Json;
using FacebookStandIn;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Authentication;
using GALREVAN.Identity.Authentication.Google.Options;
using GALREVAN.Identity.Business;
using GALREVAN.PortalMng.Business.Models;
using GALREVAN.PortalModules.UserAuth.Facebook;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.Facebook;
using Microsoft.AspNetCore.Mvc;
using Weikio.PluginFramework.Abstractions;
using static System.Net.WebUtility;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
services.AddControllersWithViews();
services.AddHttpContextAccessor();
// Bound once at start-up; its ApplicationId picks the PortalSettings section that
// PortalSettingService reads.
services.AddSingleton(builder.Configuration.GetSection("TenantSettings").Get<TenantSettings>());
services.AddSingleton<IPluginCatalog, PluginCatalog>();
services.AddSingleton<IPortalSettingService, PortalSettingService>();
services.AddSingleton<IUserService, InMemoryUserService>();
services.AddScoped<ISignInManager, CookieSignInManager>();
services.AddSingleton<IUiUserAuthenticationProvider, FacebookUiUserAuthenticationProvider>();
// Calls that name no scheme, such as a plain SignInAsync, use the first cookie; "External" keeps
// the Facebook result apart from it.
services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie()
    .AddCookie("External")
    .AddOAuth(FacebookDefaults.AuthenticationScheme, options =>
    {
        builder.Configuration.GetSection("Facebook").Bind(options);
        // After the code exchange the handler signs the mapped claims into the "External" cookie
        // rather than the main one.
        options.SignInScheme = "External";
        // These turn the id, name and email fields of the user JSON into claims; a missing or
        // empty field adds no claim.
        options.ClaimActions.MapJsonKey(ClaimTypes.NameIdentifier, "id");
        options.ClaimActions.MapJsonKey(ClaimTypes.Name, "name");
        options.ClaimActions.MapJsonKey(ClaimTypes.Email, "email");
        options.Events.OnCreatingTicket = async context =>
        {
            // The access token travels in the query string of the user information endpoint; in
            // tests the backchannel is the test server's client, so this request reaches
            // /facebook/me in this same app.
            var url = $"{context.Options.UserInformationEndpoint}?access_token={context.AccessToken}";
            context.RunClaimActions(await context.Backchannel.GetFromJsonAsync<JsonElement>(url));
        };
    });

var app = builder.Build();
app.UseStaticFiles();
app.MapControllers();
app.MapFacebookSignIn();

IResult Page(string body) => Results.Text(body, "text/html; charset=utf-8");
// Gives an empty string for a null URL, so a link that was not supplied drops out of the page;
// both the URL and the text are HTML-encoded.
string Link(string url, string text) => url == null ? "" : $"<a href=\"{HtmlEncode(url)}\">{HtmlEncode(text)}</a> ";

app.MapGet("/", (ClaimsPrincipal user) => Page(user.Identity.IsAuthenticated ? $"<p>Xin chào {HtmlEncode(user.Identity.Name)}</p>" : Link("/login", "Đăng nhập")));
app.MapGet("/login", (IEnumerable<IUiUserAuthenticationProvider> providers) => Page(string.Concat(providers.Select(x =>
    $"<p><a href=\"{x.HandleUrl}\"><img src=\"{x.ImageUrl}\" class=\"{x.LogoClass}\" width=\"20\" /> {x.Title}</a></p>"))));
// Query keys bind to these parameters without regard to case, so keys named Title, Content and so
// on fill them.
app.MapGet("/notification", (string title, string content, string primaryLinkUrl, string primaryLinkText, string secondaryLinkUrl, string secondaryLinkText) =>
    Page($"<h1>{HtmlEncode(title)}</h1><p>{HtmlEncode(content)}</p>{Link(primaryLinkUrl, primaryLinkText)}{Link(secondaryLinkUrl, secondaryLinkText)}"));
app.Run();

public class PortalController : Controller
{
    /// <summary>
    /// Renders the FacebookUserRegister view component and passes "{}" as the serialized module
    /// model it takes.
    /// </summary>
    [HttpGet("register")]
    public IActionResult Register() => ViewComponent("FacebookUserRegister", new { moduleViewModel = "{}" });
}
