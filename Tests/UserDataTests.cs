/*
 * Checks the User store: a later value replaces an earlier one under the same key, null is kept as
 * null, and missing keys read as an empty string or 0. A file that cannot be read is deleted and
 * reads as empty.
 */
using System.IO;
using UserData;
using Xunit;

namespace GameTests
{
    public class UserDataTests
    {
        [Fact]
        public void ValuesAreKeptInTheUserFile()
        {
            User.SetValue("name", "Vodan");
            User.SetValue("nothing", null);
            User.SetNumericValue("Level9_Score", 1234);
            User.SetValue("name", "Odin");

            Assert.True(File.Exists(TestEnvironment.UserDataFile));
            Assert.Equal("Odin", User.GetValue("name"));
            Assert.Null(User.GetValue("nothing"));
            Assert.Equal(1234, User.GetNumericValue("Level9_Score"));
            Assert.Equal(string.Empty, User.GetValue("missing"));
            Assert.Equal(0, User.GetNumericValue("missing"));
        }

        [Fact]
        public void ADamagedFileIsDropped()
        {
            // A negative count, then a count with no entries behind it.
            foreach (var damaged in new[] { new byte[] { 255, 255, 255, 255 }, new byte[] { 3, 0, 0, 0 } })
            {
                // Each damaged file is read and then deleted, so the next pass writes a fresh
                // file.
                File.WriteAllBytes(TestEnvironment.UserDataFile, damaged);
                Assert.Equal(string.Empty, User.GetValue("name"));
                Assert.False(File.Exists(TestEnvironment.UserDataFile));
            }
        }
    }
}
