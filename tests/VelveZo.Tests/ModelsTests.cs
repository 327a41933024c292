/*
 * Checks the model types with xUnit facts: AddWithCheck on a SortedList, how SurveyFolder and
 * Structure build folder names from their parts, and when a connectedUser counts as valid.
 */
using System.Collections.Generic;
using VelveZo.Models;
using Xunit;

namespace VelveZo.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void AddWithCheck_adds_a_new_key_and_leaves_an_existing_one_alone()
        {
            var list = new SortedList<string, int>();

            // The first add returns true; a second add under the same key returns false and the
            // stored 1 stays.
            Assert.True(list.AddWithCheck("a", 1));
            Assert.False(list.AddWithCheck("a", 2));
            Assert.Equal(1, list["a"]);
        }

        [Fact]
        public void Folder_names_are_built_as_the_workers_create_and_the_loaders_parse_them()
        {
            var survey = new SurveyFolder { folderprefix = "301", foldermain = "-Survey", foldersuffix = "_ACME" };
            Assert.Equal("301-Survey_ACME", survey.folderName);

            var added = new Structure { allowdelete = true, structType = structureTypes.Bridge, folderprefix = "SFN_", selStructurTypeIndex = 0 };
            // Setting the index to 2 after creation switches the type to Wall, and with
            // allowdelete true the name then starts with "WALL_" in place of the given "SFN_".
            added.selStructurTypeIndex = 2;
            added.strnumber = "0012";
            added.foldersuffix = "A";
            Assert.Equal(structureTypes.Wall, added.structType);
            Assert.Equal("WALL_0012A", added.folderName);
            // structnum is strnumber read as a number, "0012" giving 12, and text that is not a
            // number, "x1", gives 0.
            Assert.Equal(12, added.structnum);
            added.strnumber = "x1";
            Assert.Equal(0, added.structnum);

            // A structure read from disk keeps the prefix as it was found.
            var loaded = new Structure { folderprefix = "cfn_", structType = structureTypes.Culvert, strnumber = "7", selStructurTypeIndex = 1 };
            // Unlike the added structure, allowdelete is left at its default here.
            Assert.Equal("cfn_7", loaded.folderName);
        }

        [Fact]
        public void A_connected_user_is_valid_only_with_a_well_formed_email()
        {
            Assert.True(new connectedUser { email = "pm@agency.example" }.valid);
            Assert.False(new connectedUser { email = "" }.valid);
            Assert.False(new connectedUser { email = "pm at agency" }.valid);
            // Only a bare address passes; a display name around it, no at-sign, or an empty string
            // makes the user invalid.
            Assert.False(new connectedUser { email = "PM <pm@agency.example>" }.valid);
        }
    }
}
