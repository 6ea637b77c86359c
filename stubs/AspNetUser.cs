// Stand-in for the identity service's stored user.
using GALREVAN.Identity.Models.UserModels;

namespace GALREVAN.Identity.DB.Entities;

public class AspNetUser
{
    public string Id { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public List<AspNetUserLoginRequestModel> Logins { get; set; } = new();
}
