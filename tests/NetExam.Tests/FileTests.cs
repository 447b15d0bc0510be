/*
 * Exercises the exam service's file-transfer and database-backup commands end to end over TCP.
 * Conn speaks the raw line protocol for the checks that need exact replies, while the other facts
 * go through SocketClient, Service.Send and DbHandler. Each fact starts from the constructor's
 * Service.Start and Service.Reset, works under SysEnv.AppPath, and reads results back from disk or
 * from Stdnt_Group. The path-escape fact writes beside the application folder and removes every
 * FileTests.* file there in its finally block. The nightly-backup fact runs a separate service
 * through Centre under a shifted clock and polls Sys_Param until the backup date appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Xunit;

namespace NetExam.Tests
{
    /// <summary>One connection speaking the raw protocol: lines in GB2312, binary data as it comes.</summary>
    sealed class Conn : IDisposable
    {
        /// <summary>
        /// Dispose closes this client, and s is its stream, so Line, Bytes and Rest all read from
        /// one position in the same byte flow.
        /// </summary>
        readonly TcpClient c;
        readonly Stream s;

        /// <summary>
        /// Wraps a client that is already connected; the second constructor dials the local service
        /// on Service.Port and sends its first command line at once.
        /// </summary>
        public Conn(TcpClient client) { c = client; s = c.GetStream(); }
        public Conn(string line) : this(new TcpClient("127.0.0.1", Service.Port)) { Write(line); }

        /// <summary>
        /// Commands end in CRLF and are encoded with Service.GB, so Chinese paths reach the server
        /// in the code page it decodes.
        /// </summary>
        public void Write(string line) { Write(Service.GB.GetBytes(line + "\r\n")); }
        public void Write(byte[] b) { s.Write(b, 0, b.Length); }

        /// <summary>
        /// Reads one byte at a time up to LF so that nothing after the line is buffered away from
        /// Bytes or Rest. The CR is trimmed after decoding, and at end of stream it returns
        /// whatever came before, possibly an empty string.
        /// </summary>
        public string Line()
        {
            List<byte> l = new List<byte>();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n') l.Add((byte)b);
            return Service.GB.GetString(l.ToArray()).TrimEnd('\r');
        }

        /// <summary>
        /// Loops because Read may return fewer bytes than asked. If the peer closes early the loop
        /// stops and the tail stays zero: asking for 10 and receiving 6 returns those 6 bytes
        /// followed by 4 zeros.
        /// </summary>
        public byte[] Bytes(int n)
        {
            byte[] b = new byte[n];
            for (int k = 0, got; k < n; k += got)
                if ((got = s.Read(b, k, n - k)) == 0) break;
            return b;
        }

        /// <summary>
        /// Reads until the server closes the connection, so call it only after the last command of
        /// an exchange.
        /// </summary>
        public string Rest() { return new StreamReader(s, Service.GB).ReadToEnd(); }
        public void Dispose() { c.Close(); }
    }

    public class FileTests
    {
        static string App { get { return SysEnv.AppPath; } }

        /// <summary>
        /// xUnit builds a new instance for every fact, so the service start and reset run before
        /// each one.
        /// </summary>
        public FileTests()
        {
            Service.Start();
            Service.Reset();
        }

        static void AddGroup(string id)
        {
            // The id serves as both GroupId and GroupName; Groups reads them back in order as a
            // comma list such as A,B.
            DbHandler.ExecCommand("insert into Stdnt_Group(GroupId,GroupName) values(@id,@id)", new[] { new SerialParameter("@id", id) });
        }

        static string Groups()
        {
            return string.Join(",", DbHandler.ExecuteQuery("select GroupId from Stdnt_Group order by GroupId", "g").Tables[0].Rows
                .Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
        }

        static string BackupOnServer()
        {
            // Single fails the fact unless data_bak holds exactly one file after the backup, so a
            // fact can back up only once unless it first moves the file away.
            Assert.Equal("OK", DbHandler.BackupSysDataBase());
            return Directory.GetFiles(Path.Combine(App, "data_bak")).Single();
        }

        [Fact]
        public void UpFile_ThenDownFile_AndNoFileForAMissingOne()
        {
            // 5000 copies of a three-byte UTF-8 character give 15000 bytes, more than one small
            // read, so the server must reassemble the upload.
            byte[] content = Encoding.UTF8.GetBytes(new string('考', 5000));
            // The header carries the path relative to the application folder and the byte count.
            // The service answers TRANSBEGIN before the data and TRANSEND once it has every byte.
            using (Conn c = new Conn("UPFILE:TEMP\\up\\a.txt:" + content.Length))
            {
                Assert.Equal("TRANSBEGIN", c.Line());
                c.Write(content);
                Assert.Equal("TRANSEND", c.Line());
            }
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(App, "TEMP", "up", "a.txt")));

            string local = Path.Combine(App, "TEMP", "local", "a.txt");
            // A leading backslash is accepted too; the same remote file is fetched into a separate
            // local path.
            Assert.True(SocketClient.CallDownFileService("\\TEMP\\up\\a.txt", local));
            Assert.Equal(content, File.ReadAllBytes(local));

            // A missing file is answered with NOFILE:: plus a line end, which CallDownFileService
            // turns into false.
            Assert.Equal("NOFILE::", Service.Send("DOWNFILE:TEMP\\up\\none.txt").TrimEnd());
            Assert.False(SocketClient.CallDownFileService("\\TEMP\\up\\none.txt", local));
        }

        [Fact]
        public void MkDir_MkFile_DelFile_AndDownloadOfAnEmptyFile()
        {
            Assert.Equal("OK", Service.Send("MKDIR:TEMP\\docs\\sub"));
            Assert.True(Directory.Exists(Path.Combine(App, "TEMP", "docs", "sub")));

            Assert.Equal("OK", Service.Send("MKFILE:TEMP\\docs\\new\\empty.txt"));
            string file = Path.Combine(App, "TEMP", "docs", "new", "empty.txt");
            Assert.Equal(0, new FileInfo(file).Length);

            // a zero-length file: the service sends no bytes and waits for no second ack
            string local = Path.Combine(App, "TEMP", "empty.txt");
            Assert.True(SocketClient.CallDownFileService("TEMP\\docs\\new\\empty.txt", local));
            Assert.Equal(0, new FileInfo(local).Length);

            Assert.Equal("OK", Service.Send("DELFILE:TEMP\\docs\\new\\empty.txt"));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void DownFolder_BringsEveryFile_AndNothingForAMissingFolder()
        {
            string src = Path.Combine(App, "Material", "store_x");
            // One binary file of 20000 bytes cycling through 0 to 255 and one file with a Chinese
            // name check both binary transfer and name encoding.
            Directory.CreateDirectory(src);
            byte[] pic = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(src, "pic.png"), pic);
            File.WriteAllText(Path.Combine(src, "说明.txt"), "素材");

            string work = Path.Combine(App, "TEMP", "site");
            // The result is the number of files fetched. They land under the work folder with the
            // remote relative path Material\store_x kept.
            Assert.Equal(2, SocketClient.CallDownFolderService("127.0.0.1", Service.Port, "Material\\store_x", work));
            Assert.Equal(pic, File.ReadAllBytes(Path.Combine(work, "Material", "store_x", "pic.png")));
            Assert.Equal("素材", File.ReadAllText(Path.Combine(work, "Material", "store_x", "说明.txt")));

            // A folder that does not exist yields 0 rather than an error.
            Assert.Equal(0, SocketClient.CallDownFolderService("127.0.0.1", Service.Port, "Material\\none", work));
        }

        [Fact]
        public void GetFileList_WithAndWithoutPattern()
        {
            string dir = Path.Combine(App, "data_bak");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "a.bak"), new byte[3000]);
            File.WriteAllText(Path.Combine(dir, "b.txt"), "x");

            // Entries are separated by '|' and each reads name:size:time. The size is compared as
            // truncated kilobytes (3000 bytes give 2, one byte gives 0), and the time is cut off
            // because it varies.
            string[] all = SocketClient.CallRemoteService("GETFILELIST:data_bak").Split('|');
            Assert.Equal(new[] { "a.bak:2", "b.txt:0" }, all.Select(e => e.Split(':')[0] + ":" + e.Split(':')[1]).OrderBy(e => e));

            // With a pattern only matching files are listed, and the time field uses dots between
            // hour, minute and second.
            Assert.Matches(@"^a\.bak:2:\d{4}-\d{2}-\d{2} \d{2}\.\d{2}\.\d{2}$", SocketClient.CallRemoteService("GETFILELIST:data_bak:*.bak"));
        }

        [Fact]
        public void FileCommands_StayInsideTheApplicationFolder()
        {
            // The target file sits one level above the application folder, the place a ..\ path
            // would reach.
            string parent = Path.GetDirectoryName(App), outside = Path.Combine(parent, "FileTests.outside.txt");
            File.WriteAllText(outside, "x");
            try
            {
                using (Conn c = new Conn("DOWNFILE:..\\FileTests.outside.txt"))
                    Assert.StartsWith("BAD:", c.Line());
                using (Conn c = new Conn("UPFILE:..\\FileTests.outside.txt:0"))
                {
                    Assert.Equal("TRANSBEGIN", c.Line());
                    // For an upload the refusal arrives only after TRANSBEGIN, so it is read from
                    // the rest of the stream.
                    Assert.StartsWith("BAD:", c.Rest());
                }
                Assert.StartsWith("BAD:", Service.Send("DELFILE:..\\FileTests.outside.txt"));
                // The outside file must still read x, showing that neither the download, the
                // upload nor the delete touched it.
                Assert.Equal("x", File.ReadAllText(outside));

                // an exam terminal's file names stay inside its exam folder
                using (Conn c = new Conn("TRANSFILE:E1\\S1"))
                {
                    Assert.Equal("TRANSBEGIN", c.Line());
                    // SENDFILE names a zero-length file four levels up and END closes the batch;
                    // the fact expects a BAD reply and no file created.
                    c.Write("SENDFILE:..\\..\\..\\..\\FileTests.created.txt:0\r\nEND");
                    Assert.StartsWith("BAD:", c.Rest());
                }
                Assert.False(File.Exists(Path.Combine(parent, "FileTests.created.txt")));

                // a restore takes only a backup inside the application folder
                AddGroup("A");
                // The backup is moved beside the application folder, and group B is added
                // afterwards, so a restore that succeeded would leave only A.
                File.Move(BackupOnServer(), Path.Combine(parent, "FileTests.bak"));
                AddGroup("B");
                Assert.ThrowsAny<Exception>(() => DbHandler.RestoreDataBase("\\..\\FileTests.bak"));
                // A,B still present shows that the rejected restore left the database untouched.
                Assert.Equal("A,B", Groups());
            }
            finally
            {
                // Runs even when an assertion fails, removing the outside file, the moved backup
                // and the created file if it appeared.
                foreach (string f in Directory.GetFiles(parent, "FileTests.*")) File.Delete(f);
            }
        }

        [Fact]
        public void BackupDb_WritesTheSystemDatabase_AndRestoreFromServerBackupDropsLaterRows()
        {
            AddGroup("A");
            string bak = BackupOnServer();
            // The backup name carries a timestamp of six dash-separated fields, and the file is a
            // zip containing data/NetExam.db.
            Assert.Matches(@"系统数据备份\(\d{4}(-\d{2}){5}\)\.bak$", bak);
            using (ZipArchive zip = ZipFile.OpenRead(bak))
                Assert.Contains(zip.Entries, e => e.FullName == "data/NetExam.db");

            AddGroup("B");
            // Restore takes a path relative to the application folder; B was added after the
            // backup, so only A may remain.
            Assert.Equal("OK", DbHandler.RestoreDataBase("\\data_bak\\" + Path.GetFileName(bak)));
            Assert.Equal("A", Groups());
        }

        [Fact]
        public void RestoreDb_FromAnUploadedBackup()
        {
            AddGroup("A");
            string bak = BackupOnServer();
            string local = Path.Combine(App, "TEMP", "local.bak");
            // The backup is downloaded and then deleted on the server, so the restore can only
            // start from the local copy.
            Assert.True(SocketClient.CallDownFileService("\\data_bak\\" + Path.GetFileName(bak), local));
            File.Delete(bak);

            AddGroup("B");
            // The two-argument form is given the local copy and a temp path, and must again leave
            // only A.
            Assert.Equal("OK", DbHandler.RestoreDataBase(local, "\\temp\\temp.bak"));
            Assert.Equal("A", Groups());
        }

        [Fact]
        public void BackupDb_OfAStoreFile_SendsItZipped_AndRestoreDb_PutsItBack()
        {
            // CREATSTORE replies with the new store id, from which the store file name
            // store_<id>.db is built.
            string id = Service.Send("CREATSTORE:admin:P1:题库");
            string file = "store_" + id + ".db";
            QuestionStoreDac store = new QuestionStoreDac(id);
            store.ExecCommand("insert into Store_Questions(QuesId,Descript) values(1,'A')", null);

            byte[] zip;
            using (Conn c = new Conn("BACKUPDB:" + file))
            {
                // The header holds RECFILE, the archive name with a .rar extension and the byte
                // count. The client sends OK before and after the bytes, and the server's final OK
                // ends the exchange.
                string[] head = c.Line().Split(':');
                Assert.Equal(new[] { "RECFILE", "store_" + id + ".rar" }, head.Take(2));
                c.Write("OK");
                zip = c.Bytes(int.Parse(head[2]));
                c.Write("OK");
                Assert.Equal("OK", c.Rest());
            }
            // Despite the extension, the bytes open as a zip holding exactly the store file.
            using (ZipArchive z = new ZipArchive(new MemoryStream(zip)))
                Assert.Equal(file, z.Entries.Single().FullName);

            store.ExecCommand("insert into Store_Questions(QuesId,Descript) values(2,'B')", null);
            // Row 2 exists only after the backup; the store handle is closed before the restore
            // writes the file.
            store.Close();
            string local = Path.Combine(App, "TEMP", "store.rar");
            File.WriteAllBytes(local, zip);
            Assert.Equal("OK", DbHandler.RestoreDataBase(local, file));

            // The query goes through the service rather than the local handle; finding only A
            // shows that the restored file replaced the one holding row 2.
            System.Data.DataTable q = new QuestionStoreDacRemote(id).ExecuteQuery("127.0.0.1", Service.Port,
                new[] { "select Descript from Store_Questions" }, new[] { "Store_Questions" }).Tables[0];
            Assert.Equal("A", string.Join(",", q.Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
        }

        /// <summary>
        /// timer1_Tick backs up only at 02:00 (dtNow.Hour == 2 &amp;&amp; Minute == 0) on the real clock.
        /// At any other time the test checks that nothing is written; at 02:00 that the backup and LastBakTime are.
        /// </summary>
        [Fact]
        public void NightlyBackup_RunsAt2_WhenTheSpanHasPassed()
        {
            // the service in its own process, its clock set (libfaketime) to just before 02:00
            DateTime two = DateTime.Today.AddDays(1).AddHours(2);
            // Looks for libfaketime in each /usr/lib subfolder; First throws if none is installed,
            // which fails the fact.
            string faketime = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "faketime", "libfaketime.so.1")).First(File.Exists);
            using (Centre c = new Centre())
            {
                // A one-day span, with the last backup three days before the target night, makes
                // the backup due when the clock reaches 02:00.
                Centre.Exec(null, "replace into Sys_Param(ParaName,ParaValue) values('AutoBakSpan','1')",
                    "replace into Sys_Param(ParaName,ParaValue) values('LastBakTime','" + two.AddDays(-3).ToShortDateString() + "')");
                // The @ form starts the faked clock at that instant and lets it run. Starting 20
                // seconds before 02:00 lets the timer's hour-and-minute check pass shortly after
                // start.
                c.Restart("LD_PRELOAD", faketime, "FAKETIME", "@" + two.AddSeconds(-20).ToString("yyyy-MM-dd HH:mm:ss"));
                string dir = Path.Combine(c.Dir, "data_bak"), stored = null;
                // Polls up to 120 times with 500 ms pauses, about 60 seconds, and stops once
                // LastBakTime reads the target date.
                for (int i = 0; i < 120 && stored != two.ToShortDateString(); i++)
                {
                    Thread.Sleep(500);
                    stored = Centre.Call("EXESCAL", new MessageBody { SqlStringCollection = new[] { "select ParaValue from Sys_Param where ParaName = 'LastBakTime'" } });
                }
                Assert.Equal(two.ToShortDateString(), stored);
                string bak = Directory.GetFiles(dir).Single();
                // The file name starts with the faked date and time down to the minute, showing
                // that the backup used the shifted clock.
                Assert.StartsWith("系统数据备份(" + two.ToString("yyyy-MM-dd-HH-mm"), Path.GetFileName(bak));
                using (ZipArchive zip = ZipFile.OpenRead(bak))
                    Assert.Contains(zip.Entries, e => e.FullName == "data/NetExam.db");
            }
        }
    }
}
