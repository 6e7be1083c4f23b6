/*
 * Handles sign-in, sign-out and the admin screens for users, roles, icons, domains, modules and
 * per-user module access, each a create/list/edit/delete set of actions that makes a helper object
 * per call and then renders a view, redirects to the matching list page, or returns JSON for
 * client-side scripts. Login puts the user's name, AdminID and a module permission list into
 * Session, and AddUser and Domain later read that AdminID back. Module updates and user-module
 * updates replace their links by first deleting every existing link and then saving each chosen
 * one. Shared *_Bind helpers fill ViewBag dropdown lists from the first table of a DataSet.
 */
using CRM_MVC.Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using JalnoNia.Filters;
using MvcMembershipProvider.Filters;
using System.Data;


namespace CRM_MVC.Controllers
{
    /// <summary>
    /// The filter attribute is set on the class, so it applies to every action below, including the
    /// anonymous login actions.
    /// </summary>
    [InitializeSimpleMembership]
    public class AccountController : Controller
    {
        #region Login Page
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Renders the empty sign-in form; AllowAnonymous keeps it reachable before any forms
        /// authentication cookie exists.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult Login()
        {

            return View();
        }
        /// <summary>
        /// Signs a user in only after three checks pass: the credential check, a positive AdminID
        /// looked up by user name, and an IsActive value of exactly "Y". Only then are the session
        /// values and the auth cookie set and the user sent to Home. Every other path shows the
        /// form again with the same generic error, so the response never tells which check failed.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public ActionResult Login(Login login)
        {

            if (ModelState.IsValid)
            {
                checkuser checkuser = new checkuser();

                bool loginAuthentication = checkuser.checkUserDetails(login);

                // Both lookups run before the credential result is examined, so they run even for
                // a failed login.
                string Admin_ID = GetUserID_By_UserName(login.UserName);
                string IsActive = GetIsActive_By_UserName(login.UserName);

                if (loginAuthentication)
                {
                    // Example: an ID string of "12" passes; "0" becomes 0 and takes the else
                    // branch with the error message.
                    if (Convert.ToInt32(Admin_ID) > 0)
                    {
                        // An inactive account, or any value other than the exact string "Y", skips
                        // this block and falls through to the shared error below.
                        if (IsActive == "Y")
                        {
                            // The permission list is loaded once here and kept in Session under
                            // MenuMaster for the later requests of this session.
                            List<UserModules> userModules = checkuser.LoadPagePermissions(Convert.ToInt32(Admin_ID));
                            Session["MenuMaster"] = userModules;

                            Session["Name"] = login.UserName;
                            // AdminID is stored as the string the lookup returned; AddUser and
                            // Domain turn it back into a number with Convert.ToInt32.
                            Session["AdminID"] = Admin_ID;
                            // Passing false makes the forms authentication cookie non-persistent,
                            // so it is not kept after the browser session ends.
                            FormsAuthentication.SetAuthCookie(login.UserName, false);
                            return RedirectToAction("Index", "Home");
                        }
                    }
                    else
                    {
                        ModelState.AddModelError("", "UserName or Password is incorrect");
                        return View(login);
                    }
                }
                // Reached when the credential check fails or when the account is not active.
                ModelState.AddModelError("", "UserName or Password is incorrect");
            }
            // Also reached when model validation fails, so the form shows the posted values again
            // with their validation messages.
            return View(login);
        }

