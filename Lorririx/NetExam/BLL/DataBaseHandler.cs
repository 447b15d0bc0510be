/*
 * Creates, registers, copies, restores, deletes and backs up question stores, and runs one-off
 * upgrade scripts. Each store is its own database or database file: SysEnv.DataSourse decides
 * whether it is a SQL Server or MySQL database named Store_<id> or a SQLite file store_<id>.db
 * under AppPath\data, and each created store gets a Material\store_<id> folder. Store_List in the
 * system database, reached through DbMapper, is the shared registry that links a StoreId to the
 * FileName later used to find, drop or delete the store. Most public methods catch exceptions and
 * report failure through their return value, usually a string starting with "BAD:", an empty
 * string, -1 or null. Success returns either "OK" or the new store id.
 */
using System;

using Lorririx.API.Common;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 数据库访问操作
    /// </summary>
    public class DataBaseHandler
    {
        //*************************数据库私有操作**********************/
        //生成一个新的题库编号
        private static string GenNewStoreId()
        {
            // The id from Func.ShortGuid becomes the StoreId and is reused as the suffix of the
            // database name, the database file name and the Material folder.
            return Func.ShortGuid();
        }

        //SQL字符串转义
        private static string SqlText(string value)
        {
            // Doubling single quotes lets a value sit inside a '...' SQL literal, e.g. it's
            // becomes it''s. Null passes through as null, and string.Format then renders it as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        //数据库名称加引号
        private static string QuoteDbName(string dbName)
        {
            // A null name is returned unchanged.
            if (dbName == null) return dbName;
            // MySQL quotes identifiers with backticks and doubles any backtick inside. Every other
            // source gets brackets with ] doubled, e.g. Store_a]b becomes [Store_a]]b].
            if (SysEnv.DataSourse.ToUpper() == "MYSQL")
                return "`" + dbName.Replace("`", "``") + "`";
            return "[" + dbName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Counts Store_List names that start with storeName, through a LIKE prefix match. A search
        /// for "Math" therefore also counts "Math2" and "Mathematics". IncludeStore appends this
        /// count to the incoming name.
        /// </summary>
        private static int getStoreSameNameCount(string storeName)
        {
            string cmdtext = string.Format("select count(StoreName) from Store_List where StoreName like '{0}%'", SqlText(storeName));
            object objResult = DbMapper.ExecuteScalar(cmdtext);
            // The scalar is converted to text and then parsed by Func.ConvertToInt32.
            return Func.ConvertToInt32(objResult.ToString());
        }

        //取得题库中最大题目编号
        private static string GetMaxQuestionId(QuestionStoreDac store)
        {
            // Reads max(QuesId) from the store's own Store_Questions table, through the given
            // store connection rather than DbMapper.
            string cmdtext = "select max(QuesId) from Store_Questions";
            return store.ExecuteScalar(cmdtext).ToString();
        }

        //试题是否正在使用
        private static bool IsInUsed(string storeId)
        {
            // A store counts as in use when any Mode_List row references its StoreId. DelStore
            // refuses to delete such a store.
            string cmdtext = "select count(*) from Mode_List where StoreId = '"+SqlText(storeId)+"'";
            object objResult = DbMapper.ExecuteScalar(cmdtext);
            return Func.ConvertToInt32(objResult.ToString()) > 0 ? true: false;
        }

        private static void CreateDir(string path)
        {
            // Directory.CreateDirectory creates every missing parent and does nothing if the
            // folder already exists.
            Directory.CreateDirectory(path);
        }
        private static void CreateFile(string path)
        {
            // For a missing file, the parent folder is found by cutting at the last backslash, so
            // the path must contain one. Both branches call File.Create, which truncates an
            // existing file to zero length.
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path.Substring(0, path.LastIndexOf("\\")));
                File.Create(path);
            }
            else
                File.Create(path);
        }

        //***************************************************************************************//
        //创建一个题库
        //***************************************************************************************//
        //  函数：CreateNewStore
        //  参数：UserId
        //        ProdID
        //        StoreName:题库名称
        //  返回：BAD:+错误信息 OK:创建成功
        //***************************************************************************************//
        public static string CreateNewStore(string userId, string prodId, string storeName)
        {
            // The source is compared case-insensitively. Any value other than SQLSERVER or MYSQL
            // falls through to the SQLite branch.
            if (SysEnv.DataSourse.ToUpper() == "SQLSERVER")
            {
                return CreateSqlserverStore(userId, prodId, storeName);
            }
            else if (SysEnv.DataSourse.ToUpper() == "MYSQL")
            {
                return CreateMySqlStore(userId, prodId, storeName);
            }
            else
            {
                return CreateSQLiteStore(userId, prodId, storeName);
            }
        }

        //***************************************************************************************//
        //创建一个题库
        //***************************************************************************************//
        //  函数：CreateSqlserverStore
        //  参数：UserId
        //        ProdID
        //        StoreName:题库名称
        //  返回：BAD:+错误信息 OK:创建成功
        //***************************************************************************************//
        private static string CreateSqlserverStore(string UserId, string ProdID, string storeName)
        {
            string result;
            try
            {
                // Order here is: create the database, register it in Store_List, build its tables,
                // then create the material folder.
                string strNewMarkId = GenNewStoreId();
                string dbName = "Store_" + strNewMarkId;
                string appPath = SysEnv.AppPath;
                string docFolder = appPath + "\\Material"+"\\store_"+strNewMarkId;
                // An ExecCommand result of -1 counts as failure. Nothing has been registered yet,
                // so the method simply returns.
                if (DbMapper.ExecCommand(string.Format("create database [{0}]",dbName)) == -1)
                    return "BAD:题库创建失败。";
                string cmdText = "insert into Store_List(StoreId,StoreName,CreateDate,FileName,UserId,MasterId) values('{0}','{1}','{2}','{3}','{4}','{5}')";
                // CreateDate is stored as yyyy-MM-dd text. FileName holds the bare database name,
                // which DelStore later drops by name.
                DbMapper.ExecCommand(string.Format(cmdText,strNewMarkId,SqlText(storeName), DateTime.Now.ToString("yyyy-MM-dd"), dbName,SqlText(UserId),SqlText(ProdID)));
                // SqlDbStore is opened on the new database, and its CreateNewStore builds the
                // store's tables.
                SqlDbStore db = new SqlDbStore(dbName);
                db.CreateNewStore();
                if (!Directory.Exists(docFolder)) Directory.CreateDirectory(docFolder);
                // On success the method returns the new id itself, not "OK", so callers tell
                // failure apart by the BAD: prefix.
                result = strNewMarkId;
            }
            catch (Exception err)
            {
                // The exception text follows BAD:. Steps that already completed, such as a
                // registered row, stay in place.
                result = "BAD:" + err.Message;
            }
            return result;
        }

        //***************************************************************************************//
        //创建一个新的题库
        //***************************************************************************************//
        //  函数：CreateSQLiteStore
        //  参数：UserId
        //        ProdID
        //        StoreName:题库名称
        //  返回：BAD:+错误信息 OK:创建成功
        //***************************************************************************************//
        private static string CreateSQLiteStore(string UserId, string ProdID, string storeName)
        {
            string result;
            try
            {
                string strNewMarkId =GenNewStoreId();
                // Only the bare file name store_<id>.db goes into Store_List. getDbFullFileName
                // later rebuilds the full path under AppPath\data from it.
                string dbName = "store_" + strNewMarkId + ".db";
                string appPath = SysEnv.AppPath;
                string docFolder = appPath + "\\Material" + "\\store_" + strNewMarkId;
                string fileName = appPath + "\\data" + "\\" + dbName;

                //创建试题库
                SQLiteStore db = new SQLiteStore(fileName);
                // Unlike the server branches, the file and its tables are created before the
                // Store_List row is written. A failure here therefore leaves no registry row.
                db.CreateNewStore();

                //创建目录  
                if (!Directory.Exists(docFolder)) Directory.CreateDirectory(docFolder);

                //更新节点
                string cmdText = "insert into Store_List(StoreId,StoreName,CreateDate,FileName,UserId,MasterId) values('{0}','{1}','{2}','{3}','{4}','{5}')";
                DbMapper.ExecCommand(string.Format(cmdText,strNewMarkId,SqlText(storeName), DateTime.Now.ToString("yyyy-MM-dd"), dbName, SqlText(UserId), SqlText(ProdID)));
                result = strNewMarkId;
            }
            catch (Exception err)
            {
                result = "BAD:" + err.Message;
            }
            return result;
        }

        //***************************************************************************************//
        //创建一个题库
        //***************************************************************************************//
        //  函数：CreateMySqlStore
        //  参数：UserId
        //        ProdID
        //        StoreName:题库名称
        //  返回：BAD:+错误信息 OK:创建成功
        //***************************************************************************************//
        private static string CreateMySqlStore(string UserId, string ProdID, string storeName)
        {
            string result;
            try
            {
                string strNewMarkId = GenNewStoreId();
                string dbName = "Store_" + strNewMarkId;
                string appPath = SysEnv.AppPath;
                string docFolder = appPath + "\\Material" + "\\store_" + strNewMarkId;
                // The MySQL database is created with the utf8 character set and utf8_general_ci
                // collation. As in the SQL Server branch, a -1 result stops the method before
                // anything is registered.
                if (DbMapper.ExecCommand(string.Format("create database `{0}`  DEFAULT CHARACTER SET utf8 COLLATE utf8_general_ci", dbName)) == -1)
                    return "BAD:题库创建失败。";
                string cmdText = "insert into Store_List(StoreId,StoreName,CreateDate,FileName,UserId,MasterId) values('{0}','{1}','{2}','{3}','{4}','{5}')";
                DbMapper.ExecCommand(string.Format(cmdText, strNewMarkId, SqlText(storeName), DateTime.Now.ToString("yyyy-MM-dd"), dbName, SqlText(UserId), SqlText(ProdID)));
                // MySqlDbStore is opened on the new database, and its CreateNewStore builds the
                // tables.
                MySqlDbStore db = new MySqlDbStore(dbName);
                db.CreateNewStore();
                if (!Directory.Exists(docFolder)) Directory.CreateDirectory(docFolder);
                result = strNewMarkId;
            }
            catch (Exception err)
            {
                result = "BAD:" + err.Message;
            }
            return result;
        }

        //***************************************************************************************//
        //创建一个新的题库
        //***************************************************************************************//
        //  函数：CreateNudeStore
        //  参数：StoreId
        //  返回：系统库对象
        //***************************************************************************************//
        public static SQLiteStore CreateNudeStore(string storeId)
        {
            try
            {
                // Uses the same file and folder layout as CreateSQLiteStore, but with a
                // caller-supplied id and no Store_List row. The caller gets the SQLiteStore object
                // back, or null on any exception.
                string dbName = "store_" + storeId + ".db";
                string appPath = SysEnv.AppPath;
                string docFolder = appPath + "\\Material" + "\\store_" + storeId;
                string fileName = appPath + "\\data" + "\\" + dbName;

                //创建试题库
                SQLiteStore db = new SQLiteStore(fileName);
                db.CreateNewStore();

                //创建目录  
                if (!Directory.Exists(docFolder)) Directory.CreateDirectory(docFolder);
                return db;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //***************************************************************************************//
        //挂接一个题库
        //***************************************************************************************//
        //  函数：AttachStore
        //  参数：StoreName,FileName,UserId,ProdID
        //  返回：None
        //***************************************************************************************//
        public static string AttachStore(string storeName, string fileName,string userId,string prodId)
        {
            // A fresh id is generated even when the file turns out to be missing, and it is then
            // discarded.
            string strNewMarkId = GenNewStoreId();
            // fileName may be rooted or relative to the data folder. It is stored in Store_List as
            // given; only the existence check uses the expanded path.
            string fullFileName = getDbFullFileName(fileName);
            string sql = "insert into Store_List(StoreId,StoreName,CreateDate,FileName,UserId,MasterId) values('{0}','{1}','{2}','{3}','{4}','{5}')";
            string eMarkSql=string.Format(sql,strNewMarkId,SqlText(storeName), DateTime.Now.ToString("yyyy-MM-dd"), SqlText(fileName),SqlText(userId),SqlText(prodId));
            // Only the file's existence is checked before the store is registered.
            if (File.Exists(fullFileName))
            {
                DbMapper.ExecCommand(eMarkSql);
                return strNewMarkId;
            }
            else
            {
                return "BAD:文件不存在。";
            }
        }

        //***************************************************************************************//
        //题库复制
        //***************************************************************************************//
        //  函数：CopyStore
        //  参数：源题库编号（SourceStoreId：），目标题库编号（TargetStoreId）
        //  返回：无
        //***************************************************************************************//
        public static string CopyStore(string sourceStoreId, string targetStoreId)
        {
            try
            {
                // QuesId is not selected, so copied questions carry no ids from the source store.
                // The knowledge-point query takes every column.
                string[] sqlCmds = { "select Descript,Content,Option1,Option2,Option3,Option4,Option5,Option6,QuesType,KnowRange,EasyLevel,[imagePath],[QuesKey] from Store_Questions"
                                   , "select * from Store_KownPoint" };
                string[] tableName = { "Store_Questions", "Store_KownPoint" };
                // Source and target are opened as separate QuestionStoreDac instances by store id.
                // Both result tables are loaded into one DataSet first.
                QuestionStoreDac source = new QuestionStoreDac(sourceStoreId);
                DataSet sourceDs = source.ExecuteQuery(sqlCmds, tableName);
                QuestionStoreDac target = new QuestionStoreDac(targetStoreId);
                //节点知识题目复制
                target.ImportInto(sourceDs.Tables["Store_Questions"]);
                //知识点复制
                target.ImportInto(sourceDs.Tables["Store_KownPoint"]);
                return "OK";
            }
            catch (Exception err)
            {
                return "BAD:" + err.Message;
            }
        }

        //********************************************************
        //函数名：IncludeStore(字符串函数)
        //日  期：2010-9-9
        //参  数：
        //        题库名称：StoreName
        //        文件名：StoreFileName
        //        文件夹：DocFolder    
        //返回值：
        //        OK
        //********************************************************         
        public static string IncludeStore(string storeName, string storeFileName, string docFolder)
        {
            // The new id names both the copied database file and the new material folder.
            string strNewId = GenNewStoreId();

            int sameNameCount = getStoreSameNameCount(storeName);
            // If two existing names start with "Math", an incoming "Math" is registered as
            // "Math2".
            if (sameNameCount > 0) storeName += sameNameCount.ToString();

            //创建新数据库文件
            string newDbName = SysEnv.AppPath + "\\data" + "\\" + "store_" + strNewId + storeFileName.Substring(storeFileName.LastIndexOf('.'));
            //创建新的文件夹
            string newFolderName = SysEnv.AppPath + "\\Material" + "\\store_" + strNewId;
            try
            {
                // Copying is skipped when the source already is the target path. When it runs, the
                // copy overwrites any existing file.
                if (storeFileName != newDbName)
                {
                    File.Copy(storeFileName, newDbName,true);
                }
                if (docFolder != newFolderName)
                {
                    // An existing target folder is removed first, so the copied material starts
                    // from an empty folder.
                    if (Directory.Exists(newFolderName)) Directory.Delete(newFolderName, true);
                    FileSystemHelper.CopyDir(docFolder, newFolderName);
                }
                string cmdText = "insert into Store_List(StoreId,StoreName,CreateDate,FileName,UserId,MasterId) values('{0}','{1}','{2}','{3}','{4}','{5}')";
                // Unlike the other creators, FileName stores the full path, and UserId and
                // MasterId stay empty. getDbFullFileName keeps rooted paths unchanged, so lookups
                // still resolve.
                string sqlCmd = string.Format(cmdText,strNewId,SqlText(storeName), DateTime.Now.ToString("yyyy-MM-dd"), SqlText(newDbName), "", "");
                DbMapper.ExecCommand(sqlCmd);
                return strNewId;
            }
            catch (Exception)
            {
                // Failure here is reported as an empty string rather than a BAD: message.
                return "";
            }
        }

        //***************************************************************************************//
        //题库数据还原
        //***************************************************************************************//
        //  函数：Restore(无返回值) *
        //  参数：StoreId:题库编号 * 
        //        backFile:备份文件 *
        //        storeFile:原文件 *
        //***************************************************************************************//
        public static void Restore(string storeId, string backFile, string storeFile)
        {
            try
            {
                // Opening the backup and querying Store_Questions proves it is a readable store
                // before the original is replaced; if it throws, the original stays in place.
                QuestionStoreDac store = new QuestionStoreDac(backFile);
                store.ExecuteScalar("select 1 from Store_Questions");
                store.Close();
                // The backup replaces the store file in one step, so a failed replace leaves the
                // original in place; a missing store file is simply moved into place. All errors are
                // swallowed.
                if (File.Exists(storeFile)) File.Replace(backFile, storeFile, null);
                else File.Move(backFile, storeFile);
            }
            catch
            {
            }
        }

        //***************************************************************************************//
        //删除一个题库
        //***************************************************************************************//
        //  函数：DelStore(字符串函数)
        //  参数：StoreId
        //  返回：BAD:未知错误
        //        BAD:题库已被引用，不允许删除。
        //***************************************************************************************//
        //删除题库
        public static string DelStore(string storeId, string storeFileName)
        {
            try
            {
                // The usage check runs before anything is removed, so a referenced store is left
                // fully intact.
                if (IsInUsed(storeId))
                {
                    // This refusal has no BAD: prefix, so callers must compare the result with
                    // "OK" to detect it.
                    return "题库已被试卷模板引用，不允许删除。";
                }
                if (SysEnv.DataSourse.ToUpper() == "SQLSERVER" || SysEnv.DataSourse.ToUpper() == "MYSQL")
                {
                    // For server sources, the Store_List FileName holds the database name, and
                    // QuoteDbName wraps it for the active dialect.
                    DbMapper.ExecCommand("drop database " + QuoteDbName(storeFileName));
                }
                else
                {
                    // For file-based stores, the stored name is expanded to a full path before the
                    // file is deleted.
                    string fullFileName = getDbFullFileName(storeFileName);
                    FileSystemHelper.DeleteFile(fullFileName);
                }
                // The registry row is removed last, only after the database or file removal has
                // not thrown.
                DbMapper.ExecCommand("delete from Store_List where StoreId = '" + SqlText(storeId) + "'");
                return "OK";
            }
            catch (Exception err)
            {
                return "BAD:" + err.Message;
            }
        }

        //压缩备份数据库
        public static string BackupDatabase(string dbfile) {
            // Only file-based sources are handled. The whole AppPath\data folder is compressed
            // into TEMP\DataBackup.rar, replacing any earlier archive. Server sources get "".
            if (SysEnv.DataSourse.ToUpper() != "SQLSERVER" && SysEnv.DataSourse.ToUpper() != "MYSQL"){
                try {
                    string sourcePath = SysEnv.AppPath + "\\data";
                    string destfile = SysEnv.AppPath + "\\TEMP" + "\\DataBackup.rar";
                    if (File.Exists(destfile))
                        File.Delete(destfile);
                    // The archive path is returned whatever Compress reports; only an exception
                    // yields "".
                    FileSystemHelper.Compress(sourcePath, destfile);
                    return destfile;
                }
                catch {
                    return "";
                }
            }
            else {
                return "";
            }
        }

        public static string backupSysDataBase(string appPath)
        {
            try
            {
                // getDbPath picks the MySQL data folder or AppPath\data, matching the active
                // source.
                string sourcePath = getDbPath();
                // A timestamp down to the second keeps each backup in a separate file under
                // data_bak.
                string destFile = appPath + string.Format("\\data_bak\\系统数据备份({0}).bak", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                FileSystemHelper.CreateDir(appPath + "\\data_bak");
                // Here Compress's boolean result decides between returning the archive path and
                // "".
                if (FileSystemHelper.Compress(sourcePath, destFile))
                    return destFile;
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

         //解压数据库(字符串)
        public static string RestoreDatabase(string backupfile, string dbfile)
        { 
            if (File.Exists(backupfile))
            {
                try
                {
                    // The archive is unpacked into the application folder itself, so its entries
                    // are placed relative to AppPath.
                    FileSystemHelper.DeCompress(backupfile, SysEnv.AppPath);
                    return "OK";
                }
                catch (Exception err)
                {
                    return "BAD:" + err.Message;
                }
            }
            else
            {
                // A missing backup file is reported with a message about a failed upload.
                return "BAD:文件上传失败。";
            }
        }
        //****************************************************************************//
        //                           升级程序使用的函数                               //
        //****************************************************************************//
        //应用程序版本升级
        public static string UpdateProductInfo(string oldProdId, string newProdId)
        {
            // None of the updates has a WHERE clause, so every row in each of the five tables
            // receives the new product id.
            string[] sqls ={ string.Format("update Schl_Baseinfo set schoolId = '{0}'", SqlText(newProdId))
                               , string.Format("update Stdnt_BaseInfo set SchoolId = '{0}' ", SqlText(newProdId))
                               , string.Format("update Store_List set MasterId = '{0}'",SqlText(newProdId))
                               , string.Format("update Mode_List set Master = '{0}'",SqlText(newProdId))
                               , string.Format("update Rslt_List set SchoolId = '{0}'",SqlText(newProdId))           
                           };
            // All five statements go to the array overload of ExecCommand. Its result is not
            // checked, and "OK" is returned.
            DbMapper.ExecCommand(sqls);
            return "OK";
        }

        //***************************************************************************************//
        //获取文件列表
        //***************************************************************************************//
        //  函数：getFileList(字符串函数)
        //  参数：文件路径
        //  返回：多个属性的文件描述字符串，包括文件名，大小，创建时间
        //***************************************************************************************//
        //获取文件列表
        public  static string getFileList(string path)
        {
            // Each entry is name:sizeInKB:date, and entries are joined by |. For example, a
            // 5000-byte file a.db gives "a.db:4:..." because 5000/1024 is 4 in integer division.
            // Files under 1 KB show 0.
            string result = "";
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                foreach (string fileName in files)
                {
                    FileInfo fInfo = new FileInfo(fileName);
                    result = result + fInfo.Name + ":" + fInfo.Length / 1024 + ":" + fInfo.CreationTime.ToShortDateString() + "|";
                }
            }
            // TrimEnd drops the trailing separator. A missing folder yields "".
            return result.TrimEnd('|');
        }

        //获取文件列表
        public static string getFileList(string path, string searchPatterm)
        {
            string result = "";
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path,searchPatterm);
                foreach (string fileName in files)
                {
                    FileInfo fInfo = new FileInfo(fileName);
                    // The time uses dots, as in HH.mm.ss, which keeps ':' free as the field
                    // separator. Only files matching searchPatterm are listed.
                    result = result + fInfo.Name + ":" + fInfo.Length / 1024 + ":" + fInfo.CreationTime.ToString("yyyy-MM-dd HH.mm.ss") + "|";
                }
            }
            return result.TrimEnd('|');
        }

        //***************************************************************************//
        //题目转换
        //***************************************************************************//
        public static int UpgradeStore(string storeId)
        {
            // Counts updated rows, as summed from ExecCommand results.
            int result = 0;
            try
            { 
            string cmdText = "select * from Store_Questions";
            QuestionStoreDac store = new QuestionStoreDac(storeId);
            DataSet ds = store.ExecuteQuery(cmdText, "Store_Questions");
            foreach(DataRow dr in ds.Tables["Store_Questions"].Rows)
            {
                // Only content that starts with the RTF header {\rtf1 is converted to HTML.
                // Converted rows no longer match, so a second run skips them.
                if (dr["Content"].ToString().StartsWith("{\\rtf1"))
                {
                    string sqlCmd = "update Store_Questions set Content=@_content where QuesId=@_id";
                    SerialParameter[] ps = { new SerialParameter("@_content", Func.Rtf2Html(dr["Content"].ToString()))
                                            , new SerialParameter("@_id",dr["QuesId"].ToString()) };
                    // The new content and the id are passed as parameters rather than spliced into
                    // the SQL text.
                    result += store.ExecCommand(sqlCmd, ps);
                }
            }
            }
            catch
            {
                // Any exception sets the result to -1, and updates made before the failure stay in
                // place.
                result = -1;
            }
            return result;
        }

        //数据库升级
        public static void UpgradeDB()
        {
            // Each statement adds one column to the system database.
            string[] sqls = { "alter table stdnt_baseinfo add CardId varchar(18)"
                                  , "alter table Paper_List add FilePath varchar(255)"
                                  , "alter table Exam_List add RetryTimes int"
                                  , "alter table Stdnt_ExamInfo add Photo BLOB"
                                  , "alter table Exam_List add Range varchar(200)"
                            };
            foreach (string cmd in sqls)
            {
                // Each statement runs in its own try, so one that throws, for example because the
                // column already exists, does not stop the rest. This lets the method run again.
                try
                {
                    DbMapper.ExecCommand(cmd);
                }
                catch { }
            }
        }

        //////////////////////////////////////////////////////公共类方法/////////////////
        //名称：将文件名转换成完整路径文件
        //参数：文件名
        //返回：完整路径文件名

        public static string getDbFullFileName(string db_name) {
            // '>' is turned into ':', so "D>\stores\a.db" becomes the rooted path "D:\stores\a.db"
            // and is kept as is.
            db_name = db_name.Replace('>', ':');
            // Leading backslashes are removed, so "\a.db" becomes relative and is joined to the
            // data folder.
            db_name = db_name.TrimStart('\\');
            string fileName;
            // This comparison is exact and case-sensitive, unlike the ToUpper checks elsewhere;
            // any other spelling uses AppPath\data.
            if (SysEnv.DataSourse == "MYSQL")
            {
                fileName = Path.IsPathRooted(db_name) ? db_name : SysEnv.AppPath + "\\mysql\\data\\" + db_name;
            }
            else
            {
                fileName = Path.IsPathRooted(db_name) ? db_name : SysEnv.AppPath + "\\data\\" + db_name;
            }
            return fileName;
        }

        /// <summary>
        /// Returns the folder that backupSysDataBase compresses: mysql\data for MySQL, otherwise
        /// AppPath\data.
        /// </summary>
        public static string getDbPath()
        {
            string destPath;
            if (SysEnv.DataSourse == "MYSQL")
            {
                destPath = SysEnv.AppPath + "\\mysql\\data";
            }
            else
            {
                destPath = SysEnv.AppPath + "\\data";
            }
            return destPath;
        }
    }
}
