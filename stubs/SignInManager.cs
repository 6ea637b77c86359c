// Stand-in for the identity service's sign-in of a user into the portal's cookie.
using System.Security.Claims;
using GALREVAN.Identity.DB.Entities;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;

namespace GALREVAN.Identity.Authentication;

public interface ISignInManager
{
    Task SignInWithClaimsAsync(AspNetUser user, AuthenticationProperties properties, IEnumerable<Claim> additionalClaims);
}

public class CookieSignInManager(IHttpContextAccessor httpContextAccessor) : ISignInManager
{
    public Task SignInWithClaimsAsync(AspNetUser user, AuthenticationProperties properties, IEnumerable<Claim> additionalClaims)
    {
        var claims = additionalClaims.Concat(new Claim[] { new(ClaimTypes.NameIdentifier, user.Id), new(ClaimTypes.Name, user.UserName) });
        var identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);
        return httpContextAccessor.HttpContext.SignInAsync(new ClaimsPrincipal(identity), properties);
    }
}
