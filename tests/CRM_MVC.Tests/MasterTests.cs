/*
 * Drives the account pages through Site to add, list, edit and delete users, roles, icons and
 * domains, and checks the form rules that refuse bad input. Each test signs in its own Site and
 * makes names with Site.Unique so its row can be told apart in a list. Site.IdOf then reads that
 * row's id from the returned list page before the edit page is opened or a delete is posted. The
 * last tests check that sign-in is required and that posts lacking the sign-in or the form token
 * leave a user unchanged.
 */
using Xunit;

namespace CRM_MVC.Tests
{
    /// <summary>Users, roles, icons and domains: add, list, edit, delete, and their rules.</summary>
    public class MasterTests
    {
        [Fact]
        public void UserIsAddedEditedAndDeleted()
        {
            var site = new Site();
            site.SignIn();
            string name = Site.Unique("user");
            string list = site.AddUser(name);
            // Landing on ViewUser shows the save redirected to the list rather than showing the
            // form again.
            Assert.Equal("/Account/ViewUser", site.LastUrl);
            int id = Site.IdOf(list, name, "AdminID");

            // AddUser sets the first name to "First" followed by the user name, so the edit page
            // must show that value.
            Assert.Contains("value=\"First" + name + "\"", site.Get("/Account/EditUser?AdminID=" + id));
            // Submit takes the page holding the form and the action it posts to; the answer is the
            // page the site ends on, here the user list.
            list = site.Submit("/Account/EditUser?AdminID=" + id, "/Account/EditUser", "AdminID", id.ToString(), "UserName", name, "FirstName", "Renamed",
                "LastName", "Person", "EmployeeCode", "E1", "DOB", "1991-02-03", "Gender", "M", "DOJ", "2021-04-05",
                "IsAdmin", "N", "IsActive", "Y");
            // The list shows first and last name joined by a space, so this proves both changed
            // names were saved.
            Assert.Contains(">Renamed Person<", list);

            Assert.Contains("Deleted successfully", site.Submit("/Account/ViewUser", "/Account/DeleteUserMaster", "AdminID", id.ToString()));
            // Matching with the angle brackets checks the list cell itself, not some longer text
            // that merely contains the name.
            Assert.DoesNotContain(">" + name + "<", site.Get("/Account/ViewUser"));
        }

        [Fact]
        public void RoleIsAddedEditedAndDeleted()
        {
            var site = new Site();
            site.SignIn();
            string title = Site.Unique("role");
            string list = site.Submit("/Account/AddRoles", "/Account/AddRoles", "Title", title, "Status", "A");
            int id = Site.IdOf(list, title, "RoleID");

            Assert.Contains("value=\"" + title + "\"", site.Get("/Account/EditRoles?RoleID=" + id));
            // The title gains an x and the status moves from A to I, so the list must show the new
            // title.
            list = site.Submit("/Account/EditRoles?RoleID=" + id, "/Account/EditRoles", "RoleID", id.ToString(), "Title", title + "x", "Status", "I");
            Assert.Contains(">" + title + "x<", list);

            site.Submit("/Account/ViewRoles", "/Account/DeleteRole", "RoleID", id.ToString());
            // The delete answer is not checked; the role's absence from the list is.
            Assert.DoesNotContain(title, site.Get("/Account/ViewRoles"));
        }

        [Fact]
        public void IconIsAddedEditedAndDeleted()
        {
            var site = new Site();
            site.SignIn();
            string name = Site.Unique("icon");
            string list = site.Submit("/Account/AddIcon", "/Account/AddIcon", "IconName", name, "ClassName", "fa fa-user", "Status", "A");
            int id = Site.IdOf(list, name, "IconID");

            list = site.Submit("/Account/EditIconMaster?IconID=" + id, "/Account/EditIconMaster", "IconID", id.ToString(), "IconName", name, "ClassName", "fa fa-star", "Status", "A");
            // The icon list shows the class name, so the changed class proves the edit was saved.
            Assert.Contains(">fa fa-star<", list);

            site.Submit("/Account/ViewIcon", "/Account/DeleteIconMaster", "IconID", id.ToString());
            Assert.DoesNotContain(name, site.Get("/Account/ViewIcon"));
        }

        [Fact]
        public void DomainIsAddedEditedAndDeleted()
        {
            var site = new Site();
            site.SignIn();
            string name = Site.Unique("domain");
            string list = site.Submit("/Account/Domain", "/Account/Domain", "DomainCode", "D1", "DomainName", name);
            int id = Site.IdOf(list, name, "DomainID");

            Assert.Contains("value=\"" + name + "\"", site.Get("/Account/EditDomain?DomainID=" + id));
            // Both code and name change; the list check only needs the new name.
            list = site.Submit("/Account/EditDomain?DomainID=" + id, "/Account/EditDomain", "DomainID", id.ToString(), "DomainCode", "D2", "DomainName", name + "x");
            Assert.Contains(">" + name + "x<", list);

            site.Submit("/Account/ViewDomain", "/Account/DeleteDomain", "DomainID", id.ToString());
            Assert.DoesNotContain(name, site.Get("/Account/ViewDomain"));
        }

