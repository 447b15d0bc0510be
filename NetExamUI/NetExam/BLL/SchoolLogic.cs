/*
 * Reads and writes school, student, system parameter and exam data by building SQL text and
 * passing it to DbHandler, either as single statements or as arrays of statements. User values go
 * through SqlText, SqlNumber or SqlInList before they are spliced into a statement: text has its
 * single quotes doubled, ids are reparsed as integers, and id lists are rebuilt item by item.
 * Query methods return a DataSet or DataTable with named tables, and write methods return either
 * whether DbHandler reported affected rows or that count. Other methods clear table contents,
 * reset the exam page folder, or add columns to older databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// Each member has an explicit integer value, so the numbers stay fixed even if the members are
    /// reordered.
    /// </summary>
    public enum VersoinType
    {
        ExamSite = 0,
        ExamCenter = 1,
        Full = 2,
    }

    public class SchoolLogic
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, turning
        /// it's into it''s. A null value returns null, which string.Format writes as nothing, so
        /// the literal becomes ''.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Parses the id as a long with invariant culture and writes it back, so only digits and an
        /// optional sign reach the SQL. NumberStyles.Integer allows surrounding spaces and a sign:
        /// " 42" gives "42" and "-7" stays "-7". Input such as "4a", an empty string or null fails
        /// TryParse and throws ArgumentException.
        /// </summary>
        private static string SqlNumber(string value)
        {
            long n;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                throw new ArgumentException("Invalid id: " + value);
            return n.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rebuilds a comma-separated id list for an SQL in clause. Each part is trimmed, then
        /// written either as a bare number or as a re-escaped quoted string.
        /// </summary>
        private static string SqlInList(string ids)
        {
            List<string> items = new List<string>();
            foreach (string part in ids.Split(','))
            {
                string item = part.Trim();
                // A part wrapped in quotes is unwrapped and its doubled quotes are undone, and
                // then it is quoted again through SqlText. A part made only of digits is written
                // bare. Any other part, including an empty one from ",,", is quoted. Example: "12,
                // 'A''B', x" gives 12,'A''B','x'.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                else if (item.Length > 0 && item.All(c => c >= '0' && c <= '9'))
                {
                    items.Add(item);
                    continue;
                }
                items.Add("'" + SqlText(item) + "'");
            }
            return string.Join(",", items);
        }

        public static DataSet InitializeLoad()
        {
            // Loads users with their role and group names, the school base records, and all system
            // parameters in a single call.
            string[] sqls = new string[]{
                "select a.*,b.RoleName,c.GroupName from Sys_User as a left join Sys_Role as b on a.Role = b.RoleId left join Stdnt_Group as c on a.GroupId = c.GroupId",
                "select Id,schoolId,schoolName,Executer,Address,Telephone from Schl_Baseinfo",
                "select * from Sys_Param"
            };

            // Holds one table name per query, in the same order as sqls.
            string[] tables = new string[] { 
                "Sys_User",
                "Schl_Baseinfo",
                "Sys_Param"
            };

            return DbHandler.ExecuteQuery(sqls,tables);
        }

        public static SchoolEntity getSchoolEntity()
        {
            SchoolEntity school = new SchoolEntity();

            string sql = "select * from Schl_Baseinfo";

            DataSet ds = DbHandler.ExecuteQuery(sql,"Schl_Baseinfo");

            // Only the first row is read. If the query returns no rows, the entity keeps its
            // default field values. A DBNull field becomes an empty string through ToString.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                school.ID = ds.Tables[0].Rows[0]["id"].ToString();
                school.SchoolId = ds.Tables[0].Rows[0]["schoolid"].ToString();
                school.SchoolName = ds.Tables[0].Rows[0]["schoolName"].ToString();
                school.Executer = ds.Tables[0].Rows[0]["Executer"].ToString();
                school.Address = ds.Tables[0].Rows[0]["Address"].ToString();
                school.Phone = ds.Tables[0].Rows[0]["Telephone"].ToString();
                // Reads the port column, which the column list in InitializeLoad does not include.
                school.Port = ds.Tables[0].Rows[0]["port"].ToString();
            }

            return school;
        }

        public static DataSet ReadSchoolInfo()
        {
            string sql = "select * from Schl_Baseinfo";

            DataSet ds = DbHandler.ExecuteQuery(sql, "Schl_Baseinfo");
            return ds;
        }

        public static DataSet ReadZoneTreeData(string zoneCode)
        {
            string pre = zoneCode.TrimEnd('0');

            string[] sqls = new string[]
            {
                "select * from Code_Zone",
                "select a.*,b.StdntCount from Schl_BaseInfo a left join (select SchoolId, count(*) as StdntCount from Stdnt_BaseInfo group by SchoolId) as  b on a.SchoolId = b.SchoolId"
            };

            string[] tabs = new string[]
            {
                "Code_Zone",
                "Schl_BaseInfo"
            };

            DataSet ds = DbHandler.ExecuteQuery(sqls,tabs);
            return ds;
        }

        public static DataSet getUnitInfo(string zoneCode)
        {
            // Matches ZoneCode exactly. It does not match by prefix the way ReadSchoolStudentCount
            // does.
            string sql = string.Format("select a.*,b.StdntCount from Schl_BaseInfo a left join (select SchoolId, count(*) as StdntCount from Stdnt_BaseInfo group by SchoolId) as  b on a.SchoolId = b.SchoolId where a.ZoneCode = '{0}'", SqlText(zoneCode));

            DataSet ds = DbHandler.ExecuteQuery(sql, "Schl_BaseInfo");
            return ds;
        }

        public static DataSet getStudentInfo(string schoolId)
        {
            string sql = string.Format("select SchoolId,StudentId,Name,Sex,Photo from Stdnt_BaseInfo where SchoolId = '{0}' order by StudentId asc", SqlText(schoolId));

            DataSet ds = DbHandler.ExecuteQuery(sql, "Schl_BaseInfo");
            return ds;
        }

        public static DataSet getSchoolStudentInfo(string schoolId)
        {
            // Both queries are filtered by the same school id.
            string[] sqls ={
                string.Format("select a.*,b.StdntCount from Schl_BaseInfo a left join (select SchoolId, count(*) as StdntCount from Stdnt_BaseInfo group by SchoolId) as  b on a.SchoolId = b.SchoolId where a.SchoolId = '{0}'", SqlText(schoolId)),
                string.Format("select SchoolId,StudentId,Name,Sex,Photo from Stdnt_BaseInfo where SchoolId = '{0}' order by StudentId asc", SqlText(schoolId))
            };

            string[] tabs = new string[]{
                "Schl_BaseInfo",
                "Stdnt_BaseInfo"
            };

            DataSet ds = DbHandler.ExecuteQuery(sqls,tabs);
            return ds;
        }

        public static DataSet ReadSchoolStudentCount(string zoneCode)
        {
            // Trailing zeros are stripped to get a zone prefix for the like patterns below, so
            // "320100" becomes "3201" and matches every code that starts with 3201. An all-zero
            // code leaves an empty prefix, and like '%' then matches every row. A null zoneCode
            // throws before any query runs.
            string pre = SqlText(zoneCode.TrimEnd('0'));

            string[] sqls = new string[]
            {
                "select * from Code_Zone where DM like '" + pre + "%'",
                "select SchoolId,SchoolName from Schl_BaseInfo where ZoneCode like '" + pre + "%'",
                "select b.SchoolId,b.SchoolName,count(j.StudentId) as StudentCount from (Stdnt_BaseInfo j inner join Schl_Baseinfo b on j.SchoolId=b.SchoolId) group by b.SchoolId,b.SchoolName  order by b.SchoolId asc"
            };

            string[] tabs = new string[]
            {   
                "Code_Zone",
                "Schl_BaseInfo",
                "Stdnt_BaseInfo"
            };
            DataSet ds = DbHandler.ExecuteQuery(sqls,tabs);
            return ds;
        }

        /// <summary>
        /// 增加(修改)单位信息
        /// </summary>
        /// <param name="se"></param>
        /// <returns></returns>
        public static bool updateSchoolInfo(SchoolEntity se)
        {
            string sql;

            // A null or empty ID means the school is not stored yet, so it is inserted. Otherwise
            // the row is updated.
            if (se.ID == null || se.ID == "")
            {
                sql = string.Format("insert into Schl_Baseinfo(schoolId,schoolName,ZoneCode,Executer,address,telephone,AuditFlag) values('{0}','{1}','{2}','{3}','{4}','{5}',{6})", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag);
            }
            else
            {
                // The update finds the row by schoolId, so this method cannot change a school's
                // schoolId. AuditFlag is written without quotes, as its ToString text.
                sql = string.Format("update Schl_Baseinfo set schoolName='{1}',ZoneCode = '{2}',Executer='{3}',address='{4}',telephone = '{5}',AuditFlag = {6} where schoolId = '{0}'", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag);
            }

            int val = DbHandler.ExecCommand(sql);

            return val > 0;
        }

        public static bool setSchoolInfo(SchoolEntity se)
        {
            string[] sql = new string[3];

            if (se.ID == null || se.ID == "")
            {
                sql[0] = string.Format("insert into Schl_Baseinfo(schoolId,schoolName,ZoneCode,Executer,address,telephone,AuditFlag) values('{0}','{1}','{2}','{3}','{4}','{5}',{6})", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag);
            }
            else
            {
                // This update finds the row by its numeric id, so schoolId itself can be changed.
                // SqlNumber throws if ID is not an integer.
                sql[0] = string.Format("update Schl_Baseinfo set schoolId = '{0}',schoolName='{1}',ZoneCode = '{2}',Executer='{3}',address='{4}',telephone = '{5}',AuditFlag = {6} where id = {7}", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag,SqlNumber(se.ID));
            }
            // Neither sql[1] nor sql[2] has a where clause, so every row in Stdnt_BaseInfo and
            // Rslt_List gets the new SchoolId.
            sql[1] = string.Format("update Stdnt_BaseInfo set SchoolId = '{0}' ", SqlText(se.SchoolId));
            sql[2] = string.Format("update Rslt_List set SchoolId = '{0}' ", SqlText(se.SchoolId));

            // The result is true when DbHandler reports a count above zero for the batch.
            int val = DbHandler.ExecCommand(sql);

            return val > 0;
        }

        public static bool setCenterInfo(SchoolEntity se)
        {
            string sql;

            if (se.ID == null || se.ID == "")
            {
                sql = string.Format("insert into Schl_Baseinfo(schoolId,schoolName,ZoneCode,Executer,address,telephone,AuditFlag) values('{0}','{1}','{2}','{3}','{4}','{5}',{6})", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag);
            }
            else
            {
                // This does the same insert or update as setSchoolInfo, but student and result
                // rows keep their SchoolId.
                sql = string.Format("update Schl_Baseinfo set schoolId = '{0}',schoolName='{1}',ZoneCode = '{2}',Executer='{3}',address='{4}',telephone = '{5}',AuditFlag = {6} where id = {7}", SqlText(se.SchoolId), SqlText(se.SchoolName), SqlText(se.ZoneCode), SqlText(se.Executer), SqlText(se.Address), SqlText(se.Phone), se.AuditFlag, SqlNumber(se.ID));
            }

            int val = DbHandler.ExecCommand(sql);

            return val > 0;
        }

        public static bool setPort(SchoolEntity school)
        {
            string sql;
            // Only a null ID leads to the insert. An empty ID goes to the update, where SqlNumber
            // throws ArgumentException.
            if (school.ID == null)
            {
                // The inserted row sets only port, so the other columns take their database
                // defaults.
                sql = string.Format("insert into Schl_Baseinfo(port) values('{0}')", SqlText(school.Port));
            }
            else
            {
                sql = string.Format("update Schl_Baseinfo set port = '{0}' where id = {1}", SqlText(school.Port), SqlNumber(school.ID));
            }

            int val = DbHandler.ExecCommand(sql);
            return val > 0 ? true : false;
        }

        public static void EmptyPaper(string path)
        {
            try
            {
                // The folder is deleted first so that CreateDirectory leaves an empty ExamPage
                // folder. Any exception is swallowed, so a failed call may leave the folder
                // missing or only partly emptied.
                FileSystemHelper.DelTree(path + "\\ExamPage");
                Directory.CreateDirectory(path + "\\ExamPage");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化 单位信息，学生信息，考试信息，卷库信息，计时，考场，考时，成绩，微机组等信息
        /// </summary>
        public static void DataInitialize()
        {
            // Deletes rows from 13 tables, leaving the tables themselves in place. Sys_User,
            // Sys_Param, Store_List and Code_Zone are not in this list and keep their rows.
            string[] sqls = new string[]{
                "delete from Schl_BaseInfo",
                "delete from Schl_Msg",
                "delete from Stdnt_BaseInfo",
                "delete from Stdnt_ExamInfo",
                "delete from Exam_List",
                "delete from Mode_List",
                "delete from Mode_Param",
                "delete from Paper_List",
                "delete from Paper_Questions",
                "delete from Rslt_List",
                "delete from Stdnt_Group",
                "delete from Schl_Place",
                "delete from Exam_Time"
            };
            DbHandler.ExecCommand(sqls);
        }

        public static void EmptyData(bool delSchl, bool delStudent, bool delResult,bool delMode,bool delExamInfo,bool delExamTime)
        {
            string sql;
            string[] sqls;
            // Each flag works on its own, and any mix may be passed. Both delExamInfo and
            // delExamTime clear Exam_Time.
            if(delSchl)
            {
                sql = "delete from Schl_BaseInfo";
                DbHandler.ExecCommand(sql); 
            }
            if(delResult)
            {
                // Deleting results also sets IsJudge back to '0' on every Stdnt_ExamInfo row. This
                // runs before the delStudent block, which may then delete those rows.
                sqls = new string[]
                {
                    "delete from Rslt_List",
                    "update Stdnt_ExamInfo set IsJudge='0'"
                };
                DbHandler.ExecCommand(sqls);
            }
            if (delExamInfo)
            {
                sqls = new string[]
                {
                   "delete from Exam_Time",
                   "delete from Exam_List",
                };
                DbHandler.ExecCommand(sqls);
            }
            if (delMode)
            {
                sqls = new string[]
                {
                    "delete from Paper_Questions",
                    "delete from Paper_List",
                    "delete from Mode_List"
                };
                DbHandler.ExecCommand(sqls);
            }
            if (delStudent)
            {
                sqls = new string[]
                {
                    "delete from Stdnt_BaseInfo",
                    "delete from Stdnt_ExamInfo"
                };
                DbHandler.ExecCommand(sqls);
           }
            if (delExamTime)
            {
                sql = "delete from Exam_Time";
                DbHandler.ExecCommand(sql);
            }
        }

        /// <summary>
        /// 获取题库列表--删除专用
        /// </summary>
        /// <returns></returns>
        public static DataTable ReadStoreListEnableDel()
        {
            // Store '1' is left out, so it is never offered for deletion.
            string sql = "select storeId,storeName from  Store_List where storeId <> '1'";
            DataSet ds = DbHandler.ExecuteQuery(sql, "Store_List");

            // Returns null when the query gives no table. Callers must check for null before using
            // the result.
            if (ds != null && ds.Tables.Count > 0) return ds.Tables[0];
            return null;
        }

        public static bool DeleteSchool(string SchoolIds)
        {
            // SchoolIds is a comma-separated list. For example, "3,'A01'" becomes in (3,'A01'),
            // and both the schools and their students with those ids are deleted.
            string inList = SqlInList(SchoolIds);
            string[] sqls ={
                "delete from Schl_BaseInfo where SchoolId in (" + inList + ")",
                "delete from Stdnt_BaseInfo where SchoolId in (" + inList + ")"
            };
            int val = DbHandler.ExecCommand(sqls);

            return val > 0;
        }

        public static DataTable getSysParam()
        {
            string sql = "select * from Sys_Param";
            DataSet ds = DbHandler.ExecuteQuery(sql, "Sys_Param");

            if (ds != null && ds.Tables.Count > 0) return ds.Tables[0];

            return null;
        }

        public static string getSysParamValue(string paramName)
        {
            string sql = string.Format("select ParaValue from Sys_Param where ParaName = '{0}'", SqlText(paramName));
            // Returns whatever DbHandler.ExecuteScalar yields for the first matching ParaValue.
            string val = DbHandler.ExecuteScalar(sql);
            return val;
        }

        public static int SaveSysParam(List<MyListItem> lst)
        {
            List<string> sqls = new List<string>();

            foreach (MyListItem item in lst)
            {
                // An empty Parent marks a new parameter, which is inserted. Any other Parent, null
                // included, updates an existing ParaName.
                if (item.Parent == "")
                {
                    sqls.Add("insert into Sys_Param(ParaName,ParaValue) values('" + SqlText(item.TextField) + "','" + SqlText(item.ValueField) + "')");
                }
                else
                {
                    sqls.Add("update Sys_Param set ParaValue = '" + SqlText(item.ValueField) + "' where ParaName = '" + SqlText(item.TextField) + "'");
                }
            }
            // Returns the count DbHandler reports for the whole batch.
            return DbHandler.ExecCommand(sqls.ToArray());
        }

        /// <summary>
        /// 在线报考功能开放
        /// </summary>
        /// <returns>是否成功 -- -1 表示失败；0 -- 没影响的行数</returns>
        public static int OpenRegistFlag()
        {
            // Returns 0 if no RegistOpenFlag row exists, because the update does not create one.
            // Returns -1 if the command throws.
            string sql = "update Sys_Param  set ParaValue = '1'  where ParaName = 'RegistOpenFlag'";
            try
            {
                return DbHandler.ExecCommand(sql);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 在线报考功能关闭
        /// </summary>
        /// <returns></returns>
        public static int CloseRegistFlag()
        {
            // Mirrors OpenRegistFlag with the value '0'. It returns 0 when the RegistOpenFlag row
            // is absent and -1 if the command throws.
            string sql = "update Sys_Param  set ParaValue = '0'  where ParaName = 'RegistOpenFlag'";
            try
            {
                return DbHandler.ExecCommand(sql);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 数据库升级
        /// </summary>
        public static void DatabaseUpgrade()
        {
            string[] sqls = new string[]{
                "alter table stdnt_baseinfo add CardId varchar(18)" ,
                "alter table Paper_List add FilePath varchar(255)",
                "alter table Exam_List add RetryTimes int",
                "alter table Exam_List add Range varchar(200)",
                "alter table Store_List add column Flag int",
                "alter table Stdnt_ExamInfo drop column RetryTimes",
                "alter table rslt_list add column LoginTime varchar(20)",
                "alter table Rslt_List add column UseTime int",
                "alter table sys_user add GroupId varchar(20)"
            };
            // Each alter runs on its own so that one failing, such as a column that already
            // exists, does not stop the others.
            foreach (string s in sqls)
            {
                try { DbHandler.ExecCommand(s); }
                catch { }
            }
        }
    }
}
