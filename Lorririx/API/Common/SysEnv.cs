/*
 * Holds process-wide mutable settings as static fields: the service address and port used by
 * SocketClient, the database source and connection string, product and registration data, and the
 * signed-in user. Nothing here loads or checks these values. They stay as empty strings, false or
 * zero until other code assigns them.
 */
using System;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 系统全局环境变量
    /// </summary>
    public static class SysEnv
    {
        public static string AppPath = "";          //应用程序目录
        public static string PaperPath = "";        //试卷目录
        public static string DataSourse = "";       //数据源类型：SQLITE、MYSQL、SQLSERVER
        public static string ConnString = "";       //数据库连接串
        public static string ServerIP = "";         //考试服务地址
        /// <summary>
        /// The port is stored as text, and SocketClient converts it with Func.ConvertToInt32 each
        /// time it is used.
        /// </summary>
        public static string SocketPort = "";       //考试服务端口
        public static string Authorize = "";        //授权标志
        public static string Customer = "";         //用户单位
        public static string ProdName = "";         //产品名称
        public static string ProdID = "";           //产品编号
        public static string LOGO = "";             //标志
        public static bool IsReg = false;           //是否注册
        public static string RegCode = "";          //注册码
        public static int PersonCapacity = 0;       //最大考生数
        public static string UserId = "";           //当前用户
        public static string UserRole = "";         //当前用户角色
        public static string UserGroup = "";        //当前用户组别
        public static string lastBakTime = "";      //上次备份日期
    }
}
