// Stand-in for the portal's user registration form model.
using GALREVAN.Identity.Entities.Enums;
using GALREVAN.PortalMng.Business.Models;

namespace GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;

public class UserRegisterViewModel
{
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public string ProviderKey { get; set; }
    public string ReturnUrl { get; set; }
    public string ErrorMessage { get; set; }
    public UserTypeEnum TypeObj { get; set; }
    public WebPortalSetting PortalSetting { get; set; }
    public UserProfileModel UserProfile { get; set; }
    public UserProfileModel UserProfile2 { get; set; }
    public UserDetailModel UserDetail { get; set; }
}

public class UserProfileModel
{
}

public class UserDetailModel
{
    public int Gender { get; set; }
}
