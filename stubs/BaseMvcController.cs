// Stand-in for the portal's base of module controllers.
using GALREVAN.Framework.Common;

namespace GALREVAN.PortalMVC.Controller;

public class BaseMvcController(TenantSettings tenantSettings) : Microsoft.AspNetCore.Mvc.Controller
{
    protected string GetApplicationId() => tenantSettings.ApplicationId;
}
