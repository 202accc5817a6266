using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DotNet.Office.Win;

namespace JALREVAN.Common
{
    /// <summary>
    /// The officer list imported from Excel for Push Write Frequency: which officer's data goes to
    /// which recorder.
    /// </summary>
    public class PersonalParameterManager
    {
        private static readonly PersonalParameterManager instance = new PersonalParameterManager();

        public static PersonalParameterManager Instance
        {
            get { return instance; }
        }

        private PersonalParameterManager()
        {
            PersonalParameterList = new List<PersonalParameterModel>();
        }

        /// <summary>
        /// The officers of the last file read, in sheet order.
        /// </summary>
        public List<PersonalParameterModel> PersonalParameterList { get; private set; }

        /// <summary>
        /// Reads the officers from the first sheet of an .xls or .xlsx file. The first row is the
        /// header; each later row holds, column by column: serial number, user number, user name,
        /// group code, group name, title, level, PoC user name, PoC password, PoC domain, DEM user
        /// name, DEM password, DEM domain. Rows without a serial number are skipped. On success the
        /// list is replaced; when the file can't be read or holds no officer, false is returned
        /// and the list stays as it was.
        /// </summary>
        public bool ReadPersonalParameterFromExcel(string filePath)
        {
            try
            {
                DataTable table = string.Equals(Path.GetExtension(filePath), ".xls", StringComparison.OrdinalIgnoreCase)
                    ? NpoiExcelExportHelper.ExcelToTableForXLS(filePath)
                    : NpoiExcelExportHelper.ExcelToTableForXLSX(filePath);

                var list = new List<PersonalParameterModel>();
                foreach (DataRow row in table.Rows)
                {
                    string sn = Cell(row, 0);
                    if (sn.Length == 0)
                    {
                        continue;
                    }
                    list.Add(new PersonalParameterModel
                    {
                        Index = list.Count + 1,
                        SerialNumber = sn,
                        UserNumber = Cell(row, 1),
                        UserName = Cell(row, 2),
                        GroupCode = Cell(row, 3),
                        GroupName = Cell(row, 4),
                        Title = Cell(row, 5),
                        Level = Cell(row, 6),
                        PocUserName = Cell(row, 7),
                        PocUserPassword = Cell(row, 8),
                        PocDomain = Cell(row, 9),
                        DEMUserName = Cell(row, 10),
                        DEMUserPassword = Cell(row, 11),
                        DEMDomain = Cell(row, 12),
                    });
                }
                if (list.Count == 0)
                {
                    LogHelper.Warn(string.Format("No officer in {0}", filePath));
                    return false;
                }
                PersonalParameterList = list;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("Reading officers from {0} failed: {1}", filePath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// The officer for the recorder with this serial number, or null.
        /// </summary>
        public PersonalParameterModel Get(string sn)
        {
            return PersonalParameterList.FirstOrDefault(p => string.Equals(p.SerialNumber, sn, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The officers any of whose serial number, user number, user name, group code, group name,
        /// title or level contains the text (case ignored); all of them for an empty text.
        /// </summary>
        public List<PersonalParameterModel> SearchBy(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return PersonalParameterList.ToList();
            }
            text = text.Trim();
            return PersonalParameterList.Where(p =>
                new[] { p.SerialNumber, p.UserNumber, p.UserName, p.GroupCode, p.GroupName, p.Title, p.Level }
                    .Any(v => v != null && v.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        private static string Cell(DataRow row, int column)
        {
            return column < row.Table.Columns.Count ? row[column].ToString().Trim() : string.Empty;
        }
    }
}
