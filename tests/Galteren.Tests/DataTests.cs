/*
 * Checks FileHelper's encrypted files, Visit's defaults and date handling, and
 * GalterenUser.Validate directly, without starting the phone. The class joins the "app" collection
 * because it sets the same GALTEREN_DATA variable that AppTest sets. Every test here shares one
 * temp folder, created once for the class.
 */
using Galteren.DataEntities;
using Galteren.Utility;
using Xunit;

namespace Galteren.Tests
{
    [Collection("app")]
    public class DataTests
    {
        static readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        public DataTests() => Environment.SetEnvironmentVariable("GALTEREN_DATA", Dir);

        [Fact]
        public void CryptoFilesRoundTripAndACorruptOneIsDropped()
        {
            FileHelper.CryptoPersist(new List<string> { "a", "b" }, "list");
            Assert.Equal(new[] { "a", "b" }, FileHelper.CryptoRetrieveOrNull<List<string>>("list"));
            // The stored file must not contain the quoted string, so the list is not written as
            // plain JSON text.
            Assert.DoesNotContain("\"a\"", File.ReadAllText(Path.Combine(Dir, "list")));

            // A file that is not in the encrypted format makes retrieval return null, and the file
            // is deleted.
            File.WriteAllText(Path.Combine(Dir, "list"), "not encrypted");
            Assert.Null(FileHelper.CryptoRetrieveOrNull<List<string>>("list"));
            Assert.False(File.Exists(Path.Combine(Dir, "list")));
        }

        [Fact]
        public void VisitInProgressStaysIncomplete()
        {
            FileHelper.CryptoPersist(new Visit { Guid = "g1", ArrivalTime = "2018-06-20 09:00" }, "visit");
            var visit = FileHelper.CryptoRetrieveOrNull<Visit>("visit");
            Assert.Equal("", visit.DepartureTime);
            Assert.Equal("g1", visit.Guid);
            Assert.NotNull(visit.Vitals);
            Assert.Single(new Schedule { Visits = { visit } }.IncompleteVisits());
        }

        [Fact]
        public void VisitAcrossMidnightEndsNextDay()
        {
            // ToTime 0200 is earlier than FromTime 2200, so the end falls on 21 June instead of 20
            // June.
            new Visit { Date = "2018-06-20", FromTime = "2200", ToTime = "0200" }.GetDateTimes(out var from, out var to);
            Assert.Equal(new DateTime(2018, 6, 20, 22, 0, 0), from);
            Assert.Equal(new DateTime(2018, 6, 21, 2, 0, 0), to);
        }

        [Fact]
        public void UserValidation()
        {
            Assert.Equal("Please enter an IP.\nPlease enter a port.\nPlease enter a username.\nPlease enter a password.",
                GalterenUser.Validate("", "", "", ""));
            // Here the IP has three parts and the port is above 65535, while the username and
            // password are filled in.
            var wrong = GalterenUser.Validate("10.0.0", "70000", "u", "p");
            Assert.Equal(2, wrong.Split('\n').Length - 1);
            Assert.Equal("", GalterenUser.Validate("10.0.0.1", "5151", "u", "p"));
            // An IPv6 loopback address and port 1 both pass.
            Assert.Equal("", GalterenUser.Validate("::1", "1", "u", "p"));
        }
    }
}
