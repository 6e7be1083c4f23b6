/*
 * Checks that the last-visit IP and location stored with a user appear on its edit page and
 * survive a save of that page, that GetLocation fills Latitude and Longitude from a GeoIP XML
 * answer, and that the attendance and account index pages open only after sign-in. Each test makes
 * its own Site, which carries the sign-in from one call to the next within that test.
 */
using System;
using TormeVik.Database_Access_Layer;
using Xunit;

namespace CRM_MVC.Tests
{
    /// <summary>The location recorded with users (GeoIp stand-in), GetLocation, and the plain pages.</summary>
    public class GeoAndPageTests
    {
        /// <summary>
        /// Read once for the class; setting GEOIP_URL sends GetGeoLocation to another server,
        /// otherwise a local default is used.
        /// </summary>
        static readonly string GeoIpUrl = Environment.GetEnvironmentVariable("GEOIP_URL") ?? "http://127.0.0.1:8090";

        [Fact]
        public void AddingAndEditingAUserRecordIpAndCity()
        {
            var site = new Site();
            site.SignIn();
            string name = Site.Unique("geo");
            int id = Site.IdOf(site.AddUser(name), name, "AdminID");
            string edit = site.Get("/Account/EditUser?AdminID=" + id);
            // The IP and city were recorded when AddUser created the account, so they are checked
            // before any edit.
            Assert.Contains("<span id=\"LastVisitIP\">203.0.113.10</span>", edit);
            Assert.Contains("<span id=\"LastVisitLocation\">Pune</span>", edit);

            site.Submit("/Account/EditUser?AdminID=" + id, "/Account/EditUser", "AdminID", id.ToString(), "UserName", name, "FirstName", "Geo", "EmployeeCode", "E2",
                "DOB", "1990-01-01", "Gender", "M", "DOJ", "2020-01-01", "IsAdmin", "N", "IsActive", "Y");
            edit = site.Get("/Account/EditUser?AdminID=" + id);
            Assert.Contains("value=\"Geo\"", edit);
            // The edit form posted above sends no location field, so the location must be kept by
            // the save rather than taken from the form.
            Assert.Contains("<span id=\"LastVisitLocation\">Pune</span>", edit);
        }

        [Fact]
        public void GetGeoLocationGivesLatitudeAndLongitude()
        {
            var location = new GetLocation();
            location.GetGeoLocation(GeoIpUrl + "/xml/203.0.113.10");
            Assert.Equal("18.5204", location.Latitude);
            Assert.Equal("73.8567", location.Longitude);

            // A second lookup on the same object must replace both values, signs included, rather
            // than keep the first answer.
            location.GetGeoLocation(GeoIpUrl + "/xml/198.51.100.7");
            Assert.Equal("-34.6037", location.Latitude);
            Assert.Equal("-58.3816", location.Longitude);
        }

        [Fact]
        public void AttendancePagesAndAccountIndexOpen()
        {
            var site = new Site();
            site.Get("/Attendance/ViewAttendance");
            // Without a sign-in the request ends on the login page, which LastUrl reports once the
            // redirect is followed.
            Assert.Equal("/Account/Login", site.LastUrl);
            site.SignIn();
            Assert.Contains("<h2>View Attendance</h2>", site.Get("/Attendance/ViewAttendance"));
            Assert.Contains("<h2>Attendance</h2>", site.Get("/Attendance/Index"));
            Assert.Contains("<h2>Add Attendance</h2>", site.Get("/Attendance/AddAttendance"));
            Assert.Contains("<h2>Account</h2>", site.Get("/Account/Index"));
        }
    }
}
