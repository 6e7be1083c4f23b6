/*
 * Checks modules end to end: the constructor signs in and creates one domain, one icon and two
 * roles that every module here uses. Each test adds modules through the AddModules form and reads
 * them back from the JSON of ViewModulesDetails, whose list member holds the modules and whose
 * myitems member holds module-role pairs. Json turns those arrays into dictionaries for the
 * checks. xUnit builds a new instance for every test, so each test gets fresh fixtures and its own
 * signed-in Site.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Xunit;

namespace CRM_MVC.Tests
{
    /// <summary>Modules with their roles and parents, and the modules assigned to a user.</summary>
    public class ModuleTests
    {
        readonly Site site = new Site();
        readonly string domain = Site.Unique("dom");
        /// <summary>
        /// Set once in the constructor; every AddModule call offers exactly these two roles.
        /// </summary>
        readonly int domainId, iconId, role1, role2;

        public ModuleTests()
        {
            site.SignIn();
            // IdOf finds the new domain's id on the list page the form redirects to, by its unique
            // name.
            domainId = Site.IdOf(site.Submit("/Account/Domain", "/Account/Domain", "DomainCode", "M", "DomainName", domain), domain, "DomainID");
            string icon = Site.Unique("icon");
            iconId = Site.IdOf(site.Submit("/Account/AddIcon", "/Account/AddIcon", "IconName", icon, "ClassName", "fa", "Status", "A"), icon, "IconID");
            role1 = AddRole();
            role2 = AddRole();
        }

        /// <summary>
        /// Adds an active role with a unique title and answers its id from the role list.
        /// </summary>
        int AddRole()
        {
            string title = Site.Unique("role");
            return Site.IdOf(site.Submit("/Account/AddRoles", "/Account/AddRoles", "Title", title, "Status", "A"), title, "RoleID");
        }

        /// <summary>The rows of a JSON array answer, or of its array member.</summary>
        static IEnumerable<Dictionary<string, object>> Json(string text, string member = null)
        {
            object answer = new JavaScriptSerializer().DeserializeObject(text);
            // With no member the whole answer must be an array; otherwise it must be an object
            // whose member is an array. Cast is lazy, so an element that is not an object only
            // throws when the rows are enumerated.
            return ((object[])(member == null ? answer : ((Dictionary<string, object>)answer)[member])).Cast<Dictionary<string, object>>();
        }

        /// <summary>The modules that ViewModules shows.</summary>
        IEnumerable<Dictionary<string, object>> Modules()
        {
            return Json(site.Post("/Account/ViewModulesDetails"), "list");
        }

        /// <summary>Adds a module through the AddModules form with the given roles checked; answers its id.</summary>
        int AddModule(string name, int parentId, params int[] checkedRoles)
        {
            // Each of the two roles is always sent as roles[i].RoleID and roles[i].IsChecked; with
            // checkedRoles {role1} the fields are roles[0].IsChecked=True and
            // roles[1].IsChecked=False.
            var fields = new List<string> { "DomainID", domainId.ToString(), "IconID", iconId.ToString(), "ParentModuleID", parentId.ToString(),
                "ModuleName", name, "Url", "/Account/" + name, "Status", "A" };
            int[] roles = { role1, role2 };
            for (int i = 0; i < roles.Length; i++)
                fields.AddRange(new[] { "roles[" + i + "].RoleID", roles[i].ToString(), "roles[" + i + "].IsChecked", checkedRoles.Contains(roles[i]).ToString() });
            site.Submit("/Account/AddModules", "/Account/AddModules", fields.ToArray());
            // A save that passes goes on to ViewModules; ending anywhere else means the form was
            // refused.
            Assert.Equal("/Account/ViewModules", site.LastUrl);
            // Single throws if the name is missing or listed more than once, so a failed save
            // stops the test here.
            return (int)Modules().Single(m => (string)m["ModuleName"] == name)["ModuleID"];
        }

        List<string> RoleNames(int moduleId)
        {
            // myitems has one row per module and role, so the number of names equals the number of
            // roles the module holds.
            return Json(site.Post("/Account/ViewModulesDetails"), "myitems").Where(r => (int)r["ModuleID"] == moduleId)
                .Select(r => (string)r["RoleName"]).ToList();
        }

        [Fact]
        public void ModuleIsAddedWithParentIconAndRoles()
        {
            // Parent id 0 gives a module without a parent, as the edit test reads back after its
            // update.
            int parent = AddModule(Site.Unique("parent"), 0);
            string name = Site.Unique("mod");
            int id = AddModule(name, parent, role1, role2);

            var module = Modules().Single(m => (int)m["ModuleID"] == id);
            Assert.Equal(parent, module["ParentModuleID"]);
            Assert.Equal(iconId, module["IconID"]);
            Assert.Equal(2, RoleNames(id).Count);
            // The new child must already be offered as a parent choice for the domain.
            Assert.Contains(name, Json(site.Get("/Account/ParentModule_Bind?DomainID=" + domainId)).Select(m => (string)m["Text"]));
        }

        [Fact]
        public void ModuleIsEdited()
        {
            string parentName = Site.Unique("parent");
            int parent = AddModule(parentName, 0);
            int id = AddModule(Site.Unique("mod"), parent, role1);

            Assert.Contains("selected=\"selected\" value=\"" + domainId + "\"", site.Get("/Account/EditModules/" + id));
            // Given the domain and the chosen parent, the first entry offered is that parent.
            Assert.Equal(parentName, Json(site.Get("/Account/EditParentModule_Bind?DomainID=" + domainId + "&ParentModuleID=" + parent)).First()["Text"]);
            // The module was added with role1 only, so the roles answer holds just that id.
            Assert.Equal(new object[] { role1 }, Json(site.Post("/Account/BindEditRoleModules", "ModuleID", id.ToString()), "roles").Select(r => r["RoleID"]));

            string name = Site.Unique("renamed");
            // UpdateModules takes a single RoleID field instead of the indexed roles of the add
            // form; sending role2 replaces role1, and ParentModuleID 0 removes the parent.
            site.Submit("/Account/EditModules/" + id, "/Account/UpdateModules", "ModuleID", id.ToString(), "DomainID", domainId.ToString(), "ParentModuleID", "0",
                "IconID", iconId.ToString(), "ModuleName", name, "Url", "/x", "Status", "I", "RoleID", role2.ToString());

            var module = Modules().Single(m => (int)m["ModuleID"] == id);
            Assert.Equal(name, module["ModuleName"]);
            Assert.Equal(0, module["ParentModuleID"]);
            // After the update the module holds exactly one role, role2.
            Assert.Single(RoleNames(id));
            Assert.Equal(new object[] { role2 }, Json(site.Post("/Account/BindEditRoleModules", "ModuleID", id.ToString()), "roles").Select(r => r["RoleID"]));
        }

        [Fact]
        public void ModuleSavedWithNoRoleCheckedHasNone()
        {
            string name = Site.Unique("norole");
            // No roles fields are sent at all; the save must still succeed and leave the module
            // with no roles.
            site.Submit("/Account/AddModules", "/Account/AddModules", "DomainID", domainId.ToString(), "IconID", iconId.ToString(),
                "ParentModuleID", "0", "ModuleName", name, "Url", "/n", "Status", "A");
            int id = (int)Modules().Single(m => (string)m["ModuleName"] == name)["ModuleID"];
            Assert.Empty(RoleNames(id));

            int edited = AddModule(Site.Unique("mod"), 0, role1);
            // An update with no RoleID field answers JSON with status true and removes the role
            // the module had.
            string answer = site.Submit("/Account/EditModules/" + edited, "/Account/UpdateModules", "ModuleID", edited.ToString(),
                "DomainID", domainId.ToString(), "ParentModuleID", "0", "IconID", iconId.ToString(), "ModuleName", name + "x", "Url", "/x", "Status", "A");
            Assert.Contains("\"status\":true", answer);
            Assert.Equal(name + "x", Modules().Single(m => (int)m["ModuleID"] == edited)["ModuleName"]);
            Assert.Empty(RoleNames(edited));
        }

        [Fact]
        public void ModuleIsDeleted()
        {
            int id = AddModule(Site.Unique("mod"), 0, role1);
            site.Submit("/Account/ViewModules", "/Account/DeleteModule", "ModuleID", id.ToString());
            // After the delete the module is gone from the list.
            Assert.DoesNotContain(Modules(), m => (int)m["ModuleID"] == id);
        }

        [Fact]
        public void AssignedModulesFormTheUsersMenu()
        {
            string first = Site.Unique("mod"), second = Site.Unique("mod");
            int id1 = AddModule(first, 0), id2 = AddModule(second, 0);
            string user = Site.Unique("user");
            int adminId = Site.IdOf(site.AddUser(user), user, "AdminID");

            // ModuleID repeats, once for each module assigned, both under role1.
            site.Submit("/Account/UserModules", "/Account/CreateUserModules", "AdminID", adminId.ToString(), "RoleID", role1.ToString(),
                "ModuleID", id1.ToString(), "ModuleID", id2.ToString());
            // BindViewModule must list both assigned ids, in the order they were posted.
            Assert.Equal(new object[] { id1, id2 }, Json(site.Get("/Account/BindViewModule?AdminID=" + adminId)).Select(m => m["ModuleID"]));

            // A fresh Site signs in as the new user; its home page menu shows the domain name as a
            // heading and each module as a link.
            string home = new Site().SignIn(user, "secret1");
            Assert.Contains("<h4>" + domain + "</h4>", home);
            Assert.Contains(">" + first + "</a>", home);
            Assert.Contains(">" + second + "</a>", home);
        }
    }
}
