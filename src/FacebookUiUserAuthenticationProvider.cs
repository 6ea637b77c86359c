/*
 * Describes the Facebook option on the portal's sign-in UI: its provider name, button title, logo
 * image and CSS class, and the URL that starts the login.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using GALREVAN.Identity.Authentication.Google.Options;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.PortalMng.Business.Models;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Authentication.Facebook;

namespace GALREVAN.PortalModules.UserAuth.Facebook;

public class FacebookUiUserAuthenticationProvider:IUiUserAuthenticationProvider
{
    public string ProviderName { get; set; } = "Facebook";

    public string Title { get; set; } = "Đăng nhập bằng Facebook";
    public string ImageUrl { get; set; } = "/images/facebook-logo.svg";
    /// <summary>
    /// Matches the controller route "facebook-auth" plus the "login" action, which issues the
    /// Facebook challenge.
    /// </summary>
    public string HandleUrl { get; set; } = "/facebook-auth/login";
    public string LogoClass { get; set; } = "w-5";
}
