// Stand-in for the identity service's user store, kept in memory.
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Common;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Models.UserModels;

namespace GALREVAN.Identity.Business;

public interface IUserService
{
    Task<AspNetUser> GetOrCreateUserWithExternalLoginByEmailAsync(string applicationId, string email, string loginProvider, string providerKey, string providerDisplayName);
    Task<AspNetUser> CreateAsync(string applicationId, UserCreateModel model, RequestUser requestUser);
}

public class InMemoryUserService : IUserService
{
    private readonly List<AspNetUser> _users = new();

    public Task<AspNetUser> GetOrCreateUserWithExternalLoginByEmailAsync(string applicationId, string email, string loginProvider, string providerKey, string providerDisplayName)
    {
        lock (_users)
        {
            var user = _users.FirstOrDefault(x => x.Email == email);
            if (user != null && !user.Logins.Any(x => x.LoginProvider == loginProvider && x.ProviderKey == providerKey))
            {
                user.Logins.Add(new() { LoginProvider = loginProvider, ProviderKey = providerKey, ProviderDisplayName = providerDisplayName });
            }
            return Task.FromResult(user);
        }
    }

    public Task<AspNetUser> CreateAsync(string applicationId, UserCreateModel model, RequestUser requestUser)
    {
        lock (_users)
        {
            if (_users.Any(x => x.UserName == model.UserName || x.Email == model.Email))
            {
                return Task.FromResult<AspNetUser>(null);
            }
            var user = AutoMapperUtils.AutoMap<UserCreateModel, AspNetUser>(model);
            user.Id = Guid.NewGuid().ToString();
            user.Logins.Add(model.UserExternalLogin);
            _users.Add(user);
            return Task.FromResult(user);
        }
    }
}