        /// <summary>
        /// SignOut removes the forms authentication cookie and Session.Abandon drops MenuMaster,
        /// Name and AdminID before the user is sent back to the login page.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult LogOff()
        {
            FormsAuthentication.SignOut();
            Session.Abandon();
            return RedirectToAction("Login", "Account");
        }
        #endregion
        #region User Master
        [Authorize]
        [MyExceptionHandler]
        public ActionResult AddUser()
        {
            return View();
        }
        /// <summary>
        /// Creates a user from the posted AdminLogin and passes the AdminID held in this session
        /// with it. A positive returned user ID redirects to the list; a non-positive ID or invalid
        /// model state renders an empty form.
        /// </summary>
        [HttpPost]
        [Authorize]
        [MyExceptionHandler]
        [ValidateAntiForgeryToken]
        public ActionResult AddUser(AdminLogin admin)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    AddNewUser insert = new AddNewUser();
                    // Session values are objects; Convert.ToInt32 turns a missing AdminID (null)
                    // into 0 instead of throwing.
                    var AdminID = Session["AdminID"];
                    int userid = insert.AddNewUserReg(admin, Convert.ToInt32(AdminID));
                    if (userid > 0)
                    {
                        return RedirectToAction("ViewUser", "Account");
                    }

                }
                return View();
            }
            catch
            {
                // Any exception from the insert keeps the posted values on the form and adds one
                // model-level error.
                ModelState.AddModelError("", "User could not be added");
                return View(admin);
            }

        }

        /// <summary>
        /// Builds an ExpandoObject so the view can read the user list through the dynamic property
        /// adminLogin.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult ViewUser()
        {
            dynamic model = new ExpandoObject();

            AddNewUser user = new AddNewUser();
            model.adminLogin = user.GetUser();
            return View(model);
        }
        /// <summary>
        /// GetEditUser already takes the ID, and Find narrows its list again to the first entry
        /// with a matching AdminID, giving null when none matches.
        /// </summary>
        public ActionResult EditUser(int AdminID)
        {
            AddNewUser user = new AddNewUser();
            var editUser = user.GetEditUser(AdminID).Find(u => u.AdminID == AdminID);
            return View(editUser);
        }

        /// <summary>
        /// Saves the edited user; a true result redirects to the list, while false or an exception
        /// renders the view without a model.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult EditUser(AdminLogin admin)
        {
            try
            {
                AddNewUser user = new AddNewUser();
                var response = user.UpdateUser(admin);
                if (response)
                {
                    return RedirectToAction("ViewUser", "Account");
                }
                return View();
            }
            catch
            {
                return View();
            }

        }
        /// <summary>
        /// Answers a script call with a JSON status object; an exception returns the view result
        /// instead.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteUserMaster(int AdminID)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    AddNewUser delete = new AddNewUser();
                    delete.DeleteUserMaster(AdminID);
                }
                return Json(new { status = true, Message = "Deleted successfully" }, JsonRequestBehavior.AllowGet);
            }
            catch
            {
                return View();
            }
        }
        #endregion
        #region Role
        [Authorize]
        [MyExceptionHandler]
        public ActionResult AddRoles()
        {
            return View();

        }
        /// <summary>
        /// Inserts a role. A positive new RoleID redirects to ViewRoles; every other outcome,
        /// including an exception, renders the empty form.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult AddRoles(BD_Roles roles)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    RoleInsert insert = new RoleInsert();
                    int roleId = insert.AddNewRole(roles);
                    if (roleId > 0)
                    {
                        return RedirectToAction("ViewRoles", "Account");
                    }
                }
                return View();
            }
            catch
            {
                return View();
            }
        }
        /// <summary>
        /// Follows the ExpandoObject pattern of ViewUser and exposes the role list as bd_Roles.
        /// </summary>
        public ActionResult ViewRoles()
        {
            dynamic model = new ExpandoObject();

            RoleInsert role = new RoleInsert();

            model.bd_Roles = role.GetRoles();

            return View(model);
        }
        /// <summary>
        /// As in EditUser, Find picks the first returned role whose RoleID matches, or null.
        /// </summary>
        public ActionResult EditRoles(int RoleID)
        {
            RoleInsert role = new RoleInsert();
            var editRole = role.GetEditRole(RoleID).Find(r => r.RoleID == RoleID);
            return View(editRole);
        }

        /// <summary>
        /// Updates a role only when model state is valid, and redirects only when UpdateRole
        /// reports success.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult EditRoles(BD_Roles roles)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    RoleInsert role = new RoleInsert();
                    var success = role.UpdateRole(roles);
                    if (success)
                    {
                        return RedirectToAction("ViewRoles", "Account");
                    }
               
                }
                return View();
            }
            catch
            {
                return View();
            }
        }
        /// <summary>
        /// Deletes a role for a script caller and answers with a JSON status object.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRole(int RoleID)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    RoleInsert delete = new RoleInsert();
                    delete.DeleteRoles(RoleID);
                }
                return Json(new { status = true, Message = "Deleted successfully" }, JsonRequestBehavior.AllowGet);
            }
            catch
            {
                return View();
            }
        }
        #endregion
        #region Icon Master
        [Authorize]
        [MyExceptionHandler]
        public ActionResult AddIcon()
        {
            return View();
        }
        /// <summary>
        /// Adds an icon. A nonzero returned IconID stores a message in TempData, which lasts
        /// through the redirect to ViewIcon so the next request can read it.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult AddIcon(IconMaster master)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    IconmasterInsert insert = new IconmasterInsert();
                    int IconId = insert.AddNewIcon(master);
                    if (IconId != 0)
                    {
                        TempData["Message"] = "Icon added successfully";
                        return RedirectToAction("ViewIcon", "Account");
                    }
                }
                return View();
            }
            catch
            {
                return View();
            }
        }
        /// <summary>
        /// Exposes the icon list to the view as iconMasters.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult ViewIcon()
        {
            dynamic model = new ExpandoObject();

            IconmasterInsert icon = new IconmasterInsert();

            model.iconMasters = icon.GetIconMaster();

            return View(model);
        }
        /// <summary>
        /// Find keeps the first returned icon whose IconID matches, or null.
        /// </summary>
        public ActionResult EditIconMaster(int IconID)
        {
            IconmasterInsert icon = new IconmasterInsert();
            var editIcon = icon.GetEditIconMaster(IconID).Find(i => i.IconID == IconID);
            return View(editIcon);
        }

        /// <summary>
        /// The update runs only inside the validity check, but the redirect to ViewIcon happens
        /// either way.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult EditIconMaster(IconMaster master)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    IconmasterInsert icon = new IconmasterInsert();
                    icon.UpdateIconMaster(master);
                }
                return RedirectToAction("ViewIcon", "Account");
            }
            catch
            {
                return View();
            }
        }
        /// <summary>
        /// Deletes an icon for a script caller and replies with a JSON status object.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteIconMaster(int IconID)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    IconmasterInsert delete = new IconmasterInsert();
                    delete.DeleteIconMaster(IconID);
                }
                return Json(new { status = true, Message = "Deleted successfully" }, JsonRequestBehavior.AllowGet);
            }
            catch
            {
                return View();
            }
        }
        #endregion
        #region Domain
        [Authorize]
        [MyExceptionHandler]
        public ActionResult Domain()
        {
            return View();
        }

        /// <summary>
        /// Adds a domain together with the session's AdminID. A nonzero DomainID is stored as a
        /// string in Session under returnID, and a TempData message is set before the redirect to
        /// ViewDomain.
        /// </summary>
        [HttpPost]
        [Authorize]
        [MyExceptionHandler]
        [ValidateAntiForgeryToken]
        public ActionResult Domain(Domain domain)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    userType userType = new userType();
                    var Admin_Id = Session["AdminID"];
                    int DomainId = userType.AddDomain(domain, Convert.ToInt32(Admin_Id));
                    if (DomainId != 0)
                    {
                        Session["returnID"] = DomainId.ToString();
                        TempData["Message"] = "Domain added successfully";
                        return RedirectToAction("ViewDomain", "Account");
                    }

                }
                return View();
            }
            catch
            {
                return View();
            }

        }
        /// <summary>
        /// Exposes the domain list to the view as DomainViews.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult ViewDomain()
        {
            dynamic model = new ExpandoObject();

            userType userType = new userType();

            model.DomainViews = userType.GetDomainViews();

            return View(model);
        }
        /// <summary>
        /// Find keeps the first returned domain whose DomainID matches, or null.
        /// </summary>
        public ActionResult EditDomain(int DomainID)
        {
            userType userType = new userType();
            var editDomain = userType.GetEditDomain(DomainID).Find(d => d.DomainID == DomainID);

            return View(editDomain);
        }

        /// <summary>
        /// Redirects to ViewDomain after the update, and also when model state is invalid, in which
        /// case no update is made.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult EditDomain(Domain master)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    userType userType = new userType();
                    userType.UpdateDomain(master);
                }
                return RedirectToAction("ViewDomain", "Account");
            }
            catch
            {
                return View();
            }
        }
        /// <summary>
        /// Deletes a domain for a script caller and replies with a JSON status object.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteDomain(int DomainID)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    userType userType = new userType();
                    userType.DeleteDomain(DomainID);
                }
                return Json(new { status = true, Message = "Deleted successfully" }, JsonRequestBehavior.AllowGet);
            }
            catch
            {
                return View();
            }
        }
        #endregion
        #region Modules
        /// <summary>
        /// Fills ViewBag.DomainID and ViewBag.IconID for the dropdowns, then builds the role list
        /// from the Title and RoleID columns of the first table and attaches it to a new module
        /// model.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult AddModules()
        {
            Domain_Bind();
            Icon_Bind();



            Rolelist rolelist = new Rolelist();
            DataSet ds = rolelist.Get_Roles();
            List<RoleModel> roles = new List<RoleModel>();
            // Each row becomes one RoleModel, named by Title; Convert.ToInt32 needs a numeric
            // RoleID value.
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                roles.Add(new RoleModel { RoleName = r["Title"].ToString(), RoleID = Convert.ToInt32(r["RoleID"]) });
            }



            BD_Modules bd_Modules = new BD_Modules();
            bd_Modules.roles = roles;
            return View(bd_Modules);
        }
        /// <summary>
        /// Inserts the module and then links it to each checked role. The dropdown helpers run
        /// first because they fill ViewBag, but the action always ends with a redirect to
        /// ViewModules, also when model state is invalid.
        /// </summary>
        [HttpPost]
        [Authorize]
        [MyExceptionHandler]
        [ValidateAntiForgeryToken]
        public ActionResult AddModules(BD_Modules modules)
        {
            Domain_Bind();
            Icon_Bind();
            userType userType = new userType();
            if (ModelState.IsValid)
            {

                int ModuleId = userType.AddModules(modules);
                // One SiteRoleModules object is reused for every role: ModuleID is set once and
                // only RoleID changes on each pass.
                SiteRoleModules item = new SiteRoleModules();
                item.ModuleID = ModuleId;
                // A null role list is replaced with an empty one, which gives an empty ID string.
                // Example: roles 3 and 7 checked and role 5 unchecked give "3,7".
                string ids = selectRepeaterItems(modules.roles ?? new List<RoleModel>());
                if (ModuleId != 0)
                {
                    // RemoveEmptyEntries makes an empty ID string yield no values, so a module
                    // saved with no checked roles gets no role links.
                    string[] values = ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string d in values)
                    {
                        item.RoleID = Convert.ToInt32(d);
                        if (item.AddSiteRoleModules())
                        {


                        }



                    }
                }
            }
            return RedirectToAction("ViewModules", "Account");
        }
        /// <summary>
        /// Renders the list page without passing any data to it.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult ViewModules()
        {
            return View();
        }
        /// <summary>
        /// Returns every module together with a flat list of role names, so the client can match
        /// roles to modules by ModuleID. It calls GetSiteRoleModulesViews once per module, so the
        /// number of lookups grows with the module count.
        /// </summary>
        [HttpPost]
        public ActionResult ViewModulesDetails()
        {
            userType user = new userType();

            List<ViewRoleModules> list = user.GetRoleModulesViews();
            List<ViewRoleModules> moduleRoles;
            List<ViewRoleModules> myitems = new List<ViewRoleModules>();

            foreach (ViewRoleModules item in list)
            {
                moduleRoles = user.GetSiteRoleModulesViews(item.ModuleID);
                foreach (ViewRoleModules role in moduleRoles)
                {
                    // Only RoleName and ModuleID are copied; the other fields of these JSON items
                    // keep their default values.
                    myitems.Add(new ViewRoleModules { RoleName = role.RoleName, ModuleID = role.ModuleID });
                }
            }
            // The anonymous object serializes to JSON with properties named list and myitems.
            var result = new { list, myitems };
            return Json(result, JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Loads one module for editing and sets its dropdowns to preselect the module's current
        /// domain and icon.
        /// </summary>
        public ActionResult EditModules(int id)
        {
            // EditDomain_Bind sets ViewBag.DomainID, but the SelectList assigned below replaces
            // it, so the view gets the preselected list.
            EditDomain_Bind();

            userType user = new userType();
            // Find returns the first entry whose ModuleID equals id, or null.
            var module = user.GetEditRoleModulesViews(id).Find(m => m.ModuleID == id);
            int DomainID = module.DomainID;
            AccountContext domainContext = new AccountContext();
            // First throws InvalidOperationException when no domain has this DomainID.
            string selectedDomain = domainContext.domain.Where(sub => sub.DomainID == DomainID).Select(sub => sub.DomainID.ToString()).First();
            ViewBag.DomainID = new SelectList(domainContext.domain, "DomainID", "DomainName", selectedDomain);


            // A second context is opened for the icon lookup, and First again needs a matching
            // IconID.
            AccountContext iconContext = new AccountContext();
            int iconID = module.IconID;
            string selectedIcon = iconContext.iconMaster.Where(sub => sub.IconID == iconID).Select(sub => sub.IconID.ToString()).First();

            ViewBag.IconID = new SelectList(iconContext.iconMaster, "IconID", "IconName", selectedIcon);

            return View(module);
        }
        /// <summary>
        /// Replaces a module and its role links: all existing site-role links for ModuleID are
        /// deleted first, then the module fields are updated, then one link is saved per RoleID. A
        /// null RoleID list becomes empty, which leaves the module with no new links; the JSON
        /// reply is fixed text.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateModules(int ModuleID, int DomainID, int ParentModuleID, int IconID, string ModuleName,
            string Url, string Status, List<int> RoleID)
        {
            #region Delete Site Role Modules
            userType delete = new userType();
            delete.deleteSiteRoleModules(ModuleID);
            #endregion Delete Site Role Modules
            BD_Modules module = new BD_Modules();
            module.UpdateModules(ModuleID, DomainID, ParentModuleID, IconID, ModuleName,
            Url, Status);
            UpdateRepeaterSiteRoleModulesItems(ModuleID, RoleID ?? new List<int>());

            return Json(new { status = true, Message = "Added successfully" }, JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Saves one site-role link per entry, with a new userType for each; an empty list saves
        /// nothing.
        /// </summary>
        [NonAction]
        public void UpdateRepeaterSiteRoleModulesItems(int ModuleID, List<int> RoleID)
        {

            for (int i = 0; i < RoleID.Count; i++)
            {
                int roleID = RoleID[i];
                userType userTypes = new userType();
                userTypes.SaveSiteRoleModule(ModuleID, roleID);
            }

        }




        /// <summary>
        /// Deletes a module for a script caller and replies with a JSON status object.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteModule(int ModuleID)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    userType delete = new userType();
                    delete.DeleteModule(ModuleID);
                }
                return Json(new { status = true, Message = "updated successfully" }, JsonRequestBehavior.AllowGet);
            }
            catch
            {
                return View();
            }
        }
        #endregion
        #region UserModules
        /// <summary>
        /// Fills ViewBag.AdminID and ViewBag.RoleID with user and role dropdown items before
        /// rendering.
        /// </summary>
        [Authorize]
        [MyExceptionHandler]
        public ActionResult UserModules()
        {
            Admin_Bind();
            Role_Bind();
            return View();
        }
        /// <summary>
        /// Replaces a user's module access. The module links for AdminID are deleted, then one link
        /// per ModuleID is saved under the single RoleID. Example: AdminID 4, RoleID 2 and ModuleID
        /// [1, 6] save (4, 2, 1) and then (4, 2, 6). A null ModuleID list saves nothing after the
        /// delete.
        /// </summary>
        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public ActionResult CreateUserModules(int AdminID, int RoleID, List<int> ModuleID)
        {
            try
            {
                if (ModelState.IsValid)
                {

                    UserModulesBind usermodel = new UserModulesBind();
                    usermodel.deleteUserModules(AdminID);

                    SaveRepeaterUserRolesItems(AdminID, RoleID, ModuleID ?? new List<int>());


                }

                return Json(new { status = true, Message = "Added successfully" }, JsonRequestBehavior.AllowGet);
            }

            catch (Exception)
            {

                return View();
            }

        }
        /// <summary>
        /// Saves one user-module link per entry, in list order, each through its own
        /// UserModulesBind instance.
        /// </summary>
        [NonAction]
        public void SaveRepeaterUserRolesItems(int AdminID, int RoleID, List<int> ModuleID)
        {

            for (int i = 0; i < ModuleID.Count; i++)
            {
                int moduleID = ModuleID[i];
                UserModulesBind usermodules = new UserModulesBind();
                usermodules.SaveUserModule(AdminID, RoleID, moduleID);
            }

        }
        /// <summary>
        /// Returns the module list from GetRoleModulesViews as JSON, allowing GET requests.
        /// </summary>
        public ActionResult BindViewModuleAccess()
        {
            UserModulesBind modules = new UserModulesBind();

            List<BD_Modules> moduleslist = modules.GetRoleModulesViews();
            return Json(moduleslist, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns as JSON the module list that GetModulesViews gives for the AdminID.
        /// </summary>
        public ActionResult BindViewModule(int AdminID)
        {
            UserModulesBind modules = new UserModulesBind();

            List<BD_Modules> list = modules.GetModulesViews(AdminID);
            return Json(list, JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Builds the same role list as AddModules and returns it inside an object with a roles
        /// property.
        /// </summary>
        public ActionResult EditRoleModules_Bind()
        {
            Rolelist rolelist = new Rolelist();
            DataSet ds = rolelist.Get_Roles();
            List<RoleModel> roles = new List<RoleModel>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                roles.Add(new RoleModel { RoleName = r["Title"].ToString(), RoleID = Convert.ToInt32(r["RoleID"]) });
            }

            var result = new { roles };
            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Returns the roles that GetModules_Roles gives for one module, inside a roles property.
        /// </summary>
        [HttpPost]
        public ActionResult BindEditRoleModules(int ModuleID)
        {
            Rolelist rolelist = new Rolelist();
            List<RoleModel> roles = rolelist.GetModules_Roles(ModuleID);

            var result = new { roles };

            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Joins the RoleIDs of checked items with commas, in list order. Example: items 3
        /// (checked), 5 (unchecked) and 7 (checked) build "3,7," and become "3,7"; with no checked
        /// item the result is an empty string.
        /// </summary>
        public static string selectRepeaterItems(List<RoleModel> role)
        {
            //Retrieve all of the selected items as a comma-delimited list
            string s = string.Empty;

            foreach (RoleModel item in role)
            {
                if (item.IsChecked)
                    s += (item.RoleID + ",");

            }
            //Remove the trailing comma
            if (s != "")
            {
                s = s.Remove(s.Length - 1, 1);

                return s;
            }
            else
                return "";

        }

        /// <summary>
        /// Returns JSON with the count when CheckUserNameAvailability gives a nonzero count for the
        /// name; a zero count falls through to the view result.
        /// </summary>
        [HttpPost]
        public ActionResult CheckUserNameAvailability(string UserName)
        {

            checkusername check = new checkusername();
            int count = check.CheckUserNameAvailability(UserName);
            if (count != 0)
            {

                var result = new { count };
                return Json(result);
            }


            return View();
        }

        #endregion
        /// <summary>
        /// Turns the first table into SelectListItems, with DomainName as text and DomainID as
        /// value, and stores them in ViewBag.DomainID for the dropdown.
        /// </summary>
        public void Domain_Bind()
        {
            DomainBind domain = new DomainBind();
            DataSet ds = domain.Domain_Bind();
            List<SelectListItem> domains = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                domains.Add(new SelectListItem { Text = r["DomainName"].ToString(), Value = r["DomainID"].ToString() });
            }
            ViewBag.DomainID = domains;
        }

        /// <summary>
        /// Builds the same list as Domain_Bind; EditModules calls it and then overwrites
        /// ViewBag.DomainID with a preselected SelectList.
        /// </summary>
        public void EditDomain_Bind()
        {
            DomainBind domain = new DomainBind();
            DataSet ds = domain.Domain_Bind();
            List<SelectListItem> domains = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                domains.Add(new SelectListItem { Text = r["DomainName"].ToString(), Value = r["DomainID"].ToString() });
            }
            ViewBag.DomainID = domains;
        }
        /// <summary>
        /// Returns parent module choices for the given domain and current parent as JSON, with the
        /// Submodule1 column as text and ParentModuleID as value.
        /// </summary>
        public JsonResult EditParentModule_Bind(string DomainID,string ParentModuleID)
        {
            DomainBind domain = new DomainBind();
            DataSet ds = domain.EditParentModule_Bind(DomainID, ParentModuleID);
            List<SelectListItem> parentModules = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                parentModules.Add(new SelectListItem { Text = r["Submodule1"].ToString(), Value = r["ParentModuleID"].ToString() });
            }
            return Json(parentModules, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the modules of a domain as JSON choices, with ModuleName as text and ModuleID as
        /// value; DomainID is passed on as the raw string.
        /// </summary>
        public JsonResult ParentModule_Bind(string DomainID)
        {
            ParentModule parent = new ParentModule();
            DataSet ds = parent.ParentModule_Bind(DomainID);
            List<SelectListItem> parentModules = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                parentModules.Add(new SelectListItem { Text = r["ModuleName"].ToString(), Value = r["ModuleID"].ToString() });
            }
            return Json(parentModules, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Stores icon choices in ViewBag.IconID, with IconName as text and IconID as value; the
        /// rows come from ParentModule.Get_Icon.
        /// </summary>
        public void Icon_Bind()
        {
            ParentModule parent = new ParentModule();
            DataSet ds = parent.Get_Icon();
            List<SelectListItem> icons = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                icons.Add(new SelectListItem { Text = r["IconName"].ToString(), Value = r["IconID"].ToString() });
            }
            ViewBag.IconID = icons;
        }

        /// <summary>
        /// Stores user choices in ViewBag.AdminID, with UserName as text and AdminID as value.
        /// </summary>
        public void Admin_Bind()
        {
            AdminBind adminbind = new AdminBind();
            DataSet ds = adminbind.Admin_Bind();
            List<SelectListItem> admins = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                admins.Add(new SelectListItem { Text = r["UserName"].ToString(), Value = r["AdminID"].ToString() });
            }
            ViewBag.AdminID = admins;
        }


        /// <summary>
        /// Stores role choices in ViewBag.RoleID, with Title as text and RoleID as value.
        /// </summary>
        public void Role_Bind()
        {
            RoleBind role = new RoleBind();
            DataSet ds = role.Role_Bind();
            List<SelectListItem> roles = new List<SelectListItem>();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                roles.Add(new SelectListItem { Text = r["Title"].ToString(), Value = r["RoleID"].ToString() });
            }
            ViewBag.RoleID = roles;
        }



        /// <summary>
        /// NonAction keeps these public wrappers from being reached as URLs; each makes a new
        /// checkuser and returns its string result unchanged.
        /// </summary>
        [NonAction]
        public string GetUserID_By_UserName(string UserName)
        {
            checkuser checkuser = new checkuser();
            return checkuser.GetUserID_By_UserName(UserName);
        }

        /// <summary>
        /// Returns the IsActive string that Login compares with "Y".
        /// </summary>
        [NonAction]
        public string GetIsActive_By_UserName(string UserName)
        {
            checkuser checkuser = new checkuser();
            return checkuser.GetIsActive_By_UserName(UserName);
        }
    }


}
