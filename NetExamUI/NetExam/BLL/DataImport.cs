/*
 * Loads rows from an .xls file and inserts them into a database table. ImportFromExcel turns the
 * first sheet into a DataTable of trimmed text, and getGroupIdByName maps a group name to its id.
 * ExecuteImport inserts only rows whose key is new and fills SchoolId when the file has none.
 * DlgImport calls them in that order, and the one-argument overload targets student records by
 * StudentId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Lorririx.API.Common;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 从Excel(.xls)导入考生
    /// </summary>
    public class DataImport
    {
        /// <summary>
        /// 读取第一个工作表，首行为列名，单元格按显示的文本读出，各行为未修改状态；失败返回null
        /// </summary>
        public DataTable ImportFromExcel(string xlsPath)
        {
            try
            {
                using (FileStream fs = File.OpenRead(xlsPath))
                {
                    HSSFWorkbook book = new HSSFWorkbook(fs);
                    ISheet sheet = book.GetSheetAt(0);
                    // The evaluator makes formula cells come out as their computed, formatted
                    // result rather than the formula text.
                    IFormulaEvaluator eval = new HSSFFormulaEvaluator(book);
                    NPOI.SS.UserModel.DataFormatter fmt = new NPOI.SS.UserModel.DataFormatter();
                    DataTable tbl = new DataTable(sheet.SheetName);

                    IRow head = sheet.GetRow(sheet.FirstRowNum);
                    // LastCellNum is one past the last cell index, so every header cell becomes a
                    // column.
                    for (int c = 0; c < head.LastCellNum; c++)
                        tbl.Columns.Add(fmt.FormatCellValue(head.GetCell(c), eval).Trim());

                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        // Rows never written in the sheet come back null and are skipped.
                        if (row == null) continue;
                        DataRow r = tbl.NewRow();
                        // Only as many cells as there are header columns are read, so data to the
                        // right of the header is ignored.
                        for (int c = 0; c < tbl.Columns.Count; c++)
                            r[c] = fmt.FormatCellValue(row.GetCell(c), eval).Trim();
                        tbl.Rows.Add(r);
                    }
                    // All rows are marked unchanged, so the table reads as freshly loaded data.
                    tbl.AcceptChanges();
                    return tbl;
                }
            }
            catch
            {
                // Any failure, such as a missing file, a file that is not .xls or a sheet without
                // a header row, gives null instead of an exception.
                return null;
            }
        }

        /// <summary>
        /// 组别名称换成组别代码，没有该组时为空
        /// </summary>
        public string getGroupIdByName(DataTable stdntGroup, string groupName)
        {
            foreach (DataRow r in stdntGroup.Rows)
            {
                // The stored name is trimmed but groupName is not, and the match is
                // case-sensitive; the first matching row wins.
                if (r["GroupName"].ToString().Trim() == groupName)
                    return r["GroupId"].ToString();
            }
            return "";
        }

        /// <summary>
        /// 把考生行插入Stdnt_BaseInfo
        /// </summary>
        public int ExecuteImport(DataTable rows)
        {
            return ExecuteImport(rows, "Stdnt_BaseInfo", "StudentId");
        }

        /// <summary>
        /// 插入tableName：只取目标表有的列，关键列为空或已存在的行跳过；返回插入的行数
        /// </summary>
        public int ExecuteImport(DataTable rows, string tableName, string keyColumn)
        {
            // The first query returns no rows and serves only to get the target's columns; the
            // second loads every existing key.
            DataSet ds = DbHandler.ExecuteQuery(new string[] { "select * from " + tableName + " where 1=0", "select " + keyColumn + " from " + tableName },
                new string[] { "Schema", "Keys" });
            DataTable target = ds.Tables["Schema"];
            HashSet<string> keys = new HashSet<string>();
            // Keys are trimmed on both sides, so " 1001" in the file matches "1001" in the table.
            foreach (DataRow r in ds.Tables["Keys"].Rows) keys.Add(r[0].ToString().Trim());

            List<string> cols = new List<string>();
            foreach (DataColumn c in rows.Columns)
                if (target.Columns.Contains(c.ColumnName)) cols.Add(target.Columns[c.ColumnName].ColumnName);
            // 表格里没有的学校代码取本考点的
            bool school = target.Columns.Contains("SchoolId") && !rows.Columns.Contains("SchoolId");
            List<string> names = new List<string>(cols);
            if (school) names.Add("SchoolId");
            string sql = "insert into " + tableName + "(" + string.Join(",", names) + ") values(@" + string.Join(",@", names) + ")";

            int count = 0;
            foreach (DataRow r in rows.Rows)
            {
                string key = r[keyColumn].ToString().Trim();
                // keys.Add fails for a key already in the table or seen earlier in this file. With
                // two rows keyed 1001, only the first is inserted.
                if (key == "" || !keys.Add(key)) continue;
                List<SerialParameter> ps = new List<SerialParameter>();
                foreach (string c in cols) ps.Add(new SerialParameter("@" + c, r[c].ToString().Trim()));
                if (school) ps.Add(new SerialParameter("@SchoolId", SysEnv.ProdID));
                // The count is the sum of what ExecCommand returns for each insert.
                count += DbHandler.ExecCommand(sql, ps.ToArray());
            }
            return count;
        }
    }
}
