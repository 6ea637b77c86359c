// Stand-in for the portal's base of module view components.
using System.Text.Json;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalMng.Business.Models;
using Microsoft.AspNetCore.Mvc;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.PortalModules.Base.Business;

public abstract class BaseModuleComponent : ViewComponent
{
    private readonly IPortalSettingService _portalSettingService;
    private readonly TenantSettings _tenantSettings;

    protected BaseModuleComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSettings)
    {
        _portalSettingService = portalSettingService;
        _tenantSettings = tenantSettings;
    }

    public abstract Task<IViewComponentResult> InvokeAsync(string moduleViewModel);

    protected Task<ModuleViewModel> Process(string moduleViewModel) =>
        Task.FromResult(JsonSerializer.Deserialize<ModuleViewModel>(moduleViewModel));

    protected Task<PortalSetting> GetPortalSetting() => _portalSettingService.GetPortalSetting(_tenantSettings.ApplicationId);
}
