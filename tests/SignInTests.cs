/*
 * Checks sign-in: the browser lands on the page it first asked for, opening the login page again
 * keeps the session, and a wrong password stays on login with a message.
 */
using Xunit;

[Collection("site")]
public class SignInTests
{
    [Fact]
    public async Task SignInSendsTheBrowserOnWithASession()
    {
        var browser = new Browser();
        await browser.Get("management/cdslRTA.aspx");
        Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
        await browser.Post(new() { ["txtUserId"] = "admin", ["txtPassword"] = "admin123" }, "btnLogin");
        Assert.Equal("/management/cdslRTA.aspx", browser.Url.AbsolutePath);
        await browser.Get("Login.aspx");
        await browser.Get("management/cdslRTA.aspx");
        Assert.Equal("/management/cdslRTA.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public async Task AWrongPasswordStaysOnSignIn()
    {
        // SignIn does not check the outcome, so the browser is still on the login page.
        var browser = await Browser.SignIn("admin", "wrong");
        Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
        Assert.Contains("Wrong login id or password.", browser.Html);
    }
}