        [Fact]
        public void TakenUserNameAnswersItsCount()
        {
            var site = new Site();
            // No sign-in is needed here: a taken name answers JSON with a count of 1 and an unused
            // one answers the available message.
            Assert.Contains("\"count\":1", site.Post("/Account/CheckUserNameAvailability", "UserName", Site.AdminName));
            Assert.Contains("User name is available", site.Post("/Account/CheckUserNameAvailability", "UserName", Site.Unique("free")));
        }

        [Fact]
        public void ShortRoleTitleIsRefused()
        {
            var site = new Site();
            site.SignIn();
            // Rq9 has three characters, one short of the four-character minimum, so the form comes
            // back with the message and nothing is saved.
            string html = site.Submit("/Account/AddRoles", "/Account/AddRoles", "Title", "Rq9", "Status", "A");
            Assert.Contains("The Title must be at least 4 characters long.", html);
            Assert.DoesNotContain(">Rq9<", site.Get("/Account/ViewRoles"));
        }

        [Fact]
        public void DomainWithoutCodeIsRefused()
        {
            var site = new Site();
            site.SignIn();
            string name = Site.Unique("nocode");
            // An empty code fails the required rule, so the domain name must not appear in the
            // list.
            string html = site.Submit("/Account/Domain", "/Account/Domain", "DomainCode", "", "DomainName", name);
            Assert.Contains("The Domain Code field is required.", html);
            Assert.DoesNotContain(name, site.Get("/Account/ViewDomain"));
        }

        [Fact]
        public void InactiveUserCannotSignIn()
        {
            var admin = new Site();
            admin.SignIn();
            string name = Site.Unique("inactive");
            // AddUser is given "N" to create this user inactive; secret1 is the password users
            // made by AddUser sign in with.
            admin.AddUser(name, "N");

            var site = new Site();
            site.SignIn(name, "secret1");
            // Staying on the login page shows the inactive user was not let in.
            Assert.Equal("/Account/Login", site.LastUrl);
        }

        [Fact]
        public void PostsWithoutSignInOrTokenChangeNoUser()
        {
            var admin = new Site();
            admin.SignIn();
            string name = Site.Unique("kept");
            string id = Site.IdOf(admin.AddUser(name), name, "AdminID").ToString();
            // IsAdmin is Y here, so an edit that got through would also change the user's admin
            // flag.
            string[] edit = { "AdminID", id, "UserName", name, "FirstName", "Changed", "EmployeeCode", "E3",
                "DOB", "1990-01-01", "Gender", "M", "DOJ", "2020-01-01", "IsAdmin", "Y", "IsActive", "Y" };

            // The new Site has no sign-in, while admin is signed in but uses Post rather than
            // Submit, so the form token is not sent; each must be refused.
            foreach (var site in new[] { new Site(), admin })
            {
                Refused(() => site.Post("/Account/EditUser", edit));
                Refused(() => site.Post("/Account/DeleteUserMaster", "AdminID", id));
            }
            // This save is a plain GET, tried only without a sign-in.
            Refused(() => new Site().Get("/Account/SaveRepeaterUserRolesItems?AdminID=" + id + "&RoleID=1&ModuleID=1"));

            // The outcome is read back with the signed-in admin: the user is still listed, keeps
            // the first name AddUser gave, and has no modules, so neither edit, delete nor role
            // save took effect.
            Assert.Contains(">" + name + "<", admin.Get("/Account/ViewUser"));
            Assert.Contains("value=\"First" + name + "\"", admin.Get("/Account/EditUser?AdminID=" + id));
            Assert.Equal("[]", admin.Get("/Account/BindViewModule?AdminID=" + id));
        }

        /// <summary>Sends a request that the site must turn away, by a redirect or an error page.</summary>
        static void Refused(System.Action request)
        {
            // Any exception, such as one for an error status, is dropped here; whether the request
            // was refused is judged afterwards by reading the data back.
            try { request(); } catch (System.Exception) { }
        }

        [Fact]
        public void ViewUserWithoutSigningInGoesToLogin()
        {
            var site = new Site();
            site.Get("/Account/ViewUser");
            // Without a sign-in the user list sends the browser to the login page.
            Assert.Equal("/Account/Login", site.LastUrl);
        }
    }
}
