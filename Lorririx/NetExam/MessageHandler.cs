/*
 * Runs parameterized SQL for an exam system. The statements cover student registration and login,
 * online-state tracking, exam and result lookups, and system parameters. Several statements are
 * written in separate SQLite, MySQL and fallback dialects, picked by SysEnv.DataSourse. The code
 * also loads license data into the static SysEnv fields, reads and writes answer-sheet XML through
 * CryptoFile, and renders papers as RTF or HTML bytes. It exchanges exam definitions and results
 * with a remote server through DbHandler using an IP and port. The online-state codes tie the
 * methods together: '1' is online, '3' is closed, '4' is offline and '9' has left.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text;
using System.Data;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using Lorririx.API.Common;
using Lorririx.WebExam;
using Lorririx.NetExam.BLL;
using System.Xml;

namespace Lorririx.NetExam
{
    /// <summary>
    /// Every member except setAttribValue is static and keeps no state of its own. What persists
    /// between calls lives in SysEnv and the database, so methods can be called in any order except
    /// where noted.
    /// </summary>
    public class MessageHandler
    {
        public MessageHandler()
        {
        }

        /// <summary>
        /// Runs sqls[i] and loads its rows into a new table named tableNames[i], passing the same
        /// parameter array to every statement. tableNames must be at least as long as sqls, or
        /// indexing throws. An empty sqls array returns an empty DataSet.
        /// </summary>
        private static DataSet QueryTables(string[] sqls, string[] tableNames, SerialParameter[] param)
        {
            DataSet ds = new DataSet();
            // Turned off so DataTable.Load does not reject rows against keys or unique constraints
            // it infers from the reader schema.
            ds.EnforceConstraints = false;

            for (int i = 0; i < sqls.Length; i++)
            {
                DataTable dt = ds.Tables.Add(tableNames[i]);
                IDataReader reader = DbMapper.ExecReader(sqls[i], param);
                try
                {
                    dt.Load(reader);
                }
                finally
                {
                    // Closed in finally so a failing Load does not leave the reader, and its
                    // connection, open.
                    reader.Close();
                }
            }

            return ds;
        }

        private static string BuildInList(string prefix, string[] values, List<SerialParameter> param)
        {
            string[] names = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                names[i] = prefix + i;
                param.Add(new SerialParameter(names[i], values[i]));
            }
            // An empty array yields "''", so the query reads "in ('')". That stays valid SQL and
            // matches only empty-string ids instead of failing to parse.
            return names.Length > 0 ? string.Join(",", names) : "''";
        }

        /// <summary>
        /// Reads the license file in the application folder through SoftDog and copies its fields
        /// into SysEnv. When SoftDog returns null, SysEnv is left unchanged and null is returned.
        /// </summary>
        public static RegInfo getRegInfo()
        {
            string licenseFile = SysEnv.AppPath + "\\WelrovoExam.Licence";
            RegInfo ri = SoftDog.GetRegInfo(licenseFile);

            if (ri != null)
            {
                SysEnv.PersonCapacity = Func.ConvertToInt32(ri.Person.ToString());

                // Customer holds "name|product". "A|B" gives Customer A and ProdName B. Both "A"
                // and "A|B|C" (length 3) give ProdName A plus the fixed exam-system suffix.
                string[] s = ri.Customer.Split('|');
                SysEnv.Customer = s[0];
                SysEnv.ProdName = s.Length == 2 ? s[1] : s[0] + "考试系统";

                // A capacity that converts to 0 is raised to 5, so a license without a usable
                // person count still admits five people.
                if (SysEnv.PersonCapacity == 0) SysEnv.PersonCapacity = 5;

                SysEnv.Authorize = ri.Authorize;
                SysEnv.LOGO = ri.LOGO;
            };
            return ri;
        }

        /// <summary>
        /// Applies the same Customer parsing and capacity default as getRegInfo. It also sets IsReg
        /// and RegCode, but does not set SysEnv.LOGO.
        /// </summary>
        public static RegInfo CheckLicence()
        {
            string licenseFile = SysEnv.AppPath + "\\WelrovoExam.Licence";
            RegInfo reg = SoftDog.CheckLicence(licenseFile);

            if (reg != null)
            {
                SysEnv.IsReg = reg.IsReg;
                SysEnv.RegCode = reg.RegCode;
                SysEnv.Authorize = reg.Authorize;
                SysEnv.PersonCapacity = Func.ConvertToInt32(reg.Person.ToString());
                string[] s = reg.Customer.Split('|');
                SysEnv.Customer = s[0];
                SysEnv.ProdName = s.Length == 2 ? s[1] : s[0] + "考试系统";

                if (SysEnv.PersonCapacity == 0) SysEnv.PersonCapacity = 5;
            }
            return reg;
        }

        /// <summary>
        /// Returns true only when the running assembly's version is newer than clientVersion. Each
        /// dotted component is compared as an integer, left to right, and the first difference
        /// decides.
        /// </summary>
        public static bool CheckVersionUpdated(string clientVersion)
        {
            string serverVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string[] cliver = clientVersion.Split('.');
            string[] svrver = serverVersion.Split('.');

            for (int i = 0; i < cliver.Length && i < svrver.Length; i++)
            {
                int s = Func.ConvertToInt32(svrver[i]);
                int c = Func.ConvertToInt32(cliver[i]);
                if (s > c) return true; 
                if (s < c) return false;
            }

            return false;
        }

        #region 学生部分

        /// <summary>
        /// The password is stored in the ExamneeId column, which the login queries compare against.
        /// sid and name are trimmed but the password is stored as given. A null sid or name throws
        /// on Trim.
        /// </summary>
        public static int StudentRegist(string sid, string name, string sex, string groupId, string pwd)
        {
            string SQL = "insert into Stdnt_BaseInfo(StudentId,Name,Sex,GroupId,ExamneeId) "
                   + "values(@sid,@name,@sex,@groupId,@pwd)";

            SerialParameter[] param = { new SerialParameter("@sid", sid.Trim()),
                                        new SerialParameter("@name", name.Trim()),
                                        new SerialParameter("@sex", sex),
                                        new SerialParameter("@groupId", groupId),
                                        new SerialParameter("@pwd", pwd) };

            return DbMapper.ExecCommand(SQL, param);
        }

        /// <summary>
        /// Goes through DbHandler.ExecuteScalar, which returns a string, rather than DbMapper. The
        /// count is then parsed with Func.ConvertToInt32.
        /// </summary>
        public static int getStudentCount()
        {
            string SQL = "select count(StudentId) from Stdnt_BaseInfo";

            string cnt = DbHandler.ExecuteScalar(SQL);

            return Func.ConvertToInt32(cnt);
        }

        public static int SetStudentPwd(string sid, string pwd)
        {
            // A password containing an apostrophe or a percent sign returns -1 before the database
            // is touched. Callers can tell this apart from the ExecCommand result, which is
            // returned otherwise.
            if (pwd.Contains("'") || pwd.Contains("%"))
            {
                return -1;
            }

            string SQL = "update Stdnt_BaseInfo set ExamneeId = @pwd where StudentId = @sid";
            SerialParameter[] param = { new SerialParameter("@pwd", pwd),
                                        new SerialParameter("@sid", sid) };

            return DbMapper.ExecCommand(SQL, param);
        }

        /// <summary>
        /// Looks a student up by either StudentId or CardId. It returns one string
        /// "StudentId|password", for example "S01|abc", or "S01|" when ExamneeId is null. It
        /// returns whatever ExecuteScalar gives when nothing matches. When several rows match,
        /// ExecuteScalar takes the first.
        /// </summary>
        public static object LoginCheck(string StudentId)
        {
            string SQL;

            // SQLite concatenates with ||, while every other source uses concat(). Both build the
            // same "id|pwd" text.
            if (SysEnv.DataSourse == "SQLITE")
            {
                SQL = string.Format("select StudentId || '|' || ifnull(ExamneeId,'') ExamneeId from Stdnt_BaseInfo where StudentId = @StudentId or CardId = @StudentId");
            }
            else
            {
                SQL = string.Format("select concat(StudentId,'|',ifnull(ExamneeId,'')) ExamneeId from Stdnt_BaseInfo where StudentId = @StudentId or CardId = @StudentId");
            }
            SerialParameter[] param = {
                                new SerialParameter("@StudentId", StudentId) };
            return DbMapper.ExecuteScalar(SQL, param);
        }

        /// <summary>
        /// True when any row matches both the id and the stored password. Unlike the one-argument
        /// overload, CardId is not accepted here.
        /// </summary>
        public static bool LoginCheck(string StudentId, string pwd)
        {
            string SQL = string.Format("select 1 from Stdnt_BaseInfo where StudentId = @StudentId and ExamneeId = @pwd");
            SerialParameter[] param = { new SerialParameter("@StudentId", StudentId),
                                        new SerialParameter("@pwd", pwd) };

            object o = DbMapper.ExecuteScalar(SQL, param);

            return o != null ? true : false;
        }

        /// <summary>
        /// Returns null when the id and password do not match. Otherwise it fills an ExamUser from
        /// the first matching row only.
        /// </summary>
        public static ExamUser getUser(string loginId, string loginPwd)
        {
            string SQL = string.Format("select * from Stdnt_BaseInfo where StudentId = @StudentId and ExamneeId = @pwd");
            SerialParameter[] param = { new SerialParameter("@StudentId", loginId),
                                        new SerialParameter("@pwd", loginPwd) };
            ExamUser user = null;

            IDataReader reader = DbMapper.ExecReader(SQL, param);
            
            if (reader.Read())
            {
                user = new ExamUser();
                user.StudentID = reader["StudentId"].ToString();
                user.StudentName = reader["Name"].ToString();
                user.Pwd = reader["ExamneeId"].ToString();
                user.StudentSex = reader["Sex"].ToString();
            }
            reader.Close();

            return user;
        }

        /// <summary>
        /// The result table is named "Stdnt_ExamInfo" even though the rows come from
        /// Stdnt_BaseInfo, so callers must look it up by that name.
        /// </summary>
        public static DataSet LoadStudentInfo(string studentId)
        {
            string SQL = "select StudentId,ExamneeId,Name,Sex,Photo from Stdnt_BaseInfo where StudentId = @StudentId";
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            return QueryTables(new string[] { SQL }, new string[] { "Stdnt_ExamInfo" }, param);
        }

        /// <summary>
        /// Returns an open reader, and the caller must close it to release the connection.
        /// </summary>
        public static IDataReader getStudentInfo(string studentId)
        {
            string SQL = "select StudentId,ExamneeId,Name,Sex,Photo from Stdnt_BaseInfo where StudentId = @StudentId";
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            return DbMapper.ExecReader(SQL, param);
        }

        

        /// <summary>
        /// 取得当前在线的学生列表(考生编号)
        /// </summary>
        public static DataTable getOnlineStudents()
        {
            // distinct is needed because a student has one Stdnt_ExamInfo row per exam and may be
            // online in more than one.
            string SQL = "select distinct StudentId from Stdnt_ExamInfo where OnlineState = '1'";
            DataSet ds = DbMapper.ExecuteQuery(SQL, "Stdnt_ExamInfo");
            return ds.Tables[0];
        }

        public static int getOnlineStudentCount()
        {
            string SQL = "select count(*) from Stdnt_ExamInfo where OnlineState = '1'";

            object count = DbMapper.ExecuteScalar(SQL);

            // Counts rows, not distinct students, so a student online in two exams counts twice. A
            // null scalar becomes 0.
            return count == null ? 0 : Func.ConvertToInt32(count.ToString());
        }

        /// <summary>
        /// 取得当前在线的学生列表(考生编号，机器名)
        /// </summary>
        public static DataTable getOnlineStudents(string examId, string[] studentIds)
        {
            List<SerialParameter> param = new List<SerialParameter>();
            param.Add(new SerialParameter("@ExamId", examId));
            string SQL = "select StudentId, ComputeName from Stdnt_ExamInfo where ExamId = @ExamId and  OnlineState = '1' and StudentId in ("
                + BuildInList("@StudentId", studentIds, param) + ")";

            DataSet ds = QueryTables(new string[] { SQL }, new string[] { "Stdnt_ExamInfo" }, param.ToArray());

            return ds.Tables[0];
        }

        /// <summary>
        ///  获取当前在线学生所在的机器名
        /// </summary>
        public static string getStudentOnlineComputer(string examId, string studentId)
        {
            string SQL = "select ComputeName from Stdnt_ExamInfo where ExamId = @ExamId and StudentId = @StudentId and  OnlineState = '1' ";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId),
                                        new SerialParameter("@StudentId", studentId) };

            object o = DbMapper.ExecuteScalar(SQL, param);

            return o != null ? o.ToString().Trim() : "";
        }

        /// <summary>
        /// Applies one state transition to the student's row for an exam. "1" is a first login and
        /// consumes a retry; it applies only if not already online. "2" is a reconnect that records
        /// the computer without using a retry. "9" is leaving, which stamps LeaveTime and resets
        /// UsedTime to 0. Any other code is written directly into OnlineState. clietIP is stored in
        /// ComputeName.
        /// </summary>
        public static void UpdateStudentLineState(string studentId, string examId, string clietIP, string StateCode)
        {
            string SQL;

            if (SysEnv.DataSourse == "MYSQL")
            {
                switch (StateCode)
                {
                    case "1":
                        // MySQL sets LoginTime to now() and decrements RetryTimes without a lower
                        // bound.
                        SQL = "update Stdnt_ExamInfo set ComputeName = @ComputeName,LoginTime=now(),LeaveTime='',OnlineState='1',RetryTimes=RetryTimes-1,RoomName='' where StudentId=@StudentId and ExamId = @ExamId and OnlineState <> '1'";
                        break;
                    case "2":
                        SQL = "update Stdnt_ExamInfo set ComputeName = @ComputeName,OnlineState='1' where StudentId=@StudentId and ExamId = @ExamId and OnlineState <> '1'";
                        break;
                    case "9":
                        SQL = "update Stdnt_ExamInfo set LeaveTime=now(),OnlineState='9',UsedTime=0,RoomName='' where StudentId=@StudentId and ExamId = @ExamId";
                        break;
                    default:
                        SQL = "update Stdnt_ExamInfo set OnlineState=@OnlineState where StudentId=@StudentId and ExamId = @ExamId";
                        break;

                }
            }
            else
            {
                switch (StateCode)
                {
                    case "1":
                        // Every source other than MYSQL gets SQLite date functions. LoginTime is
                        // moved back by the minutes already used, so UpdateTimeLost's
                        // now-minus-LoginTime keeps counting from the earlier total. For example,
                        // 15 minutes used and a relogin at 10:00 store 09:45. max() keeps
                        // RetryTimes from going below 0.
                        SQL = "update Stdnt_ExamInfo set ComputeName = @ComputeName,LoginTime=datetime('now','localtime','-'||usedtime||' minutes'),LeaveTime='',OnlineState='1',RetryTimes=max(0,RetryTimes-1),RoomName='' where StudentId=@StudentId and ExamId = @ExamId and OnlineState <> '1'";
                        break;
                    case "2":
                        SQL = "update Stdnt_ExamInfo set ComputeName = @ComputeName,OnlineState='1' where StudentId=@StudentId and ExamId = @ExamId and OnlineState <> '1'";
                        break;
                    case "9":
                        SQL = "update Stdnt_ExamInfo set LeaveTime=datetime('now','localtime'),OnlineState='9',UsedTime=0,RoomName='' where StudentId=@StudentId and ExamId = @ExamId";
                        break;
                    default:
                        SQL = "update Stdnt_ExamInfo set OnlineState=@OnlineState where StudentId=@StudentId and ExamId = @ExamId";
                        break;
                }
            }

            // Only the placeholders the chosen statement contains are added. Codes 1 and 2 need
            // @ComputeName, code 9 needs none extra, and every other code needs @OnlineState.
            List<SerialParameter> param = new List<SerialParameter>();
            if (StateCode == "1" || StateCode == "2")
            {
                param.Add(new SerialParameter("@ComputeName", clietIP));
            }
            else if (StateCode != "9")
            {
                param.Add(new SerialParameter("@OnlineState", StateCode));
            }
            param.Add(new SerialParameter("@StudentId", studentId));
            param.Add(new SerialParameter("@ExamId", examId));

            DbMapper.ExecCommand(SQL, param.ToArray());
        }

        /// <summary>
        /// Marks every exam row where the student is online ('1') as '4'. Rows in any other state
        /// are untouched.
        /// </summary>
        public static void setOffLineState(string studentId)
        {
            string SQL = "update Stdnt_ExamInfo set OnlineState='4' where StudentId=@StudentId and OnlineState = '1'";
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            DbMapper.ExecCommand(SQL, param);
        }

        /// <summary>
        /// State '3' is the closed state. LoadExamInfo hides closed exams and IsCanceled reports
        /// them. ComputeName is cleared so the student no longer maps to a machine.
        /// </summary>
        public static int CloseExam(string ExamID, string[] StudentIds)
        {
            List<SerialParameter> param = new List<SerialParameter>();
            string SQL = "update Stdnt_ExamInfo set OnlineState='3',ComputeName='' where StudentId in ("
                            + BuildInList("@StudentId", StudentIds, param) + ") and ExamId=@ExamId";
            // @ExamId is appended after BuildInList has added the student parameters to the same
            // list.
            param.Add(new SerialParameter("@ExamId", ExamID));

            return DbMapper.ExecCommand(SQL, param.ToArray());
        }

        /// <summary>
        /// Closes rows by their Id column. The in-list is the text Func.Serialize produces from
        /// Ids, written directly into the statement with no parameters.
        /// </summary>
        public static int CloseExam(string[] Ids)
        {
            string SQL = "update Stdnt_ExamInfo set OnlineState='3',ComputeName='' where Id in ("
                            + Func.Serialize(Ids) + ")";

            return DbMapper.ExecCommand(SQL);
        }

        /// <summary>
        /// Recomputes UsedTime as the minutes since LoginTime, marks the row online, and stores
        /// process in RoomName. Any exception is swallowed, so a failed update leaves the previous
        /// UsedTime in place without notice.
        /// </summary>
        public static void UpdateTimeLost(string studentId, string examId, string process)
        {
            try
            {
                string SQL = "";

                if (SysEnv.DataSourse == "SQLITE")
                {
                    // julianday returns days, and ×1440 converts them to fractional minutes. For
                    // example, a 0.0125-day difference gives 18 minutes.
                    SQL = "update Stdnt_ExamInfo set OnlineState='1', UsedTime = julianday('now','localtime')*1440 - julianday(LoginTime)*1440,RoomName=@RoomName WHERE StudentId=@StudentId and ExamId = @ExamId";
                }
                else if (SysEnv.DataSourse == "MYSQL")
                {
                    // TIMESTAMPDIFF(minute, ...) counts whole elapsed minutes.
                    SQL = "update Stdnt_ExamInfo set OnlineState='1', UsedTime = TIMESTAMPDIFF(minute,LoginTime,now()),RoomName=@RoomName WHERE StudentId=@StudentId and ExamId = @ExamId";
                }
                else
                {
                    // The fallback dialect uses datediff('n', ...) against the application's
                    // DateTime.Now, written into the SQL as text in the current culture's format
                    // rather than taken from the database clock.
                    SQL = "update Stdnt_ExamInfo set OnlineState='1', UsedTime = datediff('n',LoginTime,'" + DateTime.Now.ToString() + "'),RoomName=@RoomName  WHERE StudentId=@StudentId and ExamId = @ExamId";
                }

                SerialParameter[] param = { new SerialParameter("@RoomName", process),
                                            new SerialParameter("@StudentId", studentId),
                                            new SerialParameter("@ExamId", examId) };

                DbMapper.ExecCommand(SQL, param);
            }
            catch { }
        }

        /// <summary>
        /// Loads, in one DataSet, everything a student needs on entering: base info with the server
        /// clock, the exams they can take now, exams they have results for, the stores behind the
        /// available exams, and all system parameters.
        /// </summary>
        public static DataSet LoadExamInfo(string studentId)
        {
            string[] SQLs = null;

            if (SysEnv.DataSourse == "SQLITE")
            {
                // An exam is available when now falls between StartDate and EndDate, RetryTimes >
                // 0 and OnlineState is not '3'. TimeSpan is returned as remaining minutes: 90
                // minus a UsedTime of 25.4 rounds to 65. The fallback dialect leaves it unrounded
                // at 64.6. The Option column is quoted as [Option] here and with backticks for
                // MySQL.
                SQLs = new string[] 
                {  
                    "select StudentId,ExamneeId,Name,Sex,Photo,datetime('now','localtime') as ServerTime from Stdnt_BaseInfo where StudentId = @StudentId",
    
                    // 可考考试
                      @"select a.ExamId,a.ExamName,a.StartDate,a.EndDate,round(a.TimeSpan-c.UsedTime) TimeSpan,a.StoreId,a.ModeId,a.TotalScore,a.PassScore,a.TrainMode,a.Option,a.Notice, 
                            c.OnlineState,c.RetryTimes,t.StartTime,t.EndTime from  Exam_List as a inner join Stdnt_ExamInfo as c on a.ExamId = c.ExamId inner join Exam_Time t on c.ExamId=t.ExamId and c.ExamTimeId=t.ExamTimeId
                            where a.StartDate <= datetime('now','localtime') and a.EndDate >= datetime('now','localtime') and c.StudentId = @StudentId and c.RetryTimes > 0 and c.OnlineState <> '3'
                            order by a.StoreId,a.StartDate",

                    // 以前考过的考试
                    @"select ExamId,ExamName,StoreId,[Option] from Exam_List where ExamId in (select distinct ExamId from Rslt_List where StudentId = @StudentId)",
                    
                    "select StoreId,StoreName from Store_List where StoreId in (select a.storeId  from Exam_List as a inner join Stdnt_ExamInfo as b on a.ExamId = b.ExamId where a.StartDate <= datetime('now','localtime') and a.EndDate >= datetime('now','localtime') and b.StudentId = @StudentId and b.RetryTimes > 0 and b.OnlineState <> '3')",
 
                    "select ParaName,ParaValue from Sys_Param"
                };
            }
            else if (SysEnv.DataSourse == "MYSQL")
            {
                SQLs = new string[] 
                {  
                    "select StudentId,ExamneeId,Name,Sex,Photo,date_format(now(),'%Y-%m-%d %T') as ServerTime  from Stdnt_BaseInfo where StudentId = @StudentId",
    
                    // 可考考试
                      @"select a.ExamId,a.ExamName,a.StartDate,a.EndDate,round(a.TimeSpan-c.UsedTime) TimeSpan,a.StoreId,a.ModeId,a.TotalScore,a.PassScore,a.TrainMode,a.Option,a.Notice, 
                            c.OnlineState,c.RetryTimes,t.StartTime,t.EndTime from  Exam_List as a inner join Stdnt_ExamInfo as c on a.ExamId = c.ExamId inner join Exam_Time t on c.ExamId=t.ExamId and c.ExamTimeId=t.ExamTimeId
                            where a.StartDate <= now() and a.EndDate >= now() and c.StudentId = @StudentId and c.RetryTimes > 0 and c.OnlineState <> '3'
                            order by a.StoreId,a.StartDate",

                    // 以前考过的考试
                    @"select ExamId,ExamName,StoreId,`Option` from Exam_List where ExamId in (select distinct ExamId from Rslt_List where StudentId = @StudentId)",
                    
                    "select StoreId,StoreName from Store_List where StoreId in (select a.storeId  from Exam_List as a inner join Stdnt_ExamInfo as b on a.ExamId = b.ExamId where a.StartDate <= now() and a.EndDate >= now() and b.StudentId = @StudentId and b.RetryTimes > 0 and b.OnlineState <> '3')",
 
                    "select ParaName,ParaValue from Sys_Param"
                };
            }
            else
            {
                SQLs = new string[] 
                {  
                    "select StudentId,ExamneeId,Name,Sex,Photo,getdate() as ServerTime from Stdnt_BaseInfo where StudentId = @StudentId",
    
                    // 可考考试
                      @"select a.ExamId,a.ExamName,a.StartDate,a.EndDate,a.TimeSpan-c.UsedTime TimeSpan,a.StoreId,a.ModeId,a.TotalScore,a.PassScore,a.TrainMode,a.Option,a.Notice, 
                            c.OnlineState,c.RetryTimes,t.StartTime,t.EndTime  from  Exam_List as a inner join Stdnt_ExamInfo as c on a.ExamId = c.ExamId inner join Exam_Time t on c.ExamId=t.ExamId and c.ExamTimeId=t.ExamTimeId
                            where a.StartDate <= getdate() and a.EndDate >= getdate() and c.StudentId = @StudentId and c.RetryTimes > 0 and c.OnlineState <> '3'
                            order by a.StoreId,a.StartDate",

                    // 以前考过的考试
                    @"select ExamId,ExamName,StoreId,Option from Exam_List where ExamId in (select distinct ExamId from Rslt_List where StudentId = @StudentId)",
                    
                    "select StoreId,StoreName from Store_List where StoreId in (select a.storeId  from Exam_List as a inner join Stdnt_ExamInfo as b on a.ExamId = b.ExamId where a.StartDate <= getdate() and a.EndDate >= getdate() and b.StudentId = @StudentId and b.RetryTimes > 0 and b.OnlineState <> '3')",
 
                    "select ParaName,ParaValue from Sys_Param"
                };
            }


            // Must stay in the same order as the five queries above. The second query fills
            // "Exam_List" and the third fills "Exam_History".
            string[] tableNames = new string[] { "Stdnt_ExamInfo", "Exam_List", "Exam_History", "Store_List", "Sys_Param" };
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            return QueryTables(SQLs, tableNames, param);
        }

        /// <summary>
        /// Returns the exam's TimeSpan minus the student's UsedTime, both parsed with
        /// Func.ConvertToInt32. The result is negative if more time was used than allowed, and 0
        /// when no row links the student to the exam.
        /// </summary>
        public static double getExamTimespan(string studentId, string examId)
        {
            string SQL = @"select a.Timespan,b.UsedTime,c.StartTime,c.EndTime from Exam_List a inner join Stdnt_ExamInfo b  on a.Examid = b.Examid inner join Exam_Time c on b.ExamId=c.ExamId and b.ExamTimeId = c.ExamTimeId where a.ExamId=@ExamId and b.StudentId=@StudentId";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId),
                                        new SerialParameter("@StudentId", studentId) };

            IDataReader reader = DbMapper.ExecReader(SQL, param);

            if (reader.Read())
            {
                int usedTime = Func.ConvertToInt32(reader["UsedTime"].ToString().Trim());
                double timeLeft = Func.ConvertToInt32(reader["TimeSpan"].ToString().Trim()) - usedTime;

                reader.Close();
                return timeLeft;
            }
            else
            {
                reader.Close();
                return 0;
            }
        }

        /// <summary>
        /// Returns an open reader that the caller must close. It reports remaining time without the
        /// date-window or retry filters that LoadExamInfo applies.
        /// </summary>
        public static IDataReader getExamInfo(string examId, string studentId)
        {
            string SQL = "select a.ExamId,a.ExamName,round(a.TimeSpan-c.UsedTime) TimeSpan,c.LoginTime,c.UsedTime,a.TotalScore,a.PassScore,a.TrainMode,a.Option,a.Notice from  Exam_List a inner join Stdnt_ExamInfo c on a.ExamId = c.ExamId where a.ExamId = @ExamId and c.StudentId=@StudentId";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId),
                                        new SerialParameter("@StudentId", studentId) };

            return DbMapper.ExecReader(SQL, param);
        }

        /// <summary>
        /// Sums Amount and Score per question type across the mode the exam uses, giving the
        /// paper's composition by type.
        /// </summary>
        public static DataSet getModeInfo(string examId)
        {
            string SQL = "select a.QuesType,sum(a.Amount) as Amount,sum(a.Score) as Score from Mode_Param a inner join Exam_List as b on a.ModeId = b.ModeId where b.ExamId = @ExamId group by a.QuesType";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId) };

            return QueryTables(new string[] { SQL }, new string[] { "Mode_Param" }, param);
        }

        #endregion

        #region 公共部分

        public static DataSet getStoreList()
        {
            string SQL = "select * from Store_List";

            return DbMapper.ExecuteQuery(SQL, "Store_List");
        }

        /// <summary>
        /// Returns only stores whose Flag is 1.
        /// </summary>
        public static DataSet getStoreOpenList()
        {
            string SQL = "select * from Store_List where Flag=1";

            return DbMapper.ExecuteQuery(SQL, "Store_List");
        }

        /// <summary>
        /// Convert.ToString turns a null or DBNull scalar into an empty string, so an unknown exam
        /// gives "" rather than null.
        /// </summary>
        public static string getStoreIdByExamId(string examId)
        {
            string SQL = "select StoreId from Exam_List where ExamId=@ExamId";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId) };

            return Convert.ToString(DbMapper.ExecuteScalar(SQL, param));
        }

        /// <summary>
        /// Returns two tables: the student's result rows, newest first within each exam, and the
        /// distinct exams they belong to. Both keep only exams whose Option text starts with '1'.
        /// </summary>
        public static DataSet getStudentResult(string studentId)
        {
            string[] SQL, tableList;

            SQL = new string[] { 
                   "select a.studentId,a.Name,a.JudgeDate,a.TotalScore,a.Single,a.Multi,a.Judge,a.Calking,a.Apply,a.ExamId,a.ExamName,b.Option from Rslt_List a inner join Exam_List b on a.ExamId = b.ExamId where a.StudentId = @StudentId  and b.Option like '1%' order by a.ExamId,a.JudgeDate Desc", 
                   "select distinct a.ExamId,a.ExamName from Rslt_List a left join Exam_List b on a.ExamId=b.ExamId where a.StudentId = @StudentId and b.Option like '1%' "};

            tableList = new string[] { "Rslt_List", "Exam_List" };
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            return QueryTables(SQL, tableList, param);
        }

        /// <summary>
        /// An empty examId lists every qualifying result in ascending JudgeDate order. A given
        /// examId narrows to that exam and sorts newest first.
        /// </summary>
        public static DataSet getStudentResult(string studentId, string examId)
        {
            string SQL = "";

            SerialParameter[] param;

            if (examId == string.Empty)
            {
                SQL = "select a.studentId,a.Name,a.JudgeDate,a.TotalScore,a.Single,a.Multi,a.Judge,a.Calking,a.Apply,a.ExamId,a.ExamName,b.Option from Rslt_List a left join Exam_List b on a.ExamId = b.ExamId where a.StudentId = @StudentId and b.Option like '1%'  order by a.ExamId,a.JudgeDate";
                param = new SerialParameter[] { new SerialParameter("@StudentId", studentId) };
            }
            else
            {
                SQL = "select a.studentId,a.Name,a.JudgeDate,a.TotalScore,a.Single,a.Multi,a.Judge,a.Calking,a.Apply,a.ExamId,a.ExamName,b.Option from Rslt_List a left join Exam_List b on a.ExamId = b.ExamId where a.StudentId = @StudentId and a.ExamId = @ExamId and b.Option like '1%'  order by a.ExamId,a.JudgeDate Desc";
                param = new SerialParameter[] { new SerialParameter("@StudentId", studentId),
                                                new SerialParameter("@ExamId", examId) };
            }

            return QueryTables(new string[] { SQL }, new string[] { "Rslt_List" }, param);
        }

        /// <summary>
        /// The table is named "Exam_List" even though the rows come from Rslt_List.
        /// </summary>
        public static DataSet getResultExamList(string studentId)
        {
            string[] SQL, tableList;

            SQL = new string[] { 
                   "select distinct ExamId,ExamName from Rslt_List where StudentId = @StudentId"};

            tableList = new string[] { "Exam_List" };
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId) };

            return QueryTables(SQL, tableList, param);
        }

        /// <summary>
        /// parms[0] is a store id, or "VIEWERR" or "" to look the store up from the exam. parms[1]
        /// is the student and parms[2] the exam, or "" or "_all_" for every exam. The optional
        /// parms[3] is a zero-based page index. parms must have at least three entries.
        /// </summary>
        public static DataSet getStudentErrLog(string[] parms)
        {
            string[] SQL = new string[2];
            string StoreId;
            string studentId = parms[1];
            string examId = parms[2];

            if (parms[0] == "VIEWERR" || parms[0] == string.Empty)
            {
                StoreId = getStoreIdByExamId(examId);
            }
            else
            {
                StoreId = parms[0];
            }

            string pageIndex = parms.Length > 3 ? parms[3] : "0";
            // Pages hold 20 rows. Page 2 gives startRec 40 and "limit 40,20", which returns rows
            // 41 to 60.
            int startRec = Func.ConvertToInt32(pageIndex) * 20;

            if (examId != string.Empty && examId != "_all_")
            {
                SQL[0] = @"select count(*) as Recs from (select distinct b.Descript,b.Option1,b.Option2,b.Option3,b.Option4,b.Option5,b.Option6,b.QuesKey,b.QuesType,b.Analytic,a.Answer from Rslt_Questions as a inner join Store_Questions as b on a.QuesId = b.QuesId  where a.ExamId = @ExamId and a.StudentId = @StudentId and a.ErrTimes>0)";
                // Returns, for one exam, each distinct question the student got wrong (ErrTimes >
                // 0) with the answer they gave. The count query over the same set fills the
                // "RecCount" table.
                SQL[1] = string.Format(@"select distinct b.Descript,b.Option1,b.Option2,b.Option3,b.Option4,b.Option5,b.Option6,b.QuesKey,b.QuesType,b.Analytic,a.Answer from Rslt_Questions as a inner join Store_Questions as b on a.QuesId = b.QuesId  where a.ExamId = @ExamId and a.StudentId = @StudentId and a.ErrTimes>0 order by b.QuesType,b.QuesId limit {0},20", startRec);
            }
            else
            {
                SQL[0] = @"select count(*) as Recs from (select QuesId from Rslt_Questions where studentId = @StudentId group by QuesId) b";
                // Across all exams, each question gets its total ErrTimes and ErrPer, the
                // percentage of attempts with errors. One erroneous row out of four gives
                // 1.00/4.00*100 = 25. When no attempt was wrong, the case sum is NULL, so ErrPer
                // is NULL.
                SQL[1] = string.Format(@"select a.quesType,a.Descript,a.Option1,a.Option2,a.Option3,a.Option4,a.Option5,a.Option6,a.QuesKey,b.* from Store_Questions as a inner join (select QuesId,sum(ErrTimes) as ErrTimes,sum(case when ErrTimes>0 then 1.00 end)/sum(1.00)*100 as ErrPer from Rslt_Questions where studentId=@StudentId group by QuesId) as b on a.QuesId = b.QuesId limit {0},20", startRec);
            }

            // Both queries run through the QuestionStoreDac for the chosen store rather than
            // DbMapper. @ExamId is passed even in the all-exams case, where the SQL does not use
            // it.
            QuestionStoreDac qsDAC = new QuestionStoreDac(StoreId);
            string[] tableList = { "RecCount", "Rslt_Questions" };
            SerialParameter[] param = { new SerialParameter("@ExamId", examId),
                                        new SerialParameter("@StudentId", studentId) };

            return qsDAC.ExecuteQuery(SQL, tableList, param);
        }

        public static DataSet getGroupInfo()
        {
            string SQL = "select GroupId,GroupName from Stdnt_Group";

            return DbMapper.ExecuteQuery(SQL, "Stdnt_Group");
        }

        /// <summary>
        /// A missing, empty or unreadable RegistOpenFlag reads as "0".
        /// </summary>
        public static string getRegistOpenFlag()
        {
            string SQL = "select ParaValue from Sys_Param where ParaName = 'RegistOpenFlag'";
            try
            {
                object o = DbMapper.ExecuteScalar(SQL);

                if (o == null || o.ToString() == "") return "0";
                return o.ToString();
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Unlike getRegistOpenFlag, a missing, empty or unreadable flag here reads as "1".
        /// </summary>
        public static string getControlFlag(string parms)
        {
            string SQL = "select ParaValue from Sys_Param where ParaName = @ParaName";
            SerialParameter[] param = { new SerialParameter("@ParaName", parms) };

            try
            {
                object o = DbMapper.ExecuteScalar(SQL, param);

                if (o == null || o.ToString() == "") return "1";
                return o.ToString();
            }
            catch
            {
                return "1";
            }
        }

        /// <summary>
        /// Returns the i-th '|'-separated field of the exam's Option text.
        /// </summary>
        private static string getExamOption(string examId, int i)
        {
            string SQL = "select [Option] from Exam_List where ExamId = @ExamId";
            SerialParameter[] param = { new SerialParameter("@ExamId", examId) };
            try
            {
                object o = DbMapper.ExecuteScalar(SQL, param);

                if (o == null || o.ToString() == "") return "0";

                // An index beyond the number of fields throws inside the try and returns "0", the
                // same value as a missing exam.
                string[] ss = o.ToString().Split('|');
                return ss[i];
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Reads the whole file into memory and stores it as the Photo of every Stdnt_ExamInfo row
        /// for the student, across all exams. RefreshCapture narrows this to one exam.
        /// </summary>
        public static void UpdatePhoto(string FileName, string StudentID)
        {
            FileStream fs = File.OpenRead(FileName);
            byte[] content = new byte[fs.Length];
            fs.Read(content, 0, content.Length);
            fs.Close();

            SerialParameter[] param = { new SerialParameter("@pic", content),
                                        new SerialParameter("@StudentId", StudentID) };
            string SQL = "update Stdnt_ExamInfo set Photo=@pic where StudentId=@StudentId";

            DbMapper.ExecCommand(SQL, param);
        }

        /// <summary>
        /// RequstInfo has the form "examId\studentId". Any other number of backslash-separated
        /// parts returns "".
        /// </summary>
        public static string getRecentDate(string RequstInfo)
        {
            string[] ss = RequstInfo.Split('\\');
            if (ss.Length == 2)
            {
                string SQL = "select max(JudgeDate) from Rslt_List where ExamId = @ExamId and StudentId = @StudentId";
                SerialParameter[] param = { new SerialParameter("@ExamId", ss[0]),
                                            new SerialParameter("@StudentId", ss[1]) };

                object o = DbMapper.ExecuteScalar(SQL, param);

                // A DBNull from max() over no rows also stringifies to "". getPaper places this
                // text in a file name, so it must match the text used when the paper was saved.
                if (o != null) return o.ToString();
                else return "";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// True only when the row's state is '3', the value CloseExam writes. A missing row returns
        /// false.
        /// </summary>
        public static bool IsCanceled(string studentId, string examId)
        {
            string SQL = "select onlineState from Stdnt_ExamInfo where studentId = @StudentId and ExamId = @ExamId";
            SerialParameter[] param = { new SerialParameter("@StudentId", studentId),
                                        new SerialParameter("@ExamId", examId) };

            object o = DbMapper.ExecuteScalar(SQL, param);

            if (o != null && o.ToString().Trim() == "3")
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Overwrites the node's first attribute, whatever its name, when it has any. Only an
        /// attribute-free node gets a new "Answer" attribute.
        /// </summary>
        private void setAttribValue(ref XmlDocument xdoc, XmlNode node, string val)
        {
            if (node.Attributes.Count > 0)
            {
                node.Attributes[0].Value = val;
            }
            else
            {
                XmlAttribute attr = xdoc.CreateAttribute("Answer");
                attr.Value = val;
                node.Attributes.Append(attr);
            }
        }


        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns whatever CryptoFile.Read
        /// produces.
        /// </summary>
        public static XmlDocument getPaper(string fileName)
        {
            XmlDocument xmlPaper = null;
            CryptoFile reader = new CryptoFile();

            if (File.Exists(fileName))
            {
                xmlPaper = reader.Read(fileName);
            }

            return xmlPaper;
        }

        /// <summary>
        /// When the file is missing, a null document is passed on to PaperProductor.getHtmlPaper.
        /// </summary>
        public static string getHtmlPaper(string fileName)
        {
            XmlDocument xmlPaper = null;
            CryptoFile reader = new CryptoFile();

            if (File.Exists(fileName))
            {
                xmlPaper = reader.Read(fileName);
            }
            return PaperProductor.getHtmlPaper(xmlPaper);
        }

        public static string getHtmlPaperView(string fileName)
        {
            XmlDocument xmlPaper = null;
            CryptoFile reader = new CryptoFile();

            if (File.Exists(fileName))
            {
                xmlPaper = reader.Read(fileName);
            }
            return PaperProductor.getHtmlPaperView(xmlPaper);
        }

        /// <summary>
        /// RequestInfo[1] is "examId\studentId", and RequestInfo[0] is not read. The paper file is
        /// PaperPath\E1\S7\Paper_S7(D).epp for "E1\S7". D is RequestInfo[2] when three entries are
        /// given, otherwise the latest JudgeDate. RequestInfo[1] must contain a backslash, or ss[1]
        /// throws.
        /// </summary>
        public static XmlDocument getPaper(string[] RequestInfo)
        {
            string fileName = "";
            XmlDocument xmlPaper = null;
            CryptoFile reader = new CryptoFile();
            string[] ss = RequestInfo[1].Split('\\');

            if (RequestInfo.Length == 3)
            {
                // The built path goes through FileSystemHelper.InFolder with PaperPath as the root
                // before it is opened.
                fileName = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + "\\" + RequestInfo[1] + "\\Paper_" + ss[1] + "(" + RequestInfo[2] + ").epp");
            }
            else
            {
                fileName = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + "\\" + RequestInfo[1] + "\\Paper_" + ss[1] + "(" + getRecentDate(RequestInfo[1]) + ").epp");
            }


            if (File.Exists(fileName))
            {
                xmlPaper = reader.Read(fileName);
            }

            // When no paper could be read, it is rebuilt and written encrypted to fileName, so
            // later calls read the stored file instead of rebuilding.
            if (xmlPaper == null)
            {
                string summaryFile = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + "\\" + RequestInfo[1] + "\\Stub_" + ss[1] + ".epp");
                if (File.Exists(summaryFile))
                {
                    XmlDocument xmlSummary = new XmlDocument();
                    // The stub summary is loaded as plain XML with XmlDocument.Load, not through
                    // CryptoFile.
                    xmlSummary.Load(summaryFile);
                    xmlPaper = PaperProductor.CreatePaperBySummary(xmlSummary);
                    reader.Write(ref xmlPaper, fileName);
                }
                else
                {
                    // With no stub, the paper is regenerated from history for exam ss[0], student
                    // ss[1] and the same date used in the file name.
                    xmlPaper = PaperProductor.GreatePaperByHistory(ss[0], ss[1], RequestInfo.Length == 3 ? RequestInfo[2] : getRecentDate(RequestInfo[1]));
                    reader.Write(ref xmlPaper, fileName);
                }
            }

            return xmlPaper;

        }

        public static byte[] getPaperRTF(string[] RequestInfo)
        {
            // RequestInfo[2] is "folder|date". ss[0] is appended to PaperPath with no separator
            // added. RequestInfo[1] is used both as the folder under it and in the file name.
            string[] ss = RequestInfo[2].Split('|');

            string fileName = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + ss[0] + "\\" + RequestInfo[1] + "\\Paper_" + RequestInfo[1] + "(" + ss[1] + ").epp");
            CryptoFile reader = new CryptoFile();

            XmlDocument xmlPaper = reader.Read(fileName);

            if (xmlPaper != null)
            {
                string contentRTF = getPaperRTF(RequestInfo[1], ss[1], xmlPaper);

                // The RTF text is encoded to GB2312 bytes. A paper that CryptoFile cannot read
                // returns null instead.
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("GB2312"); //取得GB2312编码页(表)
                return enc.GetBytes(contentRTF);
            }
            else
            {
                return null;
            }
        }

        public static byte[] getPaperHTML(string[] RequestInfo)
        {
            string[] ss = RequestInfo[2].Split('|');

            string fileName = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + ss[0] + "\\" + RequestInfo[1] + "\\Paper_" + RequestInfo[1] + "(" + ss[1] + ").epp");

            // getHtmlPaperView gets the same path layout as getPaperRTF. An empty HTML result is
            // returned as null rather than as zero bytes.
            string contentHTML = getHtmlPaperView(fileName);

            if (contentHTML != string.Empty)
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("GB2312"); //取得GB2312编码页(表)
                return enc.GetBytes(contentHTML);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Renders a judged paper as RTF in an off-screen RichTextBox. It writes a centred header
        /// with the student and date, then one numbered section for each question type 1 to 6 that
        /// has Subject nodes, in type order. Each Subject needs OrderNo, Score, Result and Key
        /// attributes and a Descript child. Wrong answers also need Answer and Analytic, and types
        /// 1 and 2 need an Items child. A missing one throws NullReferenceException.
        /// </summary>
        public static string getPaperRTF(string studentId, string strDate, XmlDocument xmlPaper)
        {
            RichTextBox rtb = new RichTextBox();
            Font titleFont = new Font("楷体", 18), textFont = new Font("宋体", 12);

            rtb.SelectionFont = titleFont;
            rtb.SelectionAlignment = HorizontalAlignment.Center;
            rtb.AppendText("考号:" + studentId + ",考试时间：" + strDate + "\n\n");
            rtb.SelectionFont = textFont;
            rtb.SelectionAlignment = HorizontalAlignment.Left;

            int iSection = 0;
            decimal score = 0, result = 0;
            string explanString = "";
            XmlNode itemsNode = null;

            for (int i = 1; i < 7; i++)
            {
                // Types with no questions are skipped without consuming a section number, so
                // sections stay consecutive.
                XmlNodeList nodes = xmlPaper.SelectNodes("//Subject[@QuesType=" + i + "]");
                if (nodes.Count > 0)
                {
                    iSection++;

                    rtb.SelectionColor = Color.Black;
                    rtb.AppendText(string.Concat("\n\n",Func.numberToUpper(iSection),"、",Func.GetQuestionTypeName(i.ToString())," （共 ",nodes.Count.ToString()," 题 ）"));

                    foreach (XmlNode node in nodes)
                    {

                        // The colour is reset at each question so the red used for a wrong
                        // answer's explanation does not carry over.
                        rtb.SelectionColor = Color.Black;

                        string orderNo = node.Attributes["OrderNo"].Value.Trim();
                        rtb.AppendText("\n\n" + orderNo + "、 ");

                        // Descript holds RTF and is inserted as RTF. The selection then starts at
                        // the last character, so the score note written next replaces that final
                        // character.
                        rtb.SelectedRtf = node.SelectSingleNode("Descript").InnerText;
                        rtb.SelectionStart = rtb.TextLength - 1;
                        rtb.SelectionLength = 2;

                        score = Func.ConvertToDecimal(node.Attributes["Score"].Value);
                        result = Func.ConvertToDecimal(node.Attributes["Result"].Value);

                        if (result < score)
                        {
                            // A result below the full score marks the answer wrong. It shows the
                            // points with ".00" stripped, so "2.00" shows as "2" while "1.50"
                            // stays. The explanation adds the key, the student's answer and the
                            // analysis. Type 6 puts a line break before the answer.
                            rtb.SelectedText = "  (错，  " + node.Attributes["Result"].Value.Trim().Replace(".00", "") + "分)";
                            explanString = "\n\n    正确答案：" + node.Attributes["Key"].Value;
                            if (i.ToString() == "6") explanString += "\n";
                            explanString += "    您的答案：" + node.Attributes["Answer"].Value;
                            explanString += "\n    答案解析：" + node.Attributes["Analytic"].Value;
                        }
                        else
                        {
                            rtb.SelectedText = "  (" + node.Attributes["Result"].Value.Trim().Replace(".00", "") + "分)";
                            explanString = "\n    正确答案：" + node.Attributes["Key"].Value;
                        }

                        StringBuilder sb = new StringBuilder();

                        switch (i.ToString())
                        {
                            case "1":
                            case "2":
                                itemsNode = node.SelectSingleNode("Items");
                                sb.Append("\n");
                                for (int m = 0; m < itemsNode.ChildNodes.Count; m++)
                                {
                                    // Options are lettered from (char)(65 + m): m = 0 gives 'A'
                                    // and m = 1 gives 'B'.
                                    sb.Append(string.Concat("    ", (char)(65 + m), "、", itemsNode.ChildNodes[m].InnerText));
                                }
                                break;
                            case "5":
                                // Operation steps come from Descript split on "[br]", and answers
                                // from Answer split on newlines.
                                string[] strDescript = node.SelectSingleNode("Descript").InnerText.Replace("[br]", "|").Trim('|').Split('|');
                                string[] strAnswer = node.Attributes["Answer"].Value.Replace("\n", "|").Trim('|').Split('|');

                                // The loop stops one short, so the final description segment is
                                // never printed. "s1[br]s2[br]s3" prints s1 and s2, each followed
                                // by its matching answer. An empty answer shows the not-operated
                                // label.
                                for (int m = 0; m < strDescript.Length - 1; m++)
                                {
                                    sb.Append("\n" + strDescript[m]);
                                    if (m < strAnswer.Length) sb.Append("   【" + (strAnswer[m] == "" ? "未操作" : strAnswer[m]) + "】");
                                }
                                break;

                        }

                        rtb.AppendText(sb.ToString());

                        // Only a wrong answer's explanation is drawn in red. Correct answers keep
                        // the black set at the top of the loop.
                        if (result < score) rtb.SelectionColor = Color.Red;
                        rtb.AppendText(explanString);
                    }
                }
            }

            // The RTF is read before the control and fonts are disposed, since both hold GDI
            // resources.
            string rtf = rtb.Rtf;
            rtb.Dispose();
            titleFont.Dispose();
            textFont.Dispose();
            return rtf;
        }


        /// <summary>
        /// Parses strXml and writes it encrypted to fileName. Any parse or write exception returns
        /// false.
        /// </summary>
        public static bool SavePaper(string strXml, string fileName)
        {
            try
            {
                XmlDocument xmlPaper = new XmlDocument();
                CryptoFile writer = new CryptoFile();

                xmlPaper.LoadXml(strXml);

                if (xmlPaper != null) writer.Write(ref xmlPaper, fileName);

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Writes answers[i] into the Answer attribute of the i-th Subject in document order. It
        /// reports the share of answered questions through process. A missing paper file returns
        /// true with an empty process. More answers than Subjects, or a Subject without an Answer
        /// attribute, throws and returns false.
        /// </summary>
        public static bool SavePaper(string[] answers, string paperfile, out string process)
        {
            process = "";

            try
            {
                CryptoFile fileWriter = new CryptoFile();
                XmlDocument paper = new XmlDocument();

                if (File.Exists(paperfile))
                {
                    paper = fileWriter.Read(paperfile);

                    XmlNodeList nodes = paper.SelectNodes("//Subject");
                    decimal total = nodes.Count, done = 0;

                    for (int i = 0; i < answers.Length; i++)
                    {
                        nodes[i].Attributes["Answer"].Value = answers[i];
                        if (!string.IsNullOrEmpty(answers[i])) done++;
                    }

                    fileWriter.Write(ref paper, paperfile);
                    // Convert.ToInt16 rounds half to even. 7 of 12 gives 58.33, shown as "58%",
                    // and 1 of 8 gives 12.5, shown as "12%". With no Subject nodes the file is
                    // still written, then the division by zero throws and the method returns
                    // false.
                    process = Convert.ToString(Convert.ToInt16((done / total) * 100)) + "%";
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns "OK" when PaperJudger finishes the batch and "BAD" on any exception, without
        /// keeping the exception's details.
        /// </summary>
        public static string JudgePaper(string examId, string[] arrPaperFileNames)
        {
            try
            {
                PaperJudger judger = new PaperJudger();
                judger.ExecuteBatchJudge(examId, arrPaperFileNames);

                return "OK";
            }
            catch
            {
                return "BAD";
            }
        }

        /// <summary>
        /// Pulls an exam's definition, mode, mode parameters and store row from the remote server,
        /// then its paper and question tables. It imports them into the local database and a new
        /// local question store, then downloads the store's material folder into LocalWorkPath.
        /// Returns "OK" only when every step is reached.
        /// </summary>
        public static string DownLoadExam(string serverIP, int iPort, string examId, string LocalWorkPath)
        {
            // 1. 向服务端请求模型数据
            DataSet ds = DbHandler.ExecuteQuery(serverIP, iPort,
                new string[] { 
                               "select * from Exam_List where ExamId = @ExamId",
                               "select a.* from Mode_List as a inner join Exam_List as b on a.ModeId = b.ModeId  where b.ExamId = @ExamId",
                               "select a.* from Mode_Param as a inner join Exam_List as b on a.ModeId = b.ModeId  where b.ExamId = @ExamId",
                               "select a.* from Store_List as a inner join Mode_List as b on a.StoreId = b.StoreId inner join Exam_List as e on b.ModeId = e.ModeId  where e.ExamId = @ExamId"
                             },
                new string[] { "Exam_List", "Mode_List", "Mode_Param", "Store_List" },
                new SerialParameter[] { new SerialParameter("@ExamId", examId) });

            // 2. 准备题库
            DataSet storeDs;

            // 是否为网考题库
            string fileName = "";
            string storeId = "";
            // The Store_List row comes through a join from the exam's mode. With no such row,
            // FileName and storeId stay empty.
            if (ds.Tables["Store_List"].Rows.Count > 0)
            {
                fileName = ds.Tables["Store_List"].Rows[0]["FileName"].ToString().Trim();
                storeId = ds.Tables["Store_List"].Rows[0]["StoreId"].ToString().Trim();
            }

            // A store with a FileName is queried through a QuestionStoreDacRemote bound to that
            // store. Otherwise the same four tables are queried from the server database directly.
            if (fileName != "")
            {
                // 全部经DAC过滤器处理后写入客户端题库
                QuestionStoreDacRemote qsDAC = new QuestionStoreDacRemote(storeId);
                storeDs = qsDAC.ExecuteQuery(serverIP, iPort,
                                new string[] { 
                               "select * from Paper_List",
                               "select * from Paper_Questions",
                               "select * from Store_Questions",
                               "select * from Store_OprateStep"
                                         },
                                 new string[] { "Paper_List", "Paper_Questions", "Store_Questions", "Store_OprateStep" });
            }
            else
            {
                // 全部经DAC过滤器处理后写入客户端题库
                storeDs = DbHandler.ExecuteQuery(serverIP, iPort,
                                new string[] { 
                               "select * from Paper_List",
                               "select * from Paper_Questions",
                               "select * from Store_Questions",
                               "select * from Store_OprateStep"
                                         },
                                 new string[] { "Paper_List", "Paper_Questions", "Store_Questions", "Store_OprateStep" });
            }

            int iRet = 0;
            // 3. 将服务端数据写入客户端
            iRet = DbMapper.ImportInto(ds.Tables["Exam_List"]);
            // Mode data is imported only if the Exam_List import returns more than 0, and the
            // store only if the Mode_List import does too. A "BAD" result can therefore follow a
            // partly completed import.
            if (iRet > 0)
            {
                if (DbMapper.ImportInto(ds.Tables["Mode_List"]) > 0)
                {
                    DbMapper.ImportInto(ds.Tables["Mode_Param"]);
                    DbMapper.ImportInto(ds.Tables["Store_List"]);

                    // 建立一个本地题库
                    SQLiteStore store = DataBaseHandler.CreateNudeStore(storeId);

                    // Every downloaded question table is written into the store that
                    // DataBaseHandler.CreateNudeStore creates for storeId.
                    foreach (DataTable dt in storeDs.Tables)
                    {
                        store.ImportInto(dt);
                    }

                    // 从服务端下载相关题库的其他题库文件
                    SocketClient.CallDownFolderService(serverIP, iPort, "Material\\store_" + storeId, LocalWorkPath);

                    // "OK" is returned after SocketClient.CallDownFolderService copies the
                    // "Material\store_" folder for this store.
                    return "OK";
                }
            }
            return "BAD";
        }

        /// <summary>
        /// Reads AuditFlag for one school from the remote server and returns its scalar text as
        /// DbHandler gives it.
        /// </summary>
        public static string getSchlAuditInfo(string serverIP, int iPort, string schoolId)
        {
            string SQL = "select AuditFlag from Schl_BaseInfo where SchoolId = @SchoolId";
            SerialParameter[] param = { new SerialParameter("@SchoolId", schoolId) };

            return DbHandler.ExecuteScalar(serverIP, iPort, SQL, param);
        }

        /// <summary>
        /// 上传考试成绩到考试中心服务器
        /// </summary>
        /// <param name="serverIP">服务器IP</param>
        /// <param name="iPort">服务器Port</param>
        /// <param name="examID">考试ID</param>
        /// <returns>OK|BAD</returns>
        public static string UploadResult(string serverIP, int iPort, string examID)
        {
            string SQL = @"select * from Rslt_List  where ExamId = @ExamId ";
            SerialParameter[] param = { new SerialParameter("@ExamId", examID) };

            DataSet ds = QueryTables(new string[] { SQL }, new string[] { "Rslt_List" }, param);

            if (ds.Tables["Rslt_List"].Rows.Count > 0)
            {
                // Looking up DataTable columns by name ignores case, so "studentid" finds
                // StudentId. The key (studentid, name, examid) is set on the table before it is
                // sent.
                ds.Tables["Rslt_List"].PrimaryKey = new DataColumn[] {
                    ds.Tables["Rslt_List"].Columns["studentid"],
                    ds.Tables["Rslt_List"].Columns["name"],
                    ds.Tables["Rslt_List"].Columns["examid"]
                };

                int iRet = DbHandler.ImportInto(serverIP, iPort, ds.Tables["Rslt_List"]);
                return iRet > 0 ? "OK" : "BAD";
            }
            else
            {
                // No result rows return this fixed message instead of "OK" or "BAD", so callers
                // cannot treat the result as a two-value flag.
                return "所选择的考试没有成绩数据哦~~";
            }

        }

        /// <summary>
        /// 上传数据表到考试中心服务器
        /// </summary>
        /// <param name="serverIP">服务器IP</param>
        /// <param name="iPort">服务器Port</param>
        /// <param name="strTableName">数据表名</param>
        /// <returns>OK|BAD</returns>
        public static string UploadData(string serverIP, int iPort, string strTableName)
        {
            // The table name is used both in the select and as the DataTable name, so the later
            // lookup by strTableName finds the rows.
            string SQL = string.Format(@"select * from {0} ", strTableName);

            DataSet ds = DbMapper.ExecuteQuery(SQL, strTableName);

            if (ds.Tables[strTableName].Rows.Count > 0)
            {
                int iRet = DbHandler.ImportInto(serverIP, iPort, ds.Tables[strTableName]);
                return iRet > 0 ? "OK" : "BAD";
            }
            else
            {
                // An empty table returns this message instead of "OK" or "BAD".
                return "无数据用于上报。";
            }
        }

        /// <summary>
        /// 刷新考生证件照
        /// </summary>
        public static bool RefreshCapture(byte[] content, string ExamId, string StudentID)
        {
            // Unlike UpdatePhoto, which writes every exam row for the student, this replaces the
            // photo only on the row for ExamId. Returns true when ExecCommand reports more than 0.
            SerialParameter[] param = { new SerialParameter("@pic", content),
                                        new SerialParameter("@StudentId", StudentID),
                                        new SerialParameter("@ExamId", ExamId) };
            string SQL = "update Stdnt_ExamInfo set Photo=@pic where StudentId=@StudentId and ExamId = @ExamId";

            return DbMapper.ExecCommand(SQL, param) > 0 ? true : false;
        }

        public static void SaveCapture(byte[] content, string ExamId, string StudentID)
        {
            // Writes to PaperPath\ExamId\StudentID, which must already exist or File.WriteAllBytes
            // throws DirectoryNotFoundException.
            string filename = SysEnv.PaperPath + "\\" + ExamId + "\\" + StudentID + "\\" + StudentID + ".bmp";
            // The stamp has one-second precision, so two captures within the same second write the
            // same stamped file.
            string stampedFileName = SysEnv.PaperPath + "\\" + ExamId + "\\" + StudentID + "\\" + StudentID + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp";

            // The fixed-name file always holds the latest capture, while each stamped copy keeps a
            // history.
            File.WriteAllBytes(filename, content);

            File.WriteAllBytes(stampedFileName, content);
        }

        #endregion

        #region 考试中心端通讯对象方法

        public static string getSysParamValue(string paramName)
        {
            string SQL = @"select ParaValue from Sys_Param where ParaName = @ParaName";
            SerialParameter[] param = { new SerialParameter("@ParaName", paramName) };

            object o = DbMapper.ExecuteScalar(SQL, param);

            // A missing parameter returns "", unlike getControlFlag, which defaults to "1".
            return o == null ? "" : o.ToString();
        }

        /// <summary>
        /// REPLACE INTO inserts or overwrites a row. It overwrites only when ParaName is covered by
        /// a unique or primary key; otherwise each call adds another row.
        /// </summary>
        public static int setSysParamValue(string paramName, string paraValue)
        {
            string SQL = @"replace into Sys_Param(ParaName,ParaValue) values(@ParaName,@ParaValue)";
            SerialParameter[] param = { new SerialParameter("@ParaName", paramName),
                                        new SerialParameter("@ParaValue", paraValue) };

            return DbMapper.ExecCommand(SQL, param);
        }

        #endregion
    }
}
