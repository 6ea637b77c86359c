/*
 * Handles Facebook sign-in and sign-up under the "facebook-auth" route. LoginWithFacebook starts
 * the Facebook challenge and stores a local return URL in the authentication properties.
 * FacebookLoginCallback reads the resulting claims and either signs an existing user in or sends
 * the visitor to the portal's Facebook register page with their details in the query string. The
 * form on that page posts to Register, which validates the input, checks the submitted provider
 * key against the current Facebook authentication, and creates an active user linked to the
 * Facebook login. Every outcome ends in a local redirect, either to the portal's notification page
 * or back to the form with an "error" parameter.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using GALREVAN.Identity.Authentication;
using GALREVAN.Identity.Authentication.Google.Options;
using Microsoft.AspNetCore.Authentication.Google;
using Microsoft.AspNetCore.Authentication.Facebook;
using GALREVAN.Identity.Business;
using GALREVAN.PortalModules.Base.Helper;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;
using Microsoft.AspNetCore.Authorization;
using System.Web;
using GALREVAN.Framework.Common;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.MvcModules;
using GALREVAN.Identity.Common;
using GALREVAN.Identity.Entities.Enums;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Models.UserModels;
using GALREVAN.PortalMng.Business.Models;
using GALREVAN.PortalMVC.Controller;

namespace GALREVAN.PortalModules.UserAuth.Facebook.Controllers;

[Route("facebook-auth")]
[AllowAnonymous]
public class FacebookAuthenticationController : BaseMvcController
{
    private readonly ILogger<FacebookAuthenticationController> _logger;
    
    private readonly IPortalSettingService _portalSettingService;

    private readonly ISignInManager _signInManager;
    private readonly IUserService _userService;
    public FacebookAuthenticationController(ISignInManager signInManager,IUserService userService, IPortalSettingService portalSettingService,TenantSettings tenantSetting, ILogger<FacebookAuthenticationController> logger) : base(tenantSetting)
    {
        _portalSettingService = portalSettingService;
        _signInManager = signInManager;
        _userService = userService;
        _logger = logger;
    }

    [HttpGet]
    [Route("login")]
    public IActionResult LoginWithFacebook(string returnUrl = "/")
    {
        // A returnUrl that is not local is replaced with "/". It is stored in Items so the
        // callback can read it after the round trip to Facebook.
        var properties = new AuthenticationProperties { RedirectUri = "/facebook-auth/callback" ,Items = { { "returnUrl", Url.IsLocalUrl(returnUrl) ? returnUrl : "/" } }, };

        return Challenge(properties,FacebookDefaults.AuthenticationScheme);
    }

    [HttpGet]
    [Route("callback")]
    public async Task<IActionResult> FacebookLoginCallback()
    {
        _logger.LogInformation("FacebookLoginCallback call");
        var appId = GetApplicationId();
        // Reads the principal produced by the Facebook handler, not the application's sign-in
        // cookie.
        var result = await  HttpContext.AuthenticateAsync(FacebookDefaults.AuthenticationScheme);
        if (result.Principal == null)
        {
            throw new Exception("Could not create a principal");
        }
        var externalClaims = result.Principal.Claims.ToList();
        _logger.LogInformation("Receive facebook login claims: " + string.Join(",", externalClaims.Select(x => x.Properties)));
        var emailClaim = externalClaims.FirstOrDefault(x =>
            x.Type == ClaimTypes.Email);
        if (emailClaim == null)
        {
            throw new Exception("Could not extract email claim");
        }

        var nameIdentifier = externalClaims.FirstOrDefault(x =>
            x.Type == ClaimTypes.NameIdentifier)?.Value;
        if (nameIdentifier == null)
        {
            throw new Exception("Could not extract name identifier claim");
        }
        // A null result means no account could be found or linked for this email. The visitor must
        // then complete registration.
        var user = await _userService.GetOrCreateUserWithExternalLoginByEmailAsync(appId,emailClaim.Value,FacebookDefaults.AuthenticationScheme, nameIdentifier,"Facebook");
        var portalSetting = await _portalSettingService.GetPortalSetting(appId) as WebPortalSetting;
        if (user == null)
        {
            var registerUrl = portalSetting.FacebookRegisterUrl;
            var name = externalClaims.FirstOrDefault(x=>x.Type==ClaimTypes.Name)?.Value;
            if (!string.IsNullOrEmpty(registerUrl))
            {
                // Makes sure parameters follow a "?", e.g. "/register" becomes
                // "/register?email=a%40b.com&userName=a%40b.com&name=...&nameIdentifier=...". The
                // email is used as the suggested user name.
                if (!registerUrl.EndsWith("?"))
                {
                    registerUrl += "?";
                }
                registerUrl += "email="+HttpUtility.UrlEncode(emailClaim.Value);
                registerUrl += "&userName="+HttpUtility.UrlEncode(emailClaim.Value);
                registerUrl += "&name="+HttpUtility.UrlEncode(name);
                registerUrl += "&nameIdentifier="+nameIdentifier;
            }
            return LocalRedirect(registerUrl);
        }
        // No extra claims are added beyond those the sign-in manager builds for the user.
        await _signInManager.SignInWithClaimsAsync(user,null,new List<Claim>());
        // Uses the return URL saved at login, or the portal home page if that item is null.
        var  url = result?.Properties?.Items["returnUrl"] ?? portalSetting.HomePageUrl;
        if (!string.IsNullOrEmpty(url))
        {
            // Picks the separator so that "login=true" forms a valid query: "/shop" gives
            // "/shop?login=true", "/shop?a=1" gives "/shop?a=1&login=true", and "/shop?" gives
            // "/shop?login=true".
            if (!url.EndsWith("?"))
            {
                url += url.Contains('?') ? "&" : "?";
            }

            url += "login=true";
        }

        // redirect to notification page
        var notificationModel = new UiNotificationViewModel()
        {
            Title = "Đăng nhập thành công!",
            Content = "(Click vào tiếp tục nếu không muốn đợi lâu)",
            PrimaryLinkUrl = url,
            PrimaryLinkText = "Tiếp tục"
        };
        // The user is taken to the notification page, which links on to the computed URL.
        var notificationUrl = NotificationHelpers.BuildNotificationUrl(portalSetting.NotificationPageUrl,notificationModel);
        return LocalRedirect(notificationUrl);
    }
    [HttpPost]
    public async Task<IActionResult> Register(UserRegisterViewModel viewModel)
    {
        var appId = this.GetApplicationId();
        var portalSetting = await _portalSettingService.GetPortalSetting(appId) as WebPortalSetting;
        // A null ReturnUrl gets a trailing "?", so the "&error=" appended later gives
        // "...?&error=...".
        viewModel.ReturnUrl ??= portalSetting.FacebookRegisterUrl + "?";
        try
        {
            var errorMsg = "";
            // Each check below overwrites errorMsg. When several fail, only the message of the
            // last failing check is reported; an empty phone number, for example, hides an empty
            // user name.
            if (string.IsNullOrEmpty(viewModel.UserName))
            {
                errorMsg = "Tên tài khoản không được để trống!";
            }
            else if (viewModel.UserName.Length < 5)
            {
                errorMsg = "Tên tài khoản tối thiểu 5 ký tự!";
            }
            if (string.IsNullOrEmpty(viewModel.Name))
            {
                errorMsg = "Họ tên không được để trống!";
            }
            if (string.IsNullOrEmpty(viewModel.Email))
            {
                errorMsg = "Email không được để trống!";
            }
            else if (!PortalHelper.IsValidEmail(viewModel.Email))
            {
                errorMsg = "Vui lòng nhập đúng định dạng email: abc@xyz.com";
            }
            if (string.IsNullOrEmpty(viewModel.PhoneNumber))
            {
                errorMsg = "Số điện thoại không được để trống!";
            }
            if (string.IsNullOrEmpty(errorMsg))
            {
                // The posted ProviderKey must equal the NameIdentifier of the current Facebook
                // authentication. Otherwise the form could link an arbitrary Facebook key to the
                // new account.
                var externalResult = await HttpContext.AuthenticateAsync(FacebookDefaults.AuthenticationScheme);
                var externalKey = externalResult?.Principal?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
                if (string.IsNullOrEmpty(externalKey) || externalKey != viewModel.ProviderKey)
                {
                    errorMsg = "Thông tin đăng ký chưa chính xác!";
                }
            }
            if (string.IsNullOrEmpty(errorMsg))
            {
                viewModel.TypeObj = UserTypeEnum.ExternalUser;
                // The "??=" above only replaces null, so a posted empty string is handled here.
                // Url.Content resolves a leading "~" in the configured URL.
                if (string.IsNullOrEmpty(viewModel.ReturnUrl))
                {
                    viewModel.ReturnUrl = Url.Content(portalSetting.FacebookRegisterUrl);
                }
                var request = AutoMapperUtils.AutoMap<UserRegisterViewModel, UserCreateModel>(viewModel);
                request.IsActive = true;
                // Links the new account to the Facebook login so later callbacks find it by this
                // provider key.
                request.UserExternalLogin = new AspNetUserLoginRequestModel
                {
                    LoginProvider = "Facebook",
                    ProviderDisplayName = "Facebook",
                    ProviderKey = viewModel.ProviderKey
                };
                // A null result is treated as a failed creation and falls through to the generic
                // error redirect.
                var userResult = await  _userService.CreateAsync(appId,request, RequestUserUtils.CreateRequestUser(appId));
                if (userResult!=null)
                {
                    var notificationModel = new UiNotificationViewModel()
                    {
                        Title = "Đăng ký thành công!",
                        Content = "(Click vào tiếp tục nếu không muốn đợi lâu)",
                        PrimaryLinkUrl = portalSetting.HomePageUrl,
                        PrimaryLinkText = "Tiếp tục",
                        SecondaryLinkUrl = portalSetting.HomePageUrl,
                        SecondaryLinkText = "Hủy bỏ"
                    };
                    var notificationUrl =
                        NotificationHelpers.BuildNotificationUrl(portalSetting.NotificationPageUrl, notificationModel);
                    return LocalRedirect(notificationUrl);
                }
                errorMsg = "Thông tin đăng ký chưa chính xác!";
            }
           
            // Sends the visitor back to the form with the message URL-encoded in the "error" query
            // parameter, which the view component shows.
            var errorUrl = viewModel.ReturnUrl + "&error="+HttpUtility.UrlEncode(errorMsg);

            return LocalRedirect(errorUrl);

        }
        catch (Exception e)
        {
            _logger.LogError(e, "");
            // Any exception, including one from validation or user creation, is logged. Its
            // message is then shown on the form rather than surfacing as an error page.
            var errorUrl = viewModel.ReturnUrl + "&error="+HttpUtility.UrlEncode("Có lỗi xảy ra: "+e.Message);
            return LocalRedirect(errorUrl);
        }
    }
}
