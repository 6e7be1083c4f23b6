using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace CRM_MVC.Tests
{
    /// <summary>
    /// A browser on the running site: keeps cookies, follows redirects and sends forms with the
    /// anti-forgery token of the page they came from.
    /// </summary>
    public class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("CRM_URL") ?? "http://127.0.0.1:8080";
        public const string AdminName = "admin";
        public const string AdminPassword = "admin@123";

        readonly HttpClient client;
        public string LastUrl { get; private set; }

        public Site()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            {
                BaseAddress = new Uri(Url),
                Timeout = TimeSpan.FromMinutes(2)
            };
        }

        public string Get(string path)
        {
            return Read(client.GetAsync(path).Result);
        }

        /// <summary>Posts fields as a script does: no token, the answer as text.</summary>
        public string Post(string path, params string[] fields)
        {
            return Read(client.PostAsync(path, Form(fields)).Result);
        }

        /// <summary>Opens the page, then submits its form with the given fields and its token.</summary>
        public string Submit(string page, string action, params string[] fields)
        {
            string html = Get(page);
            var all = new List<string>(fields);
            all.Add("__RequestVerificationToken");
            all.Add(Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
            return Post(action, all.ToArray());
        }

        public string SignIn(string user = AdminName, string password = AdminPassword)
        {
            return Submit("/Account/Login", "/Account/Login", "UserName", user, "Password", password);
        }

        /// <summary>Adds a user through the AddUser page (password "secret1"); answers the page it lands on.</summary>
        public string AddUser(string name, string isActive = "Y")
        {
            return Submit("/Account/AddUser", "/Account/AddUser", "UserName", name, "Password", "secret1",
                "FirstName", "First" + name, "LastName", "Last", "EmployeeCode", "E-" + name, "Email", name + "@example.com",
                "DOB", "1990-05-17", "Gender", "F", "DOJ", "2020-01-06", "City", "Pune", "IsAdmin", "N", "IsActive", isActive);
        }

        /// <summary>The id in the first "idName=N" link after the text, as list pages show them.</summary>
        public static int IdOf(string html, string text, string idName)
        {
            int at = html.IndexOf(">" + text + "<", StringComparison.Ordinal);
            if (at < 0) throw new Exception(text + " is not on the page");
            return int.Parse(Regex.Match(html.Substring(at), idName + "=(\\d+)").Groups[1].Value);
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static FormUrlEncodedContent Form(string[] fields)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2)
                pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return new FormUrlEncodedContent(pairs);
        }

        string Read(HttpResponseMessage response)
        {
            LastUrl = response.RequestMessage.RequestUri.AbsolutePath;
            string body = response.Content.ReadAsStringAsync().Result;
            if ((int)response.StatusCode >= 500)
                throw new Exception(LastUrl + " answered " + (int)response.StatusCode + ": " + body);
            return body;
        }
    }
}
