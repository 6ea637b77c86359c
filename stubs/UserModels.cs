// Stand-in for the identity service's user requests.
namespace GALREVAN.Identity.Models.UserModels;

public class UserCreateModel
{
    public string UserName { get; set; }
    public string Email { get; set; }
    public bool IsActive { get; set; }
    public AspNetUserLoginRequestModel UserExternalLogin { get; set; }
}

public class AspNetUserLoginRequestModel
{
    public string LoginProvider { get; set; }
    public string ProviderKey { get; set; }
    public string ProviderDisplayName { get; set; }
}
