/*
 * Drives the site's pages over HTTP as a user would, through a nested browser that keeps cookies,
 * follows redirects and records the path it lands on. Each post first opens the page, copies its
 * hidden inputs and fills fields matched by the end of their full names, so tests pass only short
 * names. Tests register fresh users sharing one password, then check landing paths and page text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Skyhook.TransactionControl.Objects;

namespace TransactionControl.UnitTests
{
    /// <summary>
    /// The site's pages, over HTTP against the site that ./run.sh test starts.
    /// </summary>
    [TestClass]
    public class SiteTest : TestBase
    {
        [TestMethod]
        public void TestButtonCommitsThreeUpdates()
        {
            // These three calls and the commit run before the page is posted, so the region checks
            // below read what the values are after the button's post.
            ExampleObject1.DoWork("0");
            ExampleObject2.DoWork("0");
            ExampleObject3.DoWork("0");
            TransactionManager.Commit();

            new Browser().Post("Default.aspx", "cmdRunTransactionInline=Run transaction");

            Assert.AreEqual("Eastern - 1", TestHelper.ReadRegion(1));
            Assert.AreEqual("Western - 2", TestHelper.ReadRegion(2));
            Assert.AreEqual("Northern - 3", TestHelper.ReadRegion(3));
        }

        [TestMethod]
        public void TestRegisterFollowsOnlyLocalReturnUrl()
        {
            var local = new Browser();
            string user = Register(local, "/About.aspx");
            // A local ReturnUrl is followed after registering.
            Assert.AreEqual("/About.aspx", local.Url);
            StringAssert.Contains(local.Get("About.aspx"), "Welcome <span>" + user);

            var other = new Browser();
            Register(other, "http://example.com/");
            // An absolute URL on another host is not followed; the browser lands on the root path
            // instead.
            Assert.AreEqual("/", other.Url);
        }

        [TestMethod]
        public void TestLogIn()
        {
            string user = Register(new Browser(), "");

            var browser = new Browser();
            // A wrong password leaves the browser on the login page.
            StringAssert.Contains(LogIn(browser, user, "Wrong#pass1"), "not successful");
            Assert.AreEqual("/Account/Login.aspx", browser.Url);

            StringAssert.Contains(LogIn(browser, user, Password), "Welcome <span>" + user);
            Assert.AreEqual("/Default.aspx", browser.Url);
        }

        [TestMethod]
        public void TestChangePassword()
        {
            var browser = new Browser();
            // Without a sign-in, this page redirects to the login page.
            browser.Get("Account/ChangePassword.aspx");
            Assert.AreEqual("/Account/Login.aspx", browser.Url);

            string user = Register(browser, "");
            // A wrong current password keeps the browser on the change page.
            browser.Post("Account/ChangePassword.aspx", "CurrentPassword=Wrong#pass1", "NewPassword=New#pass2", "ConfirmNewPassword=New#pass2", "ChangePasswordPushButton=Change Password");
            Assert.AreEqual("/Account/ChangePassword.aspx", browser.Url);
            browser.Post("Account/ChangePassword.aspx", "CurrentPassword=" + Password, "NewPassword=New#pass2", "ConfirmNewPassword=New#pass2", "ChangePasswordPushButton=Change Password");
            Assert.AreEqual("/Account/ChangePasswordSuccess.aspx", browser.Url);

            var again = new Browser();
            LogIn(again, user, "New#pass2");
            Assert.AreEqual("/Default.aspx", again.Url);
        }

        private const string Password = "Secret#pass1";

        /// <summary>
        /// Registers a new user with the given ReturnUrl; returns the user's name.
        /// </summary>
        private static string Register(Browser browser, string returnUrl)
        {
            // The first 8 of a GUID's 32 hex digits give names like "user3f2a9c1b", so repeated
            // runs don't collide.
            string user = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            browser.Post("Account/Register.aspx?ReturnUrl=" + WebUtility.UrlEncode(returnUrl), "UserName=" + user, "Password=" + Password,
                "ConfirmPassword=" + Password, "Email=" + user + "@example.com", "Question=Pet", "Answer=Cat", "StepNextButtonButton=Create User");
            return user;
        }

        private static string LogIn(Browser browser, string user, string password)
        {
            return browser.Post("Account/Login.aspx", "UserName=" + user, "Password=" + password, "LoginButton=Log In");
        }

        /// <summary>
        /// A user's browser: keeps its cookies, follows redirects, and posts a page back with its hidden fields.
        /// </summary>
        private class Browser
        {
            /// <summary>
            /// The handler's cookie container carries the sign-in cookie across requests, and the
            /// handler follows redirects by default.
            /// </summary>
            private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            {
                BaseAddress = new Uri("http://127.0.0.1:8080/")
            };

            /// <summary>
            /// The path of the page last landed on.
            /// </summary>
            public string Url { get; private set; }

            public string Get(string path)
            {
                return Read(client.GetAsync(path).Result);
            }

            /// <summary>
            /// Opens the page and posts it back; each field is "name=value", the name being the end of the input's name.
            /// </summary>
            public string Post(string path, params string[] fields)
            {
                string page = Get(path);
                var form = new Dictionary<string, string>();
                // The pattern matches only hidden inputs whose attributes appear in the order
                // type, name, id, value.
                foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                {
                    // Attribute values arrive HTML-encoded and must be decoded before being posted
                    // back.
                    form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
                }
                foreach (string field in fields)
                {
                    // Splitting at the first '=' only lets a value itself contain '='.
                    string[] pair = field.Split(new[] { '=' }, 2);
                    // A short name such as "UserName" finds the full name "a$b$UserName" and
                    // replaces any hidden value under that key.
                    form[Regex.Match(page, "name=\"([^\"]*\\$" + pair[0] + ")\"").Groups[1].Value] = pair[1];
                }
                return Read(client.PostAsync(path, new FormUrlEncodedContent(form)).Result);
            }

            private string Read(HttpResponseMessage response)
            {
                // After redirects, the response's request is the last one made, so Url holds the
                // final page's path.
                Url = response.RequestMessage.RequestUri.AbsolutePath;
                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
