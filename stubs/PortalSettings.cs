// Stand-in for the portal's settings, read from configuration.
using Microsoft.Extensions.Configuration;

namespace GALREVAN.PortalMng.Business.Models;

public class PortalSetting
{
}

public class WebPortalSetting : PortalSetting
{
    public string HomePageUrl { get; set; }
    public string NotificationPageUrl { get; set; }
    public string FacebookRegisterUrl { get; set; }
}

public interface IPortalSettingService
{
    Task<PortalSetting> GetPortalSetting(string applicationId);
}

public class PortalSettingService(IConfiguration configuration) : IPortalSettingService
{
    public Task<PortalSetting> GetPortalSetting(string applicationId) =>
        Task.FromResult<PortalSetting>(configuration.GetSection($"PortalSettings:{applicationId}").Get<WebPortalSetting>());
}
