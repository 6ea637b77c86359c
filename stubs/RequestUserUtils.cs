// Stand-in for the identity service's caller of a request.
namespace GALREVAN.Identity.Common;

public class RequestUser
{
}

public static class RequestUserUtils
{
    public static RequestUser CreateRequestUser(string applicationId) => new();
}
