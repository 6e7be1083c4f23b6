/*
 * Checks the login flow through Site: the root page serves the login form with its antiforgery
 * token, the admin signs in and reaches Home, while a wrong password, empty fields, an unsigned
 * visit to Home and a log off all end on the login page.
 */
using Xunit;

namespace CRM_MVC.Tests
{
    public class SignInTests
    {
        [Fact]
        public void RootAnswersTheLoginFormWithItsToken()
        {
            string html = new Site().Get("/");
            Assert.Contains("name=\"UserName\"", html);
            Assert.Contains("name=\"Password\"", html);
            // The login form must carry the antiforgery token field that ASP.NET MVC checks on
            // posts.
            Assert.Contains("name=\"__RequestVerificationToken\"", html);
        }

        [Fact]
        public void AdminSignsInAndLandsOnHomeWithName()
        {
            var site = new Site();
            string html = site.SignIn();
            // SignIn with no arguments uses the admin account and must land on Home.
            Assert.Equal("/Home/Index", site.LastUrl);
            Assert.Contains("Welcome, admin", html);
            Assert.Contains("Log off", html);
        }

        [Fact]
        public void WrongPasswordStaysOnLoginPage()
        {
            var site = new Site();
            string html = site.SignIn(Site.AdminName, "wrong");
            Assert.Equal("/Account/Login", site.LastUrl);
            Assert.Contains("name=\"Password\"", html);
            // A failed sign-in must leave no session, so Home still sends the browser back to
            // login.
            site.Get("/Home/Index");
            Assert.Equal("/Account/Login", site.LastUrl);
        }

        [Fact]
        public void EmptyFieldsShowValidationMessages()
        {
            var site = new Site();
            string html = site.SignIn("", "");
            Assert.Contains("The User name field is required.", html);
            Assert.Contains("The Password field is required.", html);
        }

        [Fact]
        public void HomeWithoutSigningInGoesToLogin()
        {
            var site = new Site();
            site.Get("/Home/Index");
            Assert.Equal("/Account/Login", site.LastUrl);
        }

        [Fact]
        public void SignOutEndsTheSignIn()
        {
            var site = new Site();
            site.SignIn();
            // LogOff is posted through the form on the Home page, so the page's token goes with
            // it.
            site.Submit("/Home/Index", "/Account/LogOff");
            Assert.Equal("/Account/Login", site.LastUrl);
            site.Get("/Home/Index");
            // After log off, Home must no longer open.
            Assert.Equal("/Account/Login", site.LastUrl);
        }
    }
}
