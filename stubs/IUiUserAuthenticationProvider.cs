// Stand-in for a sign-in provider's entry on the login page.
namespace GALREVAN.Identity.Authentication.Google.Options;

public interface IUiUserAuthenticationProvider
{
    string Title { get; }
    string ImageUrl { get; }
    string HandleUrl { get; }
    string LogoClass { get; }
}
