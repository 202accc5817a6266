/*
 * Tests the officer list read from Excel, the user form's validation rules and the password-change
 * form's confirmation rule. WriteOfficerSheet builds a workbook in the temp folder in either .xls
 * or .xlsx format, and the Excel tests pass its path to PersonalParameterManager.Instance. That
 * manager is one shared instance, so each reading test loads its own sheet before asserting. The
 * unreadable-file test relies on a good read earlier in the same test.
 */
using System;
using System.IO;
using System.Linq;
using JALREVAN.Common;
using JALREVAN.Common.Models.RecorderData;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BWC.Tests.Common
{
    public class CommonTests
    {
        /// <summary>
        /// Writes a header row and three data rows to a new workbook, saves it under a new GUID
        /// name so no two calls share a file, and returns the path.
        /// </summary>
        private static string WriteOfficerSheet(string extension)
        {
            // HSSF writes the binary .xls format and XSSF writes .xlsx, so any extension other
            // than .xls gets .xlsx content.
            IWorkbook workbook = extension == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Officers");
            // The first data row stores its user number as a number cell and stops after Level.
            // The second row has an empty serial number. The third row fills every column through
            // the DEM domain.
            object[][] rows =
            {
                new object[] { "SN", "User No", "Name", "Group Code", "Group", "Title", "Level", "PoC User", "PoC Pwd", "PoC Domain", "DEM User", "DEM Pwd", "DEM Domain" },
                new object[] { "SN001", 1001d, "Alice", "G1", "Group A", "Officer", "1" },
                new object[] { "", "9", "No recorder" },
                new object[] { "SN002", "002", "Bob", "G2", "Group B", "Sergeant", "2", "bob.poc", "p1", "poc.example", "bob.dem", "d1", "dem.example" },
            };
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // Doubles become numeric cells and everything else is cast to string, so any
                    // other type in the table would throw InvalidCastException.
                    if (rows[r][c] is double number)
                    {
                        row.CreateCell(c).SetCellValue(number);
                    }
                    else
                    {
                        row.CreateCell(c).SetCellValue((string)rows[r][c]);
                    }
                }
            }
            string file = Path.Combine(Path.GetTempPath(), "bwc-officers-" + Guid.NewGuid().ToString("N") + extension);
            // The stream is closed before the path is returned, so the reader can open a complete
            // file.
            using (var stream = File.Create(file))
            {
                workbook.Write(stream);
            }
            return file;
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void OfficersReadFromExcelThenFoundBySerialAndSearch(string extension)
        {
            var manager = PersonalParameterManager.Instance;
            Assert.True(manager.ReadPersonalParameterFromExcel(WriteOfficerSheet(extension)));

            // The row with an empty serial number is not listed, which leaves only SN001 and
            // SN002.
            Assert.Equal(new[] { "SN001", "SN002" }, manager.PersonalParameterList.Select(p => p.SerialNumber));
            // The numeric cell 1001 is read back as the text 1001, with no decimal part.
            Assert.Equal("1001", manager.Get("SN001").UserNumber);
            PersonalParameterModel bob = manager.Get("SN002");
            Assert.Equal(2, bob.Index);
            // The text cell 002 keeps its leading zero.
            Assert.Equal(new[] { "002", "Bob", "G2", "Group B", "Sergeant", "2" }, new[] { bob.UserNumber, bob.UserName, bob.GroupCode, bob.GroupName, bob.Title, bob.Level });
            Assert.Equal(new[] { "bob.poc", "p1", "poc.example", "bob.dem", "d1", "dem.example" }, new[] { bob.PocUserName, bob.PocUserPassword, bob.PocDomain, bob.DEMUserName, bob.DEMUserPassword, bob.DEMDomain });
            Assert.Null(manager.Get("SN003"));

            // The lowercase query finds the entry whose group is Group B, so the search ignores
            // case.
            Assert.Equal(new[] { "SN002" }, manager.SearchBy("group b").Select(p => p.SerialNumber));
            // An empty query returns every listed officer, which is two here.
            Assert.Equal(2, manager.SearchBy("").Count);
        }

        [Fact]
        public void UnreadableOfficerFileKeepsTheListRead()
        {
            var manager = PersonalParameterManager.Instance;
            Assert.True(manager.ReadPersonalParameterFromExcel(WriteOfficerSheet(".xlsx")));
            string broken = Path.Combine(Path.GetTempPath(), "bwc-broken-" + Guid.NewGuid().ToString("N") + ".xlsx");
            File.WriteAllText(broken, "not a workbook");

            // A file that will not open as a workbook makes the read return false. The list loaded
            // just before stays in place and is not cleared.
            Assert.False(manager.ReadPersonalParameterFromExcel(broken));
            Assert.NotNull(manager.Get("SN002"));
        }

        [Fact]
        public void UserValidationRules()
        {
            // This user, with an eight-character WLAN password, passes validation.
            var user = new UserModel { UserName = "Alice", UserNo = "1001", WLANName = "BWC", WLANPassword = "12345678" };
            Assert.True(user.Validate());

            // A user number of only whitespace counts as missing, and the indexer then returns a
            // message for UserNo.
            user.UserNo = " ";
            Assert.False(user.Validate());
            Assert.NotEmpty(user["UserNo"]);
            user.UserNo = "1001";

            // Seven characters is too short, but an empty WLAN password is accepted.
            user.WLANPassword = "1234567";
            Assert.False(user.Validate());
            Assert.NotEmpty(user["WLANPassword"]);
            user.WLANPassword = "";
            Assert.True(user.Validate());

            // A 65-character user name fails validation, yet the indexer returns an empty message
            // for UnitName.
            user.UserName = new string('a', 65);
            Assert.False(user.Validate());
            Assert.Empty(user["UnitName"]);
        }

        [Fact]
        public void PasswordConfirmationMustMatch()
        {
            // The new password and its confirmation differ, so the error is reported on
            // AffirmPassword.
            var password = new ModifyPasswordModel { UserName = "Admin", OldPassword = "old", NewPassword = "new1", AffirmPassword = "new2" };
            Assert.False(password.Validate());
            Assert.NotEmpty(password["AffirmPassword"]);

            // ClearError empties the messages that the indexer returns.
            password.ClearError();
            Assert.Empty(password["AffirmPassword"]);

            password.AffirmPassword = "new1";
            Assert.True(password.Validate());
            // Emptying both passwords makes them match, but validation still fails because the new
            // password is then empty.
            password.NewPassword = password.AffirmPassword = "";
            Assert.False(password.Validate());
            Assert.NotEmpty(password["NewPassword"]);
        }
    }
}
