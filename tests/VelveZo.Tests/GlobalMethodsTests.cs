/*
 * Checks the GlobalMethods helpers with xUnit facts: naming of district and county folders,
 * case-insensitive removal of duplicate connected users, and reading the custom configuration
 * folder from a setup file. The configuration test builds a throwaway temp folder and deletes it
 * in a finally block, so every run starts from nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelveZo.Globals;
using VelveZo.Models;
using Xunit;

namespace VelveZo.Tests
{
    public class GlobalMethodsTests
    {
        [Fact]
        public void formatDistrict_names_the_district_folder_of_a_PID()
        {
            // "13" maps to the statewide folder rather than to a numbered district.
            Assert.Equal("_Statewide", GlobalMethods.formatDistrict("13"));
            // A single-digit district is zero-padded to two digits, so "5" gives "District 05",
            // while "12" keeps both digits.
            Assert.Equal("District 05", GlobalMethods.formatDistrict("5"));
            Assert.Equal("District 12", GlobalMethods.formatDistrict("12"));
        }

        [Fact]
        public void formatCounty_turns_district_wide_names_into_their_folder_and_keeps_counties()
        {
            // A district-wide name becomes an underscore folder with a two-digit number, "District
            // 1" giving "_D01"; any other name, such as a county, comes back as given.
            Assert.Equal("_D01", GlobalMethods.formatCounty("District 1"));
            Assert.Equal("_D12", GlobalMethods.formatCounty("District 12"));
            Assert.Equal("Adams", GlobalMethods.formatCounty("Adams"));
        }

        [Fact]
        public void RemoveDuplicateUsers_keeps_the_first_user_of_each_email_whatever_its_case()
        {
            // The second entry differs from the first only in letter case, so it counts as a
            // duplicate.
            var users = new List<connectedUser>
            {
                new connectedUser { email = "pm@agency.example", role = connectedRoles.ProjectManager },
                new connectedUser { email = "PM@Agency.Example", role = connectedRoles.Contributor },
                new connectedUser { email = "designer@agency.example", role = connectedRoles.Contributor },
            };

            var result = users.RemoveDuplicateUsers();

            Assert.Equal(new[] { "pm@agency.example", "designer@agency.example" }, result.ConvertAll(u => u.email));
            // The surviving entry keeps the first user's role, so the earlier entry wins over the
            // later one.
            Assert.Equal(connectedRoles.ProjectManager, result[0].role);
        }

        [Fact]
        public void getCustomConfigPath_takes_the_last_uncommented_existing_folder_with_a_trailing_backslash()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string commented = Directory.CreateDirectory(Path.Combine(dir, "commented")).FullName;
            string custom = Directory.CreateDirectory(Path.Combine(dir, "custom")).FullName;
            string setup = Path.Combine(dir, "ConfigurationSetup.cfg");
            // Of the three candidate lines, the first is commented out and the last names a folder
            // never created, so only the middle line should count, although it is not the last in
            // the file.
            File.WriteAllLines(setup, new[]
            {
                "# _USTN_CUSTOM_CONFIGURATION = " + commented,
                "_USTN_CUSTOM_CONFIGURATION = " + custom,
                "_USTN_CUSTOM_CONFIGURATION = " + Path.Combine(dir, "missing"),
            });
            try
            {
                Assert.Equal(custom + @"\", GlobalMethods.getCustomConfigPath(setup));
                // A setup file that does not exist yields an empty string.
                Assert.Equal("", GlobalMethods.getCustomConfigPath(Path.Combine(dir, "none.cfg")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
