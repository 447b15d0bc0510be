/*
 * Data access for user accounts and roles: static methods on UserDal build SQL against Sys_User,
 * Sys_Role and Stdnt_Group and hand it, with named SerialParameter values, to DbHandler. Queries
 * come back as DataSets for display, and writes and checks come back as bools derived from
 * affected-row counts or scalar results. RoleEntity carries the four Sys_Role columns into
 * AddRole, UpdateRole and DelRole. No state is kept between calls; setPassword calls IsUserIdExist
 * to choose between updating and inserting.
 */
using System;
using Lorririx.API.Common;
using System.Data;

namespace Lorririx.NetExam
{
    public class UserEntity
    {




    }
    /// <summary>
    /// Holds one Sys_Role row; each property maps to the column of the same name, and Power is kept
    /// as a string and passed through unchanged.
    /// </summary>
    public class RoleEntity
    {
        private string _roleId;

        public string RoleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private string _roleName;

        public string RoleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }
        private string _descript;

        public string Descript
        {
            get { return _descript; }
            set { _descript = value; }
        }
        private string _power;

        public string Power
        {
            get { return _power; }
            set { _power = value; }
        }


    }

    /// <summary>
    /// 与用户管理相关的数据处理,如账号，权限设置等
    /// </summary>
    public class UserDal
    {
        public UserDal()
        {

        }

        public static DataSet ReadRoleInfo()
        { 

            // Both queries run in one ExecuteQuery call, and each result table takes the name at
            // the same position in tableNames.
            string[] strSql = new string[]{"select * from Sys_Role","select GroupId,GroupName,SchoolId from Stdnt_Group"};

            string[] tableNames = new string[2] { "Sys_Role", "Stdnt_Group"}; 
            DataSet data = DbHandler.ExecuteQuery(strSql, tableNames);
            // An empty GroupId/GroupName row is put first in the group table; SchoolId is left at
            // the column default.
            DataRow dr = data.Tables["Stdnt_Group"].NewRow();
            dr["GroupId"] = "";
            dr["GroupName"] = "";
            data.Tables["Stdnt_Group"].Rows.InsertAt(dr, 0);
            // AcceptChanges marks the inserted row Unchanged instead of Added, so it no longer
            // shows up as a pending change in the DataSet.
            data.AcceptChanges();
            return data;
        }
        /// <summary>
        /// 登陆验证～
        /// </summary>
        /// <param name="strUid">账户名</param>
        /// <param name="strPwd">密码</param>
        /// <returns>返回bool型结果～</returns>
        public static bool Login(string strUid, string strPwd)
        {
            // The password is compared exactly as stored, so a login succeeds only when one or
            // more rows match both the id and the password.
            SerialParameter[] parameters = { new SerialParameter("@uid", strUid), new SerialParameter("@pwd", strPwd) };
            string strSql = "select count(*) from SYS_USER where UserId=@uid and Pwd=@pwd";
            string count = DbHandler.ExecuteScalar(strSql, parameters);

            return Func.ConvertToInt32(count) > 0;
        }

        /// <summary>
        /// Returns true when Sys_User has any rows. A scalar that cannot be trimmed and parsed is
        /// reported as a general Exception with the message below.
        /// </summary>
        public static bool getUser()
        {
            string strSql = string.Format("select count(*) from Sys_User");
            string count = DbHandler.ExecuteScalar(strSql);
            try
            {
                return int.Parse(count.Trim()) > 0;
            }
            catch
            {
                throw new Exception("用户信息读取失败！");
            }
        }

        //新建密码，如果未输入用户编号，则默认插入
        public static bool setPassword(string UserId, string Pwd)
        {
            // Three cases: an empty id gets a new Func.ShortGuid and is inserted as role '1'; an
            // existing id has only Pwd updated; an unknown non-empty id is inserted under that id,
            // also as role '1'.
            string strSql;

            if (UserId == string.Empty)
            {
                UserId = Func.ShortGuid();
                strSql = "insert into SYS_USER(UserID,UserName,Role,Pwd) values(@uid,'超级用户','1',@pwd)";
            }
            else if (IsUserIdExist(UserId))
            {
                strSql = "update SYS_USER set Pwd=@pwd where UserID = @uid";
            }
            else
                strSql = "insert into SYS_USER(UserID,UserName,Role,Pwd) values(@uid,'超级用户','1',@pwd)";

            SerialParameter[] param = {
                                   new SerialParameter("@uid",UserId),
                                   new SerialParameter("@pwd",Pwd)
                               };
            // True only when ExecCommand reports one or more rows affected, which is the same rule
            // every write method below uses.
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }
        public static bool IsAdminExist()
        {
            // Looks for any user with role '1', the role setPassword gives to the accounts it
            // inserts.
            string sql = "select 1 from Sys_User where Role = '1'";

            string result = DbHandler.ExecuteScalar(sql);

            // Any scalar result other than string.Empty counts as a match; the returned value
            // itself is not read.
            if (result != string.Empty)
                return true;
            else
                return false;

        }
        public static bool IsUserIdExist(string UserId)
        {
            // The same existence test as IsAdminExist, keyed on UserId; setPassword uses it to
            // choose update over insert.
            string sql = "select 1 from Sys_User where UserId = @uid";
            SerialParameter[] param = { new SerialParameter("@uid", UserId) };

            string result = DbHandler.ExecuteScalar(sql, param);

            if (result != string.Empty)
                return true;
            else
                return false;

        }
        public static bool IsUserNameExist(string UserName)
        {
            // The same existence test, keyed on UserName.
            string sql = "select 1 from Sys_User where UserName = @uname";
            SerialParameter[] param = { new SerialParameter("@uname", UserName) };

            string result = DbHandler.ExecuteScalar(sql, param);

            if (result != string.Empty)
                return true;
            else
                return false;

        }

        public static System.Data.DataSet getUserList()
        {
            // Left joins keep users whose Role or GroupId has no match, leaving RoleName, Power
            // and GroupName null for them; rows are ordered by Role, and the result table is named
            // Sys_User.
            string sql = "select a.*,b.RoleName,b.Power,c.GroupName from Sys_User as a left join Sys_Role as b on a.Role = b.RoleId left join Stdnt_Group c on a.GroupId = c.GroupId order by a.Role";
            return DbHandler.ExecuteQuery(sql, "Sys_User");
        }

        public static bool DelUser(string userId)
        {
            // Returns false when no user has that id, since zero rows are affected.
            string strSql = "delete from Sys_User where userid = @uid";
            SerialParameter[] param = { new SerialParameter("@uid", userId) };

            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }

        public static bool AddUser(string userId, string userName, string roleId, string pwd,string groupId)
        {
            // The caller supplies every column, including UserId; no existence check is made here
            // first.
            string strSql = "insert into SYS_USER(UserId,UserName,Role,Pwd,GroupId) Values(@uid,@uname,@roleId,@pwd,@groupId)";

            SerialParameter[] param={
                                   new SerialParameter("@uid",userId),
                                   new SerialParameter("@uname",userName),
                                   new SerialParameter("@roleId",roleId),
                                   new SerialParameter("@pwd",pwd),
                                   new SerialParameter("@groupId",groupId)
                               };
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }
        //不保存登录密码
        public static bool UpdateUser(string userId, string userName, string roleId,string groupId)
        {
            // Pwd is not in the SET list, so passwords change only through setPassword.
            string strSql = "update SYS_USER set UserName=@uname, Role=@roleId,GroupId = @groupId where UserId = @uid";
            SerialParameter[] param = { 
                                   new SerialParameter("@uid",userId),
                                   new SerialParameter("@uname",userName),
                                   new SerialParameter("@roleId",roleId),
                                  new SerialParameter("@groupId",groupId)
                               };
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }

        public static bool AddRole(RoleEntity role)
        {
            string strSql = "insert into Sys_Role(RoleId,RoleName,Descript,Power) Values(@RoleId,@RoleName,@Descript,@Power)";

            SerialParameter[] param={
                                   new SerialParameter("@RoleId",role.RoleId),
                                   new SerialParameter("@RoleName",role.RoleName),
                                   new SerialParameter("@Descript",role.Descript),
                                   new SerialParameter("@Power",role.Power)
                               };
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }

        public static bool UpdateRole(RoleEntity role)
        {
            // Rows are matched on RoleId, so this method cannot change a role's id.
            string strSql = "update Sys_Role set RoleName=@RoleName, Descript=@Descript,Power = @Power where RoleId = @RoleId";
            SerialParameter[] param = { 
                                   new SerialParameter("@RoleId",role.RoleId),
                                   new SerialParameter("@RoleName",role.RoleName),
                                   new SerialParameter("@Descript",role.Descript),
                                   new SerialParameter("@Power",role.Power)
                               };
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }
        public static bool DelRole(RoleEntity role)
        {
            // Only RoleId is read from the entity; the other properties are ignored.
            string strSql = "delete from Sys_Role where RoleId = @RoleId";
            SerialParameter[] param = { 
                                   new SerialParameter("@RoleId",role.RoleId)
                               };
            return DbHandler.ExecCommand(strSql, param) > 0 ? true : false;
        }

    }
}
