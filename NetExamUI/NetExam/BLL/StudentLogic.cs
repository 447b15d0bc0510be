/*
 * Builds SQL text for the student and group tables, runs it through DbHandler, and maps result
 * rows to StudentEntity objects. When SysEnv.UserGroup is non-empty, the read methods limit
 * results to that group. Otherwise they return every student, and each group list gets a blank
 * leading row. Quoted values pass through SqlText, which doubles single quotes, while photos
 * travel as a byte parameter. The get…Sql builders only return text, so callers can batch several
 * statements into one CommitSql call; Add, Update and the group methods run their SQL at once.
 */
using System;
using Lorririx.NetExam.BLL;
using System.Data;
using Lorririx.NetExam.UI;
using Lorririx.API.Common;
using System.IO;
using System.Drawing;


namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// Has only static members; the constructor has no state to set up.
    /// </summary>
    public class StudentLogic
    {
        public StudentLogic(){}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Null becomes an empty string. Otherwise each ' is doubled, so O'Neil becomes O''Neil
            // and stays inside the quoted SQL literal.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 考生基本信息实体对象工厂类
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static StudentEntity StudentEntityFactory(DataRow row)
        {
            StudentEntity student = new StudentEntity();

            student.考号 = row["StudentId"].ToString();
            // Only the name is trimmed; the other columns are copied as the row stores them.
            student.姓名 = row["Name"].ToString().Trim();
            student.性别 = row["Sex"].ToString();
            student.身份证号 = row["CardId"].ToString();
            // A blank GroupId falls back to the current SysEnv.UserGroup, which may itself be
            // empty.
            student.组别 = (row["GroupId"].ToString() == "") ? SysEnv.UserGroup : row["GroupId"].ToString();
            // 密码 is read from the ExamneeId column, the same column that getInsertSql and
            // getUpdateSql write 密码 back to.
            student.密码 = row["ExamneeId"].ToString();
            student.岗位 = row["Post"].ToString();
            student.人员类别 = row["Role"].ToString();
            student.OnlineState = row["OnlineState"].ToString();
            // SchoolId is never read from the row; it always takes SysEnv.ProdID.
            student.SchoolId = SysEnv.ProdID;

            return student;
        }
        /// <summary>
        /// 获取初始化数据集
        /// </summary>
        /// <returns></returns>
        public static DataSet getInitialData()
        {
            DataSet ds;
            string[] sqls = new string[2];
            // Table names pair with sqls by index, so the DataSet gets one Stdnt_Group table and
            // one Stdnt_BaseInfo table.
            string[] tbNames = { "Stdnt_Group", "Stdnt_BaseInfo" };
            // A non-empty UserGroup limits both queries to that group. The student query then uses
            // an inner join, so a student whose GroupId has no group row is left out.
            if (SysEnv.UserGroup != string.Empty)
            {
                sqls[0] = string.Format("select GroupId,GroupName,SchoolId from Stdnt_Group where GroupId = '{0}'",SqlText(SysEnv.UserGroup));
                sqls[1] = string.Format("select j.StudentId,j.SchoolId,j.Name,j.Sex,j.CardId,j.Post,j.Role,j.GroupId,b.GroupName,j.Photo,j.ExamneeId,j.OnlineState from (Stdnt_BaseInfo j inner join Stdnt_Group b on j.GroupId=b.GroupId) where j.GroupId = '{0}' order by j.StudentId asc", SqlText(SysEnv.UserGroup));
                ds = DbHandler.ExecuteQuery(sqls, tbNames);
            }
            else
            {
                sqls[0] = "select GroupId,GroupName,SchoolId from Stdnt_Group";
                // With no group filter, a left join keeps students whose GroupId matches no group,
                // and their GroupName comes back null.
                sqls[1] = "select j.StudentId,j.SchoolId,j.Name,j.Sex,j.CardId,j.Post,j.Role,j.GroupId,b.GroupName,j.Photo,j.ExamneeId,j.OnlineState from (Stdnt_BaseInfo j left join Stdnt_Group b on j.GroupId=b.GroupId) order by j.StudentId asc";
                ds = DbHandler.ExecuteQuery(sqls, tbNames);
                //在组别表里插一行空行
                DataRow selectAllRow = ds.Tables["Stdnt_Group"].NewRow();
                selectAllRow["GroupId"] = "";
                selectAllRow["GroupName"] = "";
                // Index 0 puts the blank GroupId/GroupName entry ahead of the real groups; its
                // SchoolId stays unset.
                ds.Tables["Stdnt_Group"].Rows.InsertAt(selectAllRow, 0);                
                // AcceptChanges marks the inserted row as unchanged, so a later GetChanges on this
                // DataSet does not report it as Added.
                ds.AcceptChanges();
            }
            return ds;
        }
        /// <summary>
        /// 获取小组列表结果集
        /// </summary>
        /// <returns></returns>
        public static DataSet getGroupList()
        {
            string sql = "";
            DataSet ds = null;
            // Uses the same group query and blank first row as getInitialData, but without the
            // student table.
            if (SysEnv.UserGroup != string.Empty)
            {
                sql = string.Format("select GroupId,GroupName,SchoolId from Stdnt_Group where GroupId = '{0}'", SqlText(SysEnv.UserGroup));
                ds = DbHandler.ExecuteQuery(sql,"Stdnt_Group");
            }
            else
            {
                sql = "select GroupId,GroupName,SchoolId from Stdnt_Group";
                ds = DbHandler.ExecuteQuery(sql, "Stdnt_Group");
                //在组别表里插一行空行
                DataRow selectAllRow = ds.Tables["Stdnt_Group"].NewRow();
                selectAllRow["GroupId"] = "";
                selectAllRow["GroupName"] = "";
                ds.Tables["Stdnt_Group"].Rows.InsertAt(selectAllRow, 0);                
                ds.AcceptChanges();
            }
            return ds;
        }

        /// <summary>
        /// 读取考生基本信息表
        /// </summary>
        /// <returns></returns>
        public static DataSet ReadStudents()
        {
            string sql;
            // Uses the same student query text as getInitialData, returned alone in a table named
            // Stdnt_BaseInfo.
            if (SysEnv.UserGroup != string.Empty) sql = string.Format("select j.StudentId,j.SchoolId,j.Name,j.Sex,j.CardId,j.Post,j.Role,j.GroupId,b.GroupName,j.Photo,j.ExamneeId,j.OnlineState from (Stdnt_BaseInfo j inner join Stdnt_Group b on j.GroupId=b.GroupId) where j.GroupId = '{0}' order by j.StudentId asc", SqlText(SysEnv.UserGroup));
            else sql = "select j.StudentId,j.SchoolId,j.Name,j.Sex,j.CardId,j.Post,j.Role,j.GroupId,b.GroupName,j.Photo,j.ExamneeId,j.OnlineState from (Stdnt_BaseInfo j left join Stdnt_Group b on j.GroupId=b.GroupId) order by j.StudentId asc";
            return DbHandler.ExecuteQuery(sql, "Stdnt_BaseInfo");
        }
        /// <summary>
        /// Throws before any insert when the 考号 already exists. The check and the insert run as two
        /// separate commands.
        /// </summary>
        public static void Add(StudentEntity student)
        {
                if (!StudentIsExist(student.考号))
                {
                    DbHandler.ExecCommand(getInsertSql(student));
                }
                else
                {
                    throw new Exception("考号重复！");
                }
        }
        
        public static string getInsertSql(StudentEntity student)
        {
            // Ten positional slots. The Format arguments below must follow this column order, with
            // 密码 going into ExamneeId and SchoolId taken from the entity.
            String insert_Sql = "insert into Stdnt_BaseInfo(StudentId,Name,Sex,CardId,GroupId,Post,Role,SchoolId,ExamneeId,OnlineState) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')";
            
            // Only 考号 is trimmed before escaping.
            return String.Format(insert_Sql, SqlText(student.考号.Trim()),
                SqlText(student.姓名), SqlText(student.性别), SqlText(student.身份证号), SqlText(student.组别),
                SqlText(student.岗位), SqlText(student.人员类别), SqlText(student.SchoolId), SqlText(student.密码), SqlText(student.OnlineState));
        }
        
        /// <summary>
        /// 更新对象
        /// </summary>
        /// <param name="student"></param>
        public static void Update(StudentEntity student)
        {
            // Unlike Add, this runs without a StudentIsExist check.
            DbHandler.ExecCommand(getUpdateSql(student));
        }

        public static string getUpdateSql(StudentEntity student)
        {
             // The row is found by OldId while StudentId is set to 考号, so one statement can change
             // a student's key. SchoolId is not written.
             string update_Sql = "update Stdnt_BaseInfo set StudentId = '{0}', Name='{1}',Sex='{2}',GroupId='{3}',Post = '{4}'," +
                      "Role = '{5}',ExamneeId = '{6}',OnlineState = '{7}',CardId='{8}' where StudentId='{9}'";
            return String.Format(update_Sql,SqlText(student.考号),
                SqlText(student.姓名), SqlText(student.性别), SqlText(student.组别),
                SqlText(student.岗位), SqlText(student.人员类别), SqlText(student.密码), SqlText(student.OnlineState), SqlText(student.身份证号), SqlText(student.OldId));
        }
        /// <summary>
        /// Passes the batch to DbHandler.ExecCommand and returns its count; DlgGroupSet treats a
        /// value above zero as success.
        /// </summary>
        public static int CommitSql(string[] sqls)
        {
            return DbHandler.ExecCommand(sqls);
        }

        /// <summary>
        /// 更新数据表学生照片
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="StudentID"></param>
        public static void UpdatePhoto(string FileName, string StudentID)
        {
            FileStream fs = File.OpenRead(FileName);
            // The buffer is sized to the file's length and filled by one Read call.
            byte[] MyData = new byte[fs.Length];
            fs.Read(MyData, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            // The image bytes go in as the @pic parameter rather than inside the SQL text.
            SerialParameter[] sp = { new SerialParameter("@pic", MyData) };
            string sql = "update Stdnt_BaseInfo set Photo=@pic where StudentId='" + SqlText(StudentID) + "'";
            DbHandler.ExecCommand(sql, sp);
        }

        public static Boolean UpdatePhoto(byte[] content, string StudentID)
        {
            SerialParameter[] sp = { new SerialParameter("@pic", content) };
            string sql = "update Stdnt_BaseInfo set Photo=@pic where StudentId='" + SqlText(StudentID) + "'";
            // True when at least one row was updated; false when no student has that StudentId.
            return DbHandler.ExecCommand(sql, sp)>0?true:false;
        }
        /// <summary>
        /// 删除学生
        /// </summary>
        /// <param name="strStudentID">StudentId条件以逗号结尾串</param>
        /// <returns></returns>
        public static Boolean DelStudentInfo(string strStudentID)
        {
            // strStudentID is placed into both IN clauses exactly as given, so the caller must
            // pass list text ready to use. Base info and exam records are deleted in the same
            // batch.
            string[] sql = {   "delete from Stdnt_BaseInfo where StudentId in ("+strStudentID+")", 
                                "delete from Stdnt_ExamInfo where StudentId in ("+strStudentID+")"};
            return DbHandler.ExecCommand(sql) > 0;
        }
        
        private static Boolean StudentIsExist(string strStudentID)
        {
            string sql = "select count(*) from Stdnt_BaseInfo where StudentId='" + SqlText(strStudentID) + "'";
            string result = DbHandler.ExecuteScalar(sql);
            // count(*) comes back as text. Func.ConvertToInt32 turns it into a number, and any
            // count above zero means the id is taken.
            return Func.ConvertToInt32(result) > 0;
        }

        /// <summary>
        /// 把学生加到某个组里
        /// </summary>
        /// <param name="GroupId"></param>
        /// <param name="StudentId"></param>
        public static void SetToGroup(string GroupId, string StudentId)
        {
            // Moves one student by overwriting its GroupId; whether the group exists is not
            // checked here.
            string sql = "update Stdnt_BaseInfo set GroupId = '" + SqlText(GroupId) + "' where StudentId='" + SqlText(StudentId) + "'";
            DbHandler.ExecCommand(sql);
        }
        /// <summary>
        /// 读取组别信息表
        /// </summary>
        /// <returns></returns>
        public static DataSet ReadGroupInfo()
        {
            // Returns all groups, with no UserGroup filter and no blank leading row; DlgGroupSet
            // binds to this result.
            string sql = "select GroupId,GroupName,SchoolId from Stdnt_Group";
            return DbHandler.ExecuteQuery(sql, "Stdnt_Group");
        }
        public static void AddGroup(string GroupId, string GroupName)
        {
                // Inserts only when neither the id nor the name is already used. Otherwise it
                // returns without any message.
                if (!GroupIdIsExist(GroupId, GroupName))
                {
                    DbHandler.ExecCommand(getInsertGroupSql(GroupId,GroupName));
                }
        }

       

        public static string getInsertGroupSql(string GroupId, string GroupName)
        {
            // SchoolId is left out, so the new row gets whatever the database assigns by default.
            return "insert into Stdnt_Group(GroupId,GroupName) values('" + SqlText(GroupId) + "','" + SqlText(GroupName) + "')";
        }
        /// <summary>
        /// 删除小组，同事把组内的考生的组别设为空
        /// </summary>
        /// <param name="GroupId"></param>
        public static void DelGroup(string GroupId)
        {
            // Deletes the group, then clears GroupId for its members in the same batch, so no
            // student keeps pointing at the removed group.
            string[] sqls = {   "delete from Stdnt_Group where GroupId='" + SqlText(GroupId) + "'", 
                                "update Stdnt_BaseInfo set GroupId='' where GroupId='"+SqlText(GroupId)+"'"};
            DbHandler.ExecCommand(sqls);
        }
        /// <summary>
        /// 更改组
        /// </summary>
        /// <param name="oldGroupId"></param>
        /// <param name="newGroupId"></param>
        /// <param name="GroupName"></param>
        public static void UpdateGroup(string oldGroupId, string newGroupId, string GroupName)
        {
            // Counts other groups (those whose GroupId differs from oldGroupId) that already hold
            // newGroupId or GroupName. For example, renaming A to B while a group B exists gives
            // 1, and nothing changes. Keeping the same id or name is allowed because the old row
            // is excluded.
            string sql = "select count(*) from Stdnt_Group where  (GroupId <> '" + SqlText(oldGroupId) + "' and GroupId='" + SqlText(newGroupId) + "') or (GroupId <> '" + SqlText(oldGroupId) + "' and  GroupName = '" + SqlText(GroupName) + "') ";
            string result = DbHandler.ExecuteScalar(sql);
            if (Func.ConvertToInt32(result) == 0)
            {
                // Renames the group row and moves its students to the new id in one batch.
                string[] sqls = {"update Stdnt_Group set GroupId = '"+SqlText(newGroupId)+"', GroupName = '"+SqlText(GroupName)+
                    "' where GroupId='"+SqlText(oldGroupId)+"'",
                    "update Stdnt_BaseInfo set GroupId='"+SqlText(newGroupId)+"' where GroupId='"+SqlText(oldGroupId)+"'"};
                DbHandler.ExecCommand(sqls);
            }


        }

        public static string getUpdateGroupSql(string oldGroupId, string newGroupId, string GroupName)
        {
            // Joins both statements with a semicolon into one string, so the pair fills a single
            // slot in a CommitSql batch. Unlike UpdateGroup, this makes no clash check.
            return "update Stdnt_Group set GroupId = '"+SqlText(newGroupId)+"', GroupName = '"+SqlText(GroupName)+
                    "' where GroupId='"+SqlText(oldGroupId)+"';update Stdnt_BaseInfo set GroupId='"+SqlText(newGroupId)+"' where GroupId='"+SqlText(oldGroupId)+"'";
        }

        private static Boolean GroupIdIsExist(string GroupId, string GroupName)
        {
            string sql, result;
            // The OR makes a match on either the id or the name count as existing.
            sql = "select count(*) from Stdnt_Group where GroupId='" + SqlText(GroupId) + "' or GroupName = '" + SqlText(GroupName) + "'";

            result = DbHandler.ExecuteScalar(sql);
            return Func.ConvertToInt32(result) > 0;
        }

        
        public static void ClearPhoto(string studentID)
        {
            string sql = "update Stdnt_BaseInfo set Photo=null where StudentId = '" + SqlText(studentID) + "'";
            DbHandler.ExecCommand(sql);
        }

        public static int getStudentCount()
        {
            // Counts every student, whatever SysEnv.UserGroup is.
            string sql = "select count(StudentId) from Stdnt_BaseInfo";
            string result = DbHandler.ExecuteScalar(sql);
            return Func.ConvertToInt32(result);
        }

        public static Image getCapturePhoto(string StudentID,string ExamId)
        {
            // Reads the photo stored in Stdnt_ExamInfo for one student and one exam, not the
            // Stdnt_BaseInfo photo.
            string sql = string.Format("select Photo from Stdnt_ExamInfo where StudentId='{0}' and ExamId = '{1}'",SqlText(StudentID),SqlText(ExamId));
            DataSet ds = DbHandler.ExecuteQuery(sql, "Stdnt_ExamInfo");
            // A null Photo turns into an empty string through ToString, so null is returned both
            // when no row exists and when the column is empty.
            if (ds.Tables["Stdnt_ExamInfo"].Rows.Count > 0 && ds.Tables["Stdnt_ExamInfo"].Rows[0]["Photo"].ToString().Length > 0)
            {
                Byte[] data = (byte[])ds.Tables["Stdnt_ExamInfo"].Rows[0]["Photo"];
                // The MemoryStream is kept open because Image.FromStream needs its stream for as
                // long as the image is used.
                MemoryStream ms = new MemoryStream(data);
                return Image.FromStream(ms);
            }
            else
                return null;
        }
    }
}
