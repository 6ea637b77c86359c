// Stand-in for the portal's notification page and e-mail helpers.
using System.Net.Mail;
using Microsoft.AspNetCore.WebUtilities;

namespace GALREVAN.PortalModules.Base.Helper;

public class UiNotificationViewModel
{
    public string Title { get; set; }
    public string Content { get; set; }
    public string PrimaryLinkUrl { get; set; }
    public string PrimaryLinkText { get; set; }
    public string SecondaryLinkUrl { get; set; }
    public string SecondaryLinkText { get; set; }
}

public static class NotificationHelpers
{
    public static string BuildNotificationUrl(string pageUrl, UiNotificationViewModel model) =>
        QueryHelpers.AddQueryString(pageUrl, typeof(UiNotificationViewModel).GetProperties()
            .Select(x => KeyValuePair.Create(x.Name, (string)x.GetValue(model))).Where(x => x.Value != null));
}

public static class PortalHelper
{
    public static bool IsValidEmail(string email) =>
        MailAddress.TryCreate(email, out var address) && address.Address == email;
}
