/*
 * Renders the registration form shown when a Facebook sign-in finds no matching account. It
 * prefills the form from query parameters that the callback puts on the register URL, and carries
 * forward any error message sent back by a failed submission. The view it renders posts to the
 * controller's Register action.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using System.Web;
using GALREVAN.PortalMng.Business.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Facebook;
using GALREVAN.PortalModules.Base.Business;
using Microsoft.Extensions.WebEncoders.Testing;
using GALREVAN.Identity.Authentication;
using GALREVAN.Framework.MvcModules;
using Weikio.PluginFramework.Abstractions;
using GALREVAN.Framework.MvcModules.AslxStorage;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Entities.Enums;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;

namespace GALREVAN.PortalModules.UserAuth.Facebook.Components;

public class FacebookUserRegisterViewComponent:BaseModuleComponent
{
    public FacebookUserRegisterViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting) : base(serviceProvider, pluginCatalog, portalSettingService,tenantSetting)
    {
    }
    public override async Task<IViewComponentResult> InvokeAsync(string moduleViewModel)
    {
        string errorMessage = HttpContext.Request.Query["error"];
        var viewModel = await Process(moduleViewModel);
        var portalSetting = await GetPortalSetting() as WebPortalSetting;
        var model = AutoMapperUtils.AutoMap<ModuleViewModel, UserRegisterViewModel>(viewModel);
        model.ErrorMessage = errorMessage;
        // The current query string minus "error" is appended to the register URL, so a failed post
        // reloads the same prefilled form without piling up old errors; e.g.
        // "?email=a%40b.com&error=x" gives "{FacebookRegisterUrl}?email=a%40b.com".
        model.ReturnUrl = $"{portalSetting.FacebookRegisterUrl}{QueryString.Create(Request.Query.Where(x => x.Key != "error"))}";
        model.UserProfile2 = new();
        model.UserProfile = new();
        model.UserDetail = new() {Gender = 1};
        model.TypeObj = UserTypeEnum.ExternalUser;
        model.PortalSetting = portalSetting;
        model.UserName = HttpContext.Request.Query["userName"];
        model.Email = HttpContext.Request.Query["email"];
        model.Name = HttpContext.Request.Query["name"];
        // The Facebook key is carried in the form as ProviderKey, and Register checks it against
        // the key from the live Facebook authentication.
        model.ProviderKey = HttpContext.Request.Query["nameIdentifier"];
        var viewPath = this.GetViewPath(viewModel, "FacebookUserRegister", "FacebookUserRegister.cshtml");
        return View(viewPath,model);
    }
}
