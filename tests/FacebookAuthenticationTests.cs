/*
 * Drives the example app end to end through WebApplicationFactory. Each Facebook sign-in gets the
 * module's login URL, follows the redirects to the dialog and posts an email and a name. The
 * client then follows the callback chain to wherever the module lands. Each test builds its own
 * client and cookies, but the user store lives in the shared server, so accounts persist across
 * tests, and random emails keep them apart.
 */
using System.Net;
using Microsoft.AspNetCore.Authentication.Facebook;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GALREVAN.PortalModules.UserAuth.Facebook.Tests;

public class PortalFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// PostConfigure runs after Program binds the options, so this backchannel wins and token and
    /// user requests go into the in-memory server instead of over the network.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.ConfigureServices(services =>
        services.PostConfigure<OAuthOptions>(FacebookDefaults.AuthenticationScheme, x => x.Backchannel = Server.CreateClient()));
}

public class FacebookAuthenticationTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    /// <summary>
    /// An https base address lets the cookie container send back the OAuth handler's correlation
    /// cookie, which is marked secure, on the callback.
    /// </summary>
    private readonly HttpClient _client = factory.CreateClient(new() { BaseAddress = new Uri("https://localhost") });

    private static async Task<string> Read(Task<HttpResponseMessage> response) =>
        WebUtility.HtmlDecode(await (await response).Content.ReadAsStringAsync());

    private async Task<HttpResponseMessage> SignInWithFacebook(string email, string returnUrl = "/welcome")
    {
        // Redirects are followed, so this lands on the dialog form; posting back to the same URI
        // keeps the redirect_uri and state the dialog reads from the query.
        var dialog = await _client.GetAsync($"/facebook-auth/login?returnUrl={returnUrl}");
        return await _client.PostAsync(dialog.RequestMessage.RequestUri, new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["name"] = "Nguyễn An" }));
    }

    private async Task<Dictionary<string, string>> RegisterForm()
    {
        // A fresh random email matches no stored user, so the flow ends on the register page,
        // whose query holds the prefilled values.
        var page = (await SignInWithFacebook($"{Guid.NewGuid():N}@example.com")).RequestMessage.RequestUri;
        var query = QueryHelpers.ParseQuery(page.Query);
        // ReturnUrl is the register page's own path and query, and PhoneNumber is filled in
        // because that query has none.
        return new() { ["UserName"] = query["userName"], ["Name"] = query["name"], ["Email"] = query["email"], ["PhoneNumber"] = "0901234567", ["ProviderKey"] = query["nameIdentifier"], ["ReturnUrl"] = page.PathAndQuery };
    }

    private Task<string> Register(Dictionary<string, string> form) => Read(_client.PostAsync("/facebook-auth", new FormUrlEncodedContent(form)));

    [Fact]
    public async Task LoginPageLinksFacebook() =>
        Assert.Matches("<a href=\"/facebook-auth/login\">.*Đăng nhập bằng Facebook</a>", await Read(_client.GetAsync("/login")));

    [Fact]
    public async Task LoginRedirectsToFacebookDialogWithState() =>
        Assert.Matches("/facebook/dialog/oauth\\?.*&state=.", (await _client.GetAsync("/facebook-auth/login?returnUrl=/welcome")).RequestMessage.RequestUri.AbsoluteUri);

    [Fact]
    public async Task NewFacebookAccountIsSentToFilledRegisterForm()
    {
        var response = await SignInWithFacebook("new@example.com");
        // userName is prefilled with the email, and nameIdentifier must be 16 hex characters,
        // matching the id that /facebook/me takes from the email's SHA-256.
        Assert.Matches("^/register\\?email=new%40example.com&userName=new%40example.com&name=Nguy%E1%BB%85n\\+An&nameIdentifier=[0-9A-F]{16}$",
            response.RequestMessage.RequestUri.PathAndQuery);
        Assert.Matches("(?s)name=\"UserName\" value=\"new@example.com\".*name=\"Name\" value=\"Nguyễn An\"", await Read(Task.FromResult(response)));
    }

    [Theory]
    [InlineData("UserName", "", "Tên tài khoản không được để trống!")]
    [InlineData("UserName", "abcd", "Tên tài khoản tối thiểu 5 ký tự!")]
    [InlineData("Name", "", "Họ tên không được để trống!")]
    [InlineData("Email", "", "Email không được để trống!")]
    [InlineData("Email", "abc", "Vui lòng nhập đúng định dạng email: abc@xyz.com")]
    [InlineData("PhoneNumber", "", "Số điện thoại không được để trống!")]
    [InlineData("ProviderKey", "0", "Thông tin đăng ký chưa chính xác!")]
    public async Task RegisterSendsInvalidInputBackToForm(string field, string value, string message)
    {
        var form = await RegisterForm();
        form[field] = value;
        // Each case spoils one field of an otherwise valid form; the message must appear in a
        // paragraph directly before the form, newline included.
        Assert.Contains($"<p>{message}</p>\n<form", await Register(form));
    }

    [Fact]
    public async Task RegisteredAccountSignsInAndKeepsItsUserName()
    {
        var form = await RegisterForm();
        // Registration stores the user, so the next sign-in with the same email finds an existing
        // account.
        Assert.Contains("<h1>Đăng ký thành công!</h1>", await Register(form));
        Assert.Matches("<h1>Đăng nhập thành công!</h1>.*<a href=\"/welcome\\?login=true\">", await Read(SignInWithFacebook(form["Email"])));
        // A protocol-relative returnUrl pointing to another host must fall back to the site root.
        Assert.Contains("<a href=\"/?login=true\">", await Read(SignInWithFacebook(form["Email"], "//example.org")));
        // The client now carries the main cookie, so the home page greets the user.
        Assert.Contains(form["UserName"], await Read(_client.GetAsync("/")));
        var other = await RegisterForm();
        other["UserName"] = form["UserName"];
        // CreateAsync refuses a user whose UserName or Email already exists, so reusing the name
        // must fail.
        Assert.Contains("<p>Thông tin đăng ký chưa chính xác!</p>", await Register(other));
    }

    [Fact]
    public async Task FacebookAccountWithoutEmailIsRefused() =>
        Assert.Contains("Could not extract email claim", await Read(SignInWithFacebook("")));
}
