// Stand-in for the identity service's user types.
namespace GALREVAN.Identity.Entities.Enums;

public enum UserTypeEnum
{
    ExternalUser
}
