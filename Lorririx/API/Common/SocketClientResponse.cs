/*
 * Serves one accepted TCP connection: ClientResponse reads a single command line, splits it on
 * colons, runs the matching branch of a large switch, writes the reply and then closes the
 * connection. Text travels as GB2312 through readers and writers that all wrap the same
 * NetworkStream. Files, papers and serialized query messages travel as raw bytes whose length is
 * announced first, exchanged in lockstep with each side waiting for a short acknowledgement line.
 * The private helpers below carry out these byte transfers, relay monitor images and forward
 * warnings to other machines. The business work is delegated to MessageHandler, DataBaseHandler,
 * DbMapper and QuestionStoreDac, and registration is serialized across all instances by a static
 * lock.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Xml;
using Lorririx.NetExam;
using Lorririx.NetExam.BLL;
using Lorririx.API.Common;

namespace Lorririx.API.Common
{	
	/// <summary>
	/// Holds the socket of one connection; the helpers reach it only through the NetworkStream that
	/// ClientResponse opens and passes by ref, so no request state lives in fields besides the ones
	/// below.
	/// </summary>
	public class SocketClientResponse
	{
		/// <summary>
		/// The connection to serve, set once by the constructor; ClientResponse does nothing when
		/// it is null.
		/// </summary>
		private TcpClient client = null;
		/// <summary>
		/// Static, so one monitor is shared by every instance; only the REGIST command takes it,
		/// which keeps the count check and the registration of one connection from interleaving
		/// with another's.
		/// </summary>
		private static readonly object registLock = new object();
        /// <summary>
        /// Writes error entries to the event log under the given source name; used by the outer
        /// catch and by the transfer helpers before they answer with a failure code or rethrow.
        /// </summary>
        private ExamEvrEventLog logHelper = new ExamEvrEventLog("SelvaVioExamService");

		/// <summary>
		/// Only stores the socket; no I/O happens until ClientResponse is called.
		/// </summary>
		public SocketClientResponse(TcpClient clnt)
		{
			client = clnt;
        }

		/// <summary>
		/// Handles exactly one request per call: one command line in, one reply (possibly a
		/// multi-step transfer), then the stream is closed in finally, so a client opens a new
		/// connection for each command. Replies written with Write and no newline end only where
		/// the connection closes.
		/// </summary>
		public void ClientResponse()
		{
			if(client != null)
            {
				NetworkStream ns = null;
				StreamReader sr = null;
				StreamWriter sw = null;
				XmlTextWriter xw = null;
				BinaryWriter bw = null;
				string strJson=null;
				string sendStr=null;				
				string strXML="";
				string readSr = "";
				XmlDocument xdoc = null;

                // Remote IP text of the caller, taken before any read; it is stored as the
                // location by the SETSTATUS and GETPAPER state updates.
                string loc = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();

				try
				{
					ns = client.GetStream();

					// Every branch needs both directions, so a stream that cannot read or write
					// gets no reply and is only closed in finally.
					if(ns != null && ns.CanWrite && ns.CanRead)
					{
                        // All four wrappers share ns, and closing any of them closes the stream,
                        // which is why a branch closes one writer only after its final reply.
                        sr = new StreamReader(ns, Encoding.GetEncoding("GB2312")); //获取数据
                        sw = new StreamWriter(ns, Encoding.GetEncoding("GB2312")); //写数据   
                        xw = new XmlTextWriter(ns, Encoding.GetEncoding("GB2312"));       
                        bw = new BinaryWriter(ns);
						
						// Reads the command line; a client that disconnects before sending one
						// gets no reply, and the return still runs the finally that closes the
						// stream.
						readSr = sr.ReadLine();
                        if (readSr == null) return;
						// Fields are separated by colons, e.g. LOGIN:S01:abc gives Directive =
						// [LOGIN, S01, abc]; branches index these fields directly, so a line with
						// too few fields throws IndexOutOfRangeException and ends in the outer
						// catch with a BAD reply.
						string[] Directive=readSr.Split(':');					
						DataSet ds=new DataSet();
						// A line with no colon, such as TEST, has one field and skips the switch
						// entirely: no reply is written and the connection is just closed.
						if(Directive.Length>1)
						{
							// REGIST locks the static registLock so two connections cannot both
							// pass the capacity check before either registers; every other command
							// locks this instance, which RecieveVideo later locks again on the
							// same thread.
							lock(Directive[0] == "REGIST" ? registLock : this)//考生注册:人数检查与注册在所有连接间互斥
							{
                                switch (Directive[0])
                                {
                                    #region 客户端要求检查授权
                                    // Returns the licence check result as serialized RegInfo text
                                    // with no line terminator, so the reply's end is marked only
                                    // by the close that follows.
                                    case "CHKLIC":  //检查Dog授权序列号
                                        RegInfo ri = MessageHandler.CheckLicence();
                                        strJson = Serializer.Serialize<RegInfo>(ri);

                                        sw.Write(strJson);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端下载软件特征码比较文件
                                    case "GETLIC":  //下载许可文件(Welrovo.Licence)
                                        // Field 2 is handed to CheckVersionUpdated; when it
                                        // reports true the client gets the line UPDATED, otherwise
                                        // the licence file under AppPath is loaded and streamed as
                                        // XML, or BAD:0 is sent when loading yields null.
                                        if (MessageHandler.CheckVersionUpdated(Directive[2]))
                                        {
                                            sw.WriteLine("UPDATED");
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        else
                                        {
                                            XmlDocument xd = SoftDog.GetLicence(SysEnv.AppPath + @"\MogoExam.Licence");
                                            if (xd != null)
                                            {
                                                xd.WriteTo(xw);
                                                xw.Flush();
                                                xw.Close();
                                            }
                                            else
                                            {
                                                sw.Write("BAD:0");//客户端要求SN、配置错误或者没有配置Licence
                                                sw.Flush();
                                                sw.Close();
                                            }
                                        }
                                        break;
                                    #endregion

                                    #region 客户端请求注册相关信息
                                    case "REGIN":  //取得Group的注册项及服务器注册状态
                                        // Group data is sent as XML with its schema only while the
                                        // open flag equals the string "1"; any other value answers
                                        // "0".
                                        if (MessageHandler.getRegistOpenFlag() == "1")
                                        {
                                            ds = MessageHandler.getGroupInfo();
                                            ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                            xw.Flush();
                                            xw.Close();
                                        }
                                        else
                                        {
                                            sw.Write("0");//未开放
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端请求功能注册清单
                                    case "GETCTRLFLAG": //取得功能注册状态                                  
                                        // Field 2 selects the flag set and the handler's string is
                                        // sent unchanged.
                                        strXML = MessageHandler.getControlFlag(Directive[2]);
                                        sw.Write(strXML);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端请求注册
                                    case "REGIST":   //考生注册
                                        // Registration is refused when one more student would
                                        // exceed PersonCapacity: with capacity 50 a count of 50
                                        // gives 51 > 50 and code 0, while 49 gives 50 and proceeds
                                        // to StudentRegist with fields 1 to 5.
                                        int viewCount = MessageHandler.getStudentCount();                                       
                                        int msgCode;
                                        if (viewCount + 1 > SysEnv.PersonCapacity)
                                        {
                                            msgCode = 0;
                                        }
                                        else
                                        {
                                            msgCode = MessageHandler.StudentRegist(Directive[1], Directive[2], Directive[3], Directive[4], Directive[5]);
                                        }
                                        // The integer code, either 0 from the capacity check or
                                        // the handler's result, is written as its decimal text.
                                        sw.Write(msgCode);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端请求设置密码
                                    case "SETPWD":  //设置用户密码
                                        // Reuses msgCode declared in the REGIST case, since all
                                        // cases share one switch scope; fields 1 and 2 go to
                                        // SetStudentPwd and its code is returned as text.
                                        msgCode = MessageHandler.SetStudentPwd(Directive[1], Directive[2]);
                                        sw.Write(msgCode);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端请求登录
                                    case "LOGIN":   //检查登录
                                        // LoginCheck looks up field 1; a null result yields
                                        // BAD:-1.
                                        object objEx = MessageHandler.LoginCheck(Directive[1]);
                                        if (objEx != null)
                                        {
                                            // The returned value is trimmed and split on '|':
                                            // field 1 must equal the supplied password exactly and
                                            // field 0 is what LoadExamInfo receives, e.g.
                                            // "E07|abc" with LOGIN:S01:abc loads data for E07. A
                                            // mismatch answers BAD:PWDERROR; a value without '|'
                                            // throws and ends in the outer catch.
                                            string[] expInfo = objEx.ToString().Trim().Split('|');
                                            if (expInfo[1] == Directive[2])
                                            {
                                                ds = MessageHandler.LoadExamInfo(expInfo[0]);//传送考试信息
                                                ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                                xw.Flush();
                                                xw.Close();
                                            }
                                            else
                                            {
                                                sw.Write("BAD:PWDERROR");
                                                sw.Flush();
                                                sw.Close();
                                            }
                                        }
                                        else
                                        {
                                            sw.Write("BAD:-1");
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端请求功能配置
                                    case "GETMODE": //考试模式
                                        // A null or table-less result is reported as BAD:-1
                                        // instead of sending empty XML.
                                        ds = MessageHandler.getModeInfo(Directive[2]);
                                        if (ds != null && ds.Tables.Count > 0)
                                        {
                                            ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                            xw.Flush();
                                            xw.Close();
                                        }
                                        else
                                        {
                                            sw.Write("BAD:-1");
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端请求考试相关信息
                                    case "GOIN": //进入考试界面                                       
                                        // Same reply shape as LOGIN's success path, but field 1
                                        // goes straight to LoadExamInfo with no password check.
                                        ds = MessageHandler.LoadExamInfo(Directive[1]);//传送考试信息
                                        if (ds != null && ds.Tables.Count > 0)
                                        {
                                            ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                            xw.Flush();
                                            xw.Close();
                                        }
                                        else
                                        {
                                            sw.Write("BAD:-1");
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 考试开始
                                    case "BEGIN":
                                        // When an authorization string is configured, its second
                                        // character must be '1' or the start is refused with
                                        // BAD:1; an empty string skips the check, and a
                                        // one-character string throws and ends in the outer catch.
                                        if (SysEnv.Authorize != string.Empty && SysEnv.Authorize[1] != '1')
                                        {
                                            sw.Write("BAD:1");
                                            sw.Flush();
                                            sw.Close();
                                            break;
                                        }
                                        int personCount = MessageHandler.getOnlineStudentCount();
                                        // Uses >= against the number already online, unlike
                                        // REGIST's count+1 test: with capacity 50, once 50 are
                                        // online the next start gets BAD:2.
                                        if (personCount >= SysEnv.PersonCapacity)
                                        {
                                            sw.Write("BAD:2");//超过最大并发用户数
                                            sw.Flush();
                                            sw.Close();
                                            break;
                                        }
                                        double advanceTime = MessageHandler.getExamTimespan(Directive[1], Directive[2]);
                                        // Fields 1 and 2 (student and exam, as in the paper path
                                        // below) give the time value; anything under 5 is answered
                                        // with BAD:4 and no paper is sent.
                                        if (advanceTime < 5)
                                        {
                                            sw.Write("BAD:4");//还没到开考时间
                                            sw.Flush();
                                            sw.Close();
                                            break;
                                        }

                                        // Paper location is PaperPath + exam + \ + student +
                                        // \Paper_ + student + .epp, e.g. BEGIN:S01:E07:2 gives
                                        // PaperPath followed by E07\S01\Paper_S01.epp; PaperPath
                                        // is concatenated as is, so it has to end with a
                                        // separator.
                                        string paperPath = SysEnv.PaperPath + Directive[2] 
                                            + "\\" + Directive[1] + @"\Paper_" + Directive[1] + ".epp";

                                        // A saved paper is reused only when a fourth field exists,
                                        // equals "2" or "4", and the file is present; otherwise
                                        // GiveExamPaper builds a new one, which returns null on
                                        // failure.
                                        if (Directive.Length > 3 && (Directive[3] == "2" || Directive[3] == "4") && File.Exists(paperPath))
                                        {
                                            xdoc = MessageHandler.getPaper(paperPath);
                                        }
                                        else {
                                            xdoc = GiveExamPaper(Directive[1], Directive[2]);
                                        }
                                        

                                        if (xdoc != null)
                                        {
                                            //发送考卷
                                            Encoding outEnc = Encoding.GetEncoding("GB2312");
                                            // The length announced to the client is the GB2312
                                            // byte count, not the character count, so it matches
                                            // exactly what bw writes below.
                                            byte[] paperBuff = outEnc.GetBytes(xdoc.OuterXml);

                                            // Header RECPAPER:<bytes>:<time> is sent without a
                                            // newline, then one line from the client is awaited as
                                            // the go-ahead before any paper bytes.
                                            sw.Write("RECPAPER:" + paperBuff.Length + ":" + advanceTime);
                                            sw.Flush();
                                            sr.ReadLine();

                                            // The whole paper is resent each time the client
                                            // answers RETRY; any other reply, including a closed
                                            // stream, ends the loop and moves on to the media
                                            // files.
                                            while (true)
                                            {
                                                bw.Write(paperBuff);
                                                bw.Flush();
                                                sendStr = sr.ReadLine();
                                                //等待接收方要求 
                                                if (sendStr != "RETRY") break;
                                            }
                                            // Attached images follow on the same stream with the
                                            // RECFILE handshake, and PAPERSENDOVER marks the end
                                            // of the whole transfer.
                                            SendAttachMedia(xdoc, ref ns);
                                            sw.Write("PAPERSENDOVER");
                                            sw.Flush();
                                            sw.Close();
                                            xdoc = null;
                                        }
                                        else
                                        {
                                            // BAD:0 here means GiveExamPaper produced nothing;
                                            // GETPAPER reports the same situation as BAD:1.
                                            sw.Write("BAD:0");//试卷生成失败
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端上报考试进度等信息
                                    case "SETSTATUS"://更新考生考试状态
                                        // Field 1 holds exam\student\state separated by
                                        // backslashes; the handler receives student, exam, the
                                        // caller's IP and state in that order, and no reply is
                                        // written before the stream closes.
                                        string[] statusPacket = Directive[1].Split('\\');
                                        MessageHandler.UpdateStudentLineState(statusPacket[1], statusPacket[0],loc,statusPacket[2]);
                                        break;
                                    #endregion

                                    #region 客户端获取试卷
                                    case "GETPAPER"://将试卷呈现出来  
                                        int count = MessageHandler.getOnlineStudentCount();
                                        // Line state recorded after a successful send: "1" for a
                                        // newly generated paper, switched to "2" below when a
                                        // saved paper is reused.
                                        string lineState = "1";
                                        if (count >= SysEnv.PersonCapacity)
                                        {
                                            sw.Write("BAD:2");//超过最大并发用户数
                                            sw.Flush();
                                            sw.Close();
                                            break;
                                        }
                                        advanceTime = MessageHandler.getExamTimespan(Directive[1], Directive[2]);
                                        if (advanceTime < 5)
                                        {
                                            sw.Write("BAD:4");//还没到开考时间
                                            sw.Flush();
                                            sw.Close();
                                            break;
                                        }
                                        paperPath = SysEnv.PaperPath + Directive[2]
                                            + "\\" + Directive[1] + @"\Paper_" + Directive[1] + ".epp";
                                        if (Directive.Length > 3 && (Directive[3] == "2" || Directive[3] == "4") && File.Exists(paperPath))
                                        {
                                            lineState = "2";
                                            xdoc = MessageHandler.getPaper(paperPath);
                                        }
                                        else
                                        {
                                            xdoc = GiveExamPaper(Directive[1], Directive[2]);
                                        }
                                        if (xdoc != null)
                                        {
                                            // Unlike BEGIN, the paper goes out as XML through xw
                                            // with no length header, retry loop or media files,
                                            // and the line state is updated only after the XML has
                                            // been written.
                                            xdoc.WriteTo(xw);
                                            xw.Flush();
                                            xw.Close();
                                            xdoc = null;
                                            MessageHandler.UpdateStudentLineState(Directive[1], Directive[2], loc, lineState);
                                        }
                                        else
                                        {
                                            sw.Write("BAD:1");//试卷生成失败
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端获取试卷2
                                    case "GETPAPER2"://将试卷呈现出来  
                                        // Passes the whole field array to getPaper and writes the
                                        // resulting document directly.
                                        xdoc = MessageHandler.getPaper(Directive);
                                        xdoc.WriteTo(xw);
                                        xw.Flush();
                                        xw.Close();
                                        xdoc = null;
                                        break;
                                    #endregion

                                    #region 客户端请求查看HTML试卷
                                    case "VIEWPAPER"://
                                        // HTML paper bytes come with a RECPAPER:<length> header;
                                        // after one acknowledgement line the bytes are written and
                                        // closing bw ends the connection. A null buffer answers
                                        // BAD:2.
                                        byte[] buff = MessageHandler.getPaperHTML(Directive);
                                        if (buff != null)
                                        {
                                            sw.Write("RECPAPER:" + buff.Length);//试卷大小
                                            sw.Flush();
                                            sr.ReadLine();

                                            bw.Write(buff);
                                            bw.Flush();
                                            bw.Close();
                                        }
                                        else
                                        {
                                            sw.Write("BAD:2");//文件为空
                                            sw.Flush();
                                            sw.Close();
                                        }
                                        break;
                                    #endregion

                                    #region 客户端发送心跳信号
                                    case "HEARTBEAT":
                                        // Field 1 is exam\student; the handler gets student, exam
                                        // and an empty third value, and OK is returned as a line.
                                        string[] timePacket = Directive[1].Split('\\');
                                        MessageHandler.UpdateTimeLost(timePacket[1], timePacket[0], "");
                                        sw.WriteLine("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端上传试卷概要(存根)
                                    case "SAVEPAPER":
                                        string[] stubPacket = Directive[1].Split('\\');
                                        // Field 1 is exam\student[\value]; string.Format repeats
                                        // the student part, so E07\S01 becomes PaperPath +
                                        // E07\S01\Stub_S01.epp, passed through
                                        // FileSystemHelper.InFolder with PaperPath as the base.
                                        paperPath = FileSystemHelper.InFolder(SysEnv.PaperPath, string.Format("{0}{1}\\{2}\\Stub_{2}.epp", SysEnv.PaperPath, stubPacket[0], stubPacket[1]));
                                        // The stub is received before the time update; the helper
                                        // closes the shared stream, so this branch sends nothing
                                        // afterwards, and the update runs even when saving failed.
                                        RecivePaperSummary(ref ns, paperPath);
                                        // The optional third part is passed on to UpdateTimeLost;
                                        // without it an empty string is used.
                                        if (stubPacket.Length >= 3)
                                        {
                                            MessageHandler.UpdateTimeLost(stubPacket[1], stubPacket[0], stubPacket[2]);
                                        }
                                        else
                                        {
                                            MessageHandler.UpdateTimeLost(stubPacket[1], stubPacket[0], "");
                                        }
                                        break;
                                    #endregion

                                    #region 客户端上传整卷(加密版)
                                    case "SAVEWHOLEPAPER":
                                        // Field 1 is exam\student and the part after the first
                                        // backslash names the file, so E07\S01 becomes PaperPath +
                                        // E07\S01\Paper_S01.epp. Without a backslash IndexOf gives
                                        // -1, +1 gives 0, and the whole field is used.
                                        paperPath = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + Directive[1]
                                            + "\\" + "Paper_" + Directive[1].Substring((Directive[1].IndexOf("\\") + 1)) + ".epp");
                                        RecWholePaper(paperPath, ref ns);
                                        break;
                                    #endregion

                                    #region 客户端上传整卷(非加密版 内部调用)
                                    case "SAVEPAPER2":
                                        // Field 1 is a folder and field 2 a file name under
                                        // PaperPath.
                                        paperPath = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + Directive[1] + @"\" + Directive[2]);
                                        sw.WriteLine("SENDPAPER");
                                        sw.Flush();
                                        // The paper text is everything read through the GB2312
                                        // reader until the stream reports its end, and it is saved
                                        // before OK is written.
                                        strJson = sr.ReadToEnd();
                                        MessageHandler.SavePaper(strJson, paperPath);
                                        sw.WriteLine("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 传送考试素材到客户端
                                    case "TRANSFILE"://传送考试素材
                                        // This branch receives: after TRANSBEGIN the client pushes
                                        // files and folders into PaperPath + field 1 + \, and each
                                        // subfolder already there is first passed to Func.DelTree
                                        // by ReciveExamFiles.
                                        sw.WriteLine("TRANSBEGIN");
                                        sw.Flush();
                                        ReciveExamFiles(FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + Directive[1] + @"\"), ref ns);
                                        sw.Write("TRANSOVER");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端交卷
                                    case "COMMITPAPER": //考生交卷
                                        {
                                            // Field 1 is exam\student and the stub path keeps the
                                            // whole field as its folder, e.g. E07\S01 gives
                                            // PaperPath + E07\S01\Stub_S01.epp, with exam E07 and
                                            // student S01 passed to AcceptCommitPaper.
                                            string[] commitPacket = Directive[1].Split('\\');
                                            paperPath = FileSystemHelper.InFolder(SysEnv.PaperPath, SysEnv.PaperPath + Directive[1] + @"\"+ "Stub_" + commitPacket[1] + ".epp");
                                            AcceptCommitPaper(ref ns, paperPath, commitPacket[0], commitPacket[1]);
                                        }
                                       break;
                                    #endregion

                                    #region 客户端上传考试文件
                                    case "UPFILE": //上传文件
                                        sw.WriteLine("TRANSBEGIN");
                                        sw.Flush();
                                        // Field 1 is a path relative to AppPath and field 2 the
                                        // byte count the client sends after the TRANSBEGIN line.
                                        ReciveFile(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + Directive[1]), Directive[2], ref ns);
                                        sw.WriteLine("TRANSEND");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端下载文件
                                    case "DOWNFILE": //下载文件
                                        // Field 1 names a file relative to AppPath. If it exists
                                        // the client gets RECFILE:<name>:<length>, answers one
                                        // line, then receives the bytes and answers again; an
                                        // empty file skips the byte stage. A missing file answers
                                        // NOFILE::, which keeps the three-field shape of a RECFILE
                                        // header.
                                        FileInfo fi = new FileInfo(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + Directive[1]));
                                        if (fi.Exists)
                                        {
                                            sw.WriteLine("RECFILE:" + fi.Name + ":" + fi.Length.ToString());
                                            sw.Flush();
                                            sr.ReadLine();
                                            if (fi.Length > 0)
                                            {
                                                SendFile(fi, ref ns);
                                                sr.ReadLine();
                                            }
                                        }
                                        else
                                        {
                                            sw.WriteLine("NOFILE::");
                                            sw.Flush();
                                        }
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端下载整个目录
                                    case "DOWNFOLDER": //下载文件夹
                                        // Sends every file directly inside AppPath + field 1 with
                                        // the RECFILE handshake, then TRANSEND without a newline.
                                        SendFolder(Directive[1], ref ns);
                                        sw.Write("TRANSEND");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 客户端上传照片
                                    case "UPPHOTO"://上传照片
                                        sw.Write("TRANSBEGIN");
                                        sw.Flush();
                                        // The photo is stored as AppPath\TEMP\<field 1>.bmp from
                                        // field 2 bytes, and that same path and id are then handed
                                        // to UpdatePhoto.
                                        ReciveFile(FileSystemHelper.InFolder(SysEnv.AppPath + @"\TEMP", SysEnv.AppPath + @"\TEMP\" + Directive[1] + ".bmp"), Directive[2], ref ns);
                                        MessageHandler.UpdatePhoto(SysEnv.AppPath + @"\TEMP\" + Directive[1] + ".bmp", Directive[1]);
                                        sw.Write("TRANSEND");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 取得考生成绩
                                    case "VIEWRESULT":  //显示考生成绩
                                        // Results for field 1 are written as XML with schema, like
                                        // the other DataSet replies.
                                        ds = MessageHandler.getStudentResult(Directive[1]);
                                        ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                        xw.Flush();
                                        xw.Close();
                                        break;
                                    #endregion

                                    #region 取得考生错误日志
                                    case "VIEWERR": //显示考生错误日志
                                        // Same as VIEWRESULT, but the whole field array selects
                                        // the log entries.
                                        ds = MessageHandler.getStudentErrLog(Directive);
                                        ds.WriteXml(xw, XmlWriteMode.WriteSchema);
                                        xw.Flush();
                                        xw.Close();
                                        break;
                                    #endregion

                                    #region 从客户端获取esds协议返回的DataSet
                                    case "EXEQUERY":
                                        // Exchange shared by EXEQUERY, EXESCAL, EXECOMM, RNDSUBJ,
                                        // JUDGEPAPER, WARNING and CLSEXAM: field 1 carries the
                                        // payload size, the server answers SENDSQL, reads that
                                        // many bytes and deserializes them into a MessageBody.
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        int recSize = Func.ConvertToInt32(Directive[1]);
                                        byte[] info = ReciveStreamData(recSize, ref ns);
                                        MessageBody mq = Serializer.BytesToMessage(info);
                                        // A StoreId routes the query to that question store;
                                        // without one it runs through DbMapper.
                                        if (mq.StoreId != null)
                                        {
                                            QuestionStoreDac dac = new QuestionStoreDac(mq.StoreId);
                                            ds = dac.ExecuteQuery(mq.SqlStringCollection, mq.TableNameCollection, mq.ParameterList);
                                        }
                                        else
                                            ds = DbMapper.ExecuteQuery(mq.SqlStringCollection, mq.TableNameCollection, mq.ParameterList);
                                        // The result DataSet is serialized and announced as
                                        // RECDATA:<length> on its own line before the raw bytes;
                                        // the writer is not closed here, so the finally block
                                        // closes the stream.
                                        info = DataFormatter.DataSetToByte(ds);
                                        sw.WriteLine("RECDATA:" + info.Length.ToString());
                                        sw.Flush();
                                        SendStreamData(info, ref ns);
                                        break;
                                    #endregion

                                    #region 从客户端获取esds协议返回的ExecuteScalar
                                    case "EXESCAL":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        byte[] datas = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(datas);
                                        object obj = null;
                                        if (mq.StoreId != null)
                                        {
                                            QuestionStoreDac dac = new QuestionStoreDac(mq.StoreId);
                                            // Only the first SQL string is executed; a null scalar
                                            // is returned as an empty reply.
                                            obj = dac.ExecuteScalar(mq.SqlStringCollection[0], mq.ParameterList);
                                        }
                                        else
                                            obj = DbMapper.ExecuteScalar(mq.SqlStringCollection[0], mq.ParameterList);

                                        sw.Write(obj != null ? obj.ToString() : "");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 从客户端获取esds协议sql操作
                                    case "EXECOMM":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        byte[] bytes = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(bytes);
                                        int rows = 0;
                                        if (mq.StoreId != null)
                                        {
                                            QuestionStoreDac dac = new QuestionStoreDac(mq.StoreId);
                                            // More than one statement uses the batch overload,
                                            // which takes no parameters; a single statement runs
                                            // with ParameterList. The affected row count is
                                            // returned as text.
                                            if (mq.SqlStringCollection.Length > 1)
                                            {
                                                rows = dac.ExecCommand(mq.SqlStringCollection);
                                            }
                                            else
                                            {
                                                rows = dac.ExecCommand(mq.SqlStringCollection[0], mq.ParameterList);
                                            }
                                        }
                                        else
                                        {
                                            if (mq.SqlStringCollection.Length > 1)
                                            {
                                                rows = DbMapper.ExecCommand(mq.SqlStringCollection);
                                            }
                                            else
                                            {
                                                rows = DbMapper.ExecCommand(mq.SqlStringCollection[0], mq.ParameterList);
                                            }
                                        }
                                        sw.Write(rows);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 试卷导入方式,需要做验证
                                    case "IMPORT":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        // Here the payload size is field 3 and the payload a
                                        // serialized DataTable; a non-empty field 1 names the
                                        // target store, an empty one sends the rows to DbMapper.
                                        recSize = Func.ConvertToInt32(Directive[3]);
                                        byte[] infomation = ReciveStreamData(recSize, ref ns);
                                        DataTable tableData = (DataTable)Serializer.BytesToObject(infomation);
                                        rows = 0;
                                        if (Directive[1] != string.Empty)//批量导入存在的数据
                                        {
                                            QuestionStoreDac dac = new QuestionStoreDac(Directive[1]);
                                            rows = dac.ImportInto(tableData);
                                        }
                                        else//批量导入不存在的数据
                                            rows = DbMapper.ImportInto(tableData);
                                        sw.Write(rows);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 导入题库
                                    case "IMPORTSTORE"://导入合并到指定题目
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[3]);
                                        infomation = ReciveStreamData(recSize, ref ns);
                                        // The payload is a whole DataSet imported into store field
                                        // 1 with field 2 as the second argument; the imported
                                        // count is returned.
                                        ds = (DataSet)Serializer.BytesToObject(infomation);
                                        rows = 0;
                                        QuestionStoreDac quesDac = new QuestionStoreDac(Directive[1]);
                                        rows = quesDac.ImportQuestions(ds, Directive[2]);
                                        sw.Write(rows);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 配卷相关
                                    case "RNDSUBJ":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        info = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(info);
                                        QuestionStoreDac qdac = new QuestionStoreDac(mq.StoreId);
                                        // The first SQL string is parsed as an integer and passed
                                        // with the first table name to getRndSubjects in the
                                        // message's store; the result goes back with the same
                                        // RECDATA exchange as EXEQUERY.
                                        ds = qdac.getRndSubjects(Func.ConvertToInt32(mq.SqlStringCollection[0]), mq.TableNameCollection[0]);
                                        info = DataFormatter.DataSetToByte(ds);
                                        sw.WriteLine("RECDATA:" + info.Length.ToString());
                                        sw.Flush();
                                        SendStreamData(info, ref ns);
                                        break;
                                    #endregion

                                    #region 生成随机卷id
                                    case "RNDPAPER":
                                        QuestionStoreDac dacQdac = new QuestionStoreDac(Directive[1]);
                                        // Store field 1 produces a random paper id from field 2,
                                        // and that id is the whole reply.
                                        sw.Write(dacQdac.getRandomPaperId(Directive[2]));
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 不排版仅创建试卷信息
                                    case "CREATEPAPER":
                                        // Builds the paper record from fields 1 and 2 and answers
                                        // OK; an exception instead reaches the outer catch and
                                        // becomes BAD:<message>.
                                        PaperProductor.CreatePaperByPaperId(Directive[1], Directive[2]);
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 所有数据锁关闭
                                    case "CLOSESTORE":
                                        QuestionStoreDac closeStore = new QuestionStoreDac(Directive[1]);
                                        // Closes the store named in field 1; writing the bool true
                                        // sends the text True.
                                        closeStore.Close();
                                        sw.Write(true);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 管理系统相关
                                    // MKDIR, MKFILE and DELFILE trim field 1, resolve it under
                                    // AppPath through InFolder and answer OK once the helper
                                    // returns.
                                    case "MKDIR":
                                        //创建文件夹
                                        FileSystemHelper.CreateDir(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + Directive[1].Trim()));
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "MKFILE":
                                        //创建文件
                                        FileSystemHelper.CreateFile(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + Directive[1].Trim()));
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "DELFILE":
                                        //删除文件
                                        FileSystemHelper.DeleteFile(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + Directive[1].Trim()));
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "CREATSTORE":
                                        //创建试卷库
                                        string createInfo;

                                        // A fourth field supplies the new store's name; with fewer
                                        // fields a fixed default name is used.
                                        if (Directive.Length == 4)
                                        {
                                            createInfo = DataBaseHandler.CreateNewStore(Directive[1], Directive[2], Directive[3]);
                                        }
                                        else
                                        {
                                            createInfo = DataBaseHandler.CreateNewStore(Directive[1], Directive[2], "新题库(未命名)");
                                        }
                                        sw.Write(createInfo);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    // DELSTORE, ATTACHSTORE and COPYSTORE pass their fields to
                                    // DataBaseHandler and send back its string unchanged.
                                    case "DELSTORE":
                                        //删除试卷库
                                        string isOk = DataBaseHandler.DelStore(Directive[1], Directive[2]);
                                        sw.Write(isOk);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "ATTACHSTORE":
                                        //导入题库
                                        string ret = DataBaseHandler.AttachStore(Directive[1], Directive[2], Directive[3], Directive[4]);
                                        sw.Write(ret);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "COPYSTORE":
                                        //copy题库
                                        string res = DataBaseHandler.CopyStore(Directive[1], Directive[2]);
                                        sw.Write(res);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "GETFILELIST":
                                        // A second argument, when present, is passed on to
                                        // getFileList; the folder is always AppPath + \ + field 1.
                                        if (Directive.Length > 2)
                                            strXML = DataBaseHandler.getFileList(SysEnv.AppPath + "\\" + Directive[1], Directive[2]);
                                        else
                                            strXML = DataBaseHandler.getFileList(SysEnv.AppPath + "\\" + Directive[1]);
                                        sw.Write(strXML);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "BACKUPDB":
                                        // An empty field 1 backs up the system database under
                                        // AppPath; otherwise the named store file is compressed
                                        // and sent back. Both paths end with OK.
                                        if (Directive[1] == string.Empty)
                                        {
                                            strXML = DataBaseHandler.backupSysDataBase(SysEnv.AppPath);
                                        }
                                        else//备份指定的试卷库
                                        {
                                            #region 打包试卷库文件
                                            // Archive name is field 1 up to its first dot plus
                                            // .rar, e.g. store1.db gives store1.rar, resolved by
                                            // getDbFullFileName like the database file itself.
                                            string zipFile = DataBaseHandler.getDbFullFileName(Directive[1].Split('.')[0] + ".rar");//找到数据库文件

                                            string dbFile = DataBaseHandler.getDbFullFileName(Directive[1]);
                                            FileSystemHelper.CompressFile(dbFile, zipFile);

                                            FileInfo zipInfo = new FileInfo(zipFile);

                                            // The archive goes back with the same RECFILE
                                            // handshake as DOWNFILE; if compression left no file,
                                            // only OK is sent.
                                            if (zipInfo.Exists)
                                            {
                                                sw.WriteLine("RECFILE:" + zipInfo.Name + ":" + zipInfo.Length.ToString());
                                                sw.Flush();
                                                sr.ReadLine();
                                                if (zipInfo.Length > 0)
                                                {
                                                    SendFile(zipInfo, ref ns);
                                                    sr.ReadLine();
                                                }
                                            }
                                            #endregion
                                        }
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "RESTOREDB":
                                        // The mapper is closed before any archive is extracted, on
                                        // every branch of this command.
                                        DbMapper.Close();
                                        // With empty field 1 the archive named by field 2 already
                                        // lies under AppPath and is extracted with no transfer,
                                        // into AppPath\Mysql when DataSourse is MYSQL; both fields
                                        // empty only answers OK.
                                        if (Directive[1] == string.Empty)
                                        {
                                            if (Directive[2] != string.Empty)
                                            {
                                                FileSystemHelper.DeCompress(FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + Directive[2]),
                                                    SysEnv.DataSourse == "MYSQL" ? SysEnv.AppPath + @"\Mysql" : SysEnv.AppPath);//还原系统数据库
                                            }
                                        }
                                        else
                                        {
                                            sw.WriteLine("TRANSBEGIN");
                                            sw.Flush();

                                            #region 接收试卷库文件
                                            // Field 1 is compared lowercased with \temp\temp.bak:
                                            // that upload is stored under AppPath and extracted
                                            // like the system restore; any other name is received
                                            // as <store file>.tmp and extracted into the database
                                            // folder. Field 2 is the byte count.
                                            if (Directive[1].ToLower() == @"\temp\temp.bak")
                                            {
                                                ReciveFile(SysEnv.AppPath + Directive[1], Directive[2], ref ns);
                                                FileSystemHelper.DeCompress(SysEnv.AppPath + Directive[1],
                                                    SysEnv.DataSourse == "MYSQL" ? SysEnv.AppPath + @"\Mysql" : SysEnv.AppPath);
                                            }
                                            else
                                            {
                                                string zipedFile = DataBaseHandler.getDbFullFileName(Directive[1] + ".tmp");//找到数据库文件

                                                ReciveFile(zipedFile, Directive[2], ref ns);

                                                FileSystemHelper.DeCompress(zipedFile,
                                                    DataBaseHandler.getDbPath());
                                            }
                                            #endregion
                                        }

                                        sw.WriteLine("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    case "UPGRADESTORE":
                                        // The handler's integer result is returned as text.
                                        int len = DataBaseHandler.UpgradeStore(Directive[1]);
                                        sw.Write(len);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 自动阅卷
                                    case "JUDGEPAPER":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        info = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(info);
                                        // Judging runs on the message's store id and SQL strings,
                                        // and the handler's string is the reply.
                                        strXML = MessageHandler.JudgePaper(mq.StoreId, mq.SqlStringCollection);
                                        sw.Write(strXML);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 警告信息
                                    case "WARNING":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        bytes = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(bytes);
                                        string answer = "";
                                        // Each SQL string here is an IP address that gets the line
                                        // WARNING through SendMessage. The first BAD: result
                                        // sticks, otherwise the last result is kept: OK, BAD:x, OK
                                        // returns BAD:x, and an empty list returns an empty reply.
                                        foreach (string student in mq.SqlStringCollection)
                                        {
                                            string sent = SendMessage(student, "WARNING");
                                            if (!answer.StartsWith("BAD:")) answer = sent;
                                        }
                                        sw.Write(answer);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 强制考生下线,关闭考试
                                    case "CLSEXAM":
                                        sw.WriteLine("SENDSQL");
                                        sw.Flush();
                                        recSize = Func.ConvertToInt32(Directive[1]);
                                        bytes = ReciveStreamData(recSize, ref ns);
                                        mq = Serializer.BytesToMessage(bytes);
                                        // The message's strings are handed to CloseExam, and OK
                                        // follows unless the handler throws.
                                        MessageHandler.CloseExam(mq.SqlStringCollection);
                                        sw.Write("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 从服务器端下载考试文件夹
                                    case "DOWNEXAM":
                                        //请求从远程服务器下载试卷以及素材
                                        string packet = MessageHandler.DownLoadExam(Directive[1], 1103, Directive[2], SysEnv.AppPath);
                                        sw.Write(packet);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 上传考试文件夹查询当年审核结果
                                    case "UPRESULT":
                                        packet = MessageHandler.UploadResult(Directive[1], 1103, Directive[2]);
                                        sw.Write(packet);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 报名资料上传
                                    case "UPLOAD":
                                        packet = MessageHandler.UploadData(Directive[1], 1103, Directive[2]);
                                        sw.Write(packet);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 获取学校审核状态
                                    case "GETAUDIT":
                                        packet = MessageHandler.getSchlAuditInfo(Directive[1], 1103, Directive[2]);
                                        sw.Write(packet);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 修改产品信息
                                    case "UPDATEREGINFO":
                                        packet = DataBaseHandler.UpdateProductInfo(Directive[1], Directive[2]);
                                        sw.Write(packet);
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    #region 视频监控
                                    case "MONITOR":
                                        // Relays images from the address in field 1 to this caller
                                        // until that address closes its connection; no reply is
                                        // written here.
                                        MonitorClient(Directive[1], ref ns);
                                        break;
                                    #endregion

                                    #region 接收监考端视频视频抓拍
                                    case "SENDVIDEO":
                                        // Field 1 carries two ids and a byte count separated by
                                        // backslashes; see RecieveVideo.
                                        RecieveVideo(Directive[1], ref ns);
                                        break;
                                    #endregion

                                    #region 测试
                                    case "TEST":
                                        sw.WriteLine("OK");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                    #endregion

                                    // Unknown commands with at least one colon answer BAD COMMAND
                                    // as a line.
                                    default:
                                        sw.WriteLine("BAD COMMAND");
                                        sw.Flush();
                                        sw.Close();
                                        break;
                                }

                                // Drops the result set and requests a full garbage collection
                                // before the lock is released.
                                ds = new DataSet();
                                System.GC.Collect();
							}
						}
					}
				}
				catch(Exception ex)
				{
                    // Logs the command name from the first colon field; readSr starts as an empty
                    // string, so this still works when the failure came before any line was read.
                    string msg = string.Format("响应客户端函数出错,异常消息为:{0} At: {1} Source:{2}", ex.Message, readSr.Split(':')[0], ex.Source);
                    logHelper.WriteLog(msg, EventLogEntryType.Error);
                    // Tries to tell the client the error; if sw was never created or the stream is
                    // already closed, the resulting exception is swallowed so logging remains the
                    // only effect.
                    try
                    {
                         sw.Write("BAD:"+ex.Message);
                         sw.Flush();
                         sw.Close();
                    }
                    catch { };
				}
				finally
				{
					// Runs on every path, including the early return and the branches that never
					// close a writer.
					if(ns != null) ns.Close();
				}
			}
		}

		#region 自定义操作
		/// <summary>
		/// Returns null after logging when paper generation throws; BEGIN maps that to BAD:0 and
		/// GETPAPER to BAD:1.
		/// </summary>
		private XmlDocument GiveExamPaper(string studentId,string examId)
        {
            try
            {
                return PaperProductor.ExamPageIssue(SysEnv.AppPath, studentId, examId);
            }
            catch (Exception err)
            {
                string msg = string.Format("生成试卷出错,异常消息为:{0}", err.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
                return null;
            }
		}

		/// <summary>
		/// 同步考试目录下试卷素材/指定目录下文件夹(递归生成文件列表)
		/// </summary>
		/// <param name="strPath"></param>
		/// <param name="ns"></param>
		private void SendExamFiles(string strPath, ref NetworkStream ns, int startIndx)
		{
			// Recursively sends a folder tree; startIndx is the length of the root prefix removed
			// from every name, so names arrive relative to the root. Each header is written
			// without a newline and followed by a one-line acknowledgement.
			StreamReader sr=new StreamReader(ns, Encoding.GetEncoding("GB2312"));
			StreamWriter sw=new StreamWriter(ns,Encoding.GetEncoding("GB2312"));

			//写入目录名
			if(strPath.Length > startIndx)
			{
				// The root itself gets no MKDIR: root X\E07\ has length 6, so with startIndx 6 the
				// folder X\E07\img is announced as MKDIR:img.
				sw.Write("MKDIR:"+strPath.Substring(startIndx));
				sw.Flush();
				sr.ReadLine();
			}
			//写入目录
			string[] dirs=Directory.GetDirectories(strPath);
			// Each recursive call announces its own folder before its contents, so an MKDIR always
			// precedes the files inside it, and subfolders finish before the files of the current
			// level.
			foreach(string dir in dirs)
			{
				SendExamFiles(dir, ref ns, startIndx);
			}
			//写入文件
			string[] files=Directory.GetFiles(strPath);
			foreach(string filePath in files)
			{
				FileInfo fi=new FileInfo(filePath);
				// Paper files (.epp) are not sent; the comparison is case-sensitive, so .EPP still
				// goes out.
				if(fi.Extension!=".epp")
				{
					// Header RECFILE:<relative path>:<length>, one acknowledgement, then the bytes
					// and a second acknowledgement when the file is non-empty.
					sw.Write("RECFILE:"+fi.FullName.Substring(startIndx)+":"+fi.Length);
					sw.Flush();
					sr.ReadLine();

					if(fi.Length > 0)
					{
						SendFile(fi, ref ns);
						sr.ReadLine();
					}
				}
			}
		}
		/// <summary>
		/// 传送附加的媒体文件
		/// </summary>
		/// <param name="xdoc"></param>
		/// <param name="ns"></param>
		private void SendAttachMedia(XmlDocument xdoc, ref NetworkStream ns)
		{
			StreamReader sr=new StreamReader(ns, Encoding.GetEncoding("GB2312"));
			StreamWriter sw=new StreamWriter(ns,Encoding.GetEncoding("GB2312"));

			// The root's StoreId selects AppPath\Material\store_<id>\ as the folder the Image
			// attributes are relative to.
			string storeId = xdoc.DocumentElement.Attributes["StoreId"].Value;
			string courseware = SysEnv.AppPath + @"\Material\" + "store_"+ storeId +@"\";
			// Every Subject element anywhere in the paper is checked; one with a blank Image, or
			// whose file is absent, is skipped without telling the client.
			XmlNodeList nod = xdoc.SelectNodes("//Subject");

            foreach (XmlNode nd in nod)
            {
                string quesId = nd.Attributes["QuesId"].ToString();
                string path = nd.Attributes["Image"].Value;
                if (path.Trim() != string.Empty)
                {
                    FileInfo fi = new FileInfo(courseware + path);
                    if (fi.Exists)
                    {
                        // Only the file name goes into the header, dropping any folder part of the
                        // Image path; the handshake matches SendExamFiles.
                        sw.Write("RECFILE:" + fi.Name + ":" + fi.Length);
                        sw.Flush();
                        sr.ReadLine();
                        if (fi.Length > 0)
                        {
                            SendFile(fi, ref ns);
                            sr.ReadLine();
                        }
                    }
                }
            }
		}

		/// <summary>
		/// 同步远程文件夹
		/// </summary>
		/// <param name="relativePath"></param>
		/// <param name="ns"></param>
		private void SendFolder(string relativePath, ref NetworkStream ns)
		{
			StreamReader sr=new StreamReader(ns, Encoding.GetEncoding("GB2312"));
			StreamWriter sw=new StreamWriter(ns,Encoding.GetEncoding("GB2312"));

			// The folder is resolved under AppPath; Directory.GetFiles lists only its top level,
			// so subfolders are not sent.
			string strPath = FileSystemHelper.InFolder(SysEnv.AppPath, SysEnv.AppPath + "\\" + relativePath);			

			//写入文件
			string[] files=Directory.GetFiles(strPath);
			foreach(string filePath in files)
			{
				FileInfo fi=new FileInfo(filePath);
				// Unlike SendAttachMedia, this header ends with a newline.
				sw.WriteLine("RECFILE:"+fi.Name+":"+fi.Length);
				sw.Flush();
				sr.ReadLine();

				if(fi.Length > 0)
				{
					SendFile(fi, ref ns);
					sr.ReadLine();
				}
			}
		}

		/// <summary>
		/// 发信息文件
		/// </summary>
		/// <param name="fi"></param>
		/// <param name="ns"></param>
		private void SendFile(FileInfo fi, ref NetworkStream ns)
		{
			// Streams the file in reads of up to 8192 bytes straight to the socket with no length
			// prefix, since the caller has already announced the length. Errors are logged and
			// rethrown so the request fails in the outer catch.
			BinaryWriter bw=new BinaryWriter(ns);

            try
            {
                using (FileStream fr = fi.OpenRead())
                {     

				byte[] buff=new byte[1024 * 8];
				int iBytes;
				// Read returns 0 only at end of file, ending the copy; a 20000-byte file goes out
				// as 8192, 8192 and 3616 bytes.
				while((iBytes = fr.Read(buff,0,1024 * 8)) != 0)
				{
					bw.Write(buff,0,iBytes);
				}
                }
            }
            catch (Exception err)
            {
                string msg = string.Format("发送文件出错,异常消息为:{0}", err.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
                throw;
            }		
		}

		/// <summary>
		/// 发送加密之前的数据流
		/// </summary>
		/// <param name="buff"></param>
		/// <param name="ns"></param>
		private void SendStreamData(byte[] buff, ref NetworkStream ns)
		{
			// Writes buff in chunks of at most 8192 bytes, flushing each; failures are only
			// logged, so the caller continues as if the data went out.
			BinaryWriter bw=new BinaryWriter(ns);
			int total = buff.Length;
            int start = 0;
            int left = total;
            int step = 0;

            try
            {
                while (left > 0)
                {
                    // For 20000 bytes: step 8192 (left 11808), 8192 (left 3616), 3616 (left 0); an
                    // empty array writes nothing.
                    step = Math.Min(left, 1024 * 8);
                    bw.Write(buff, start, step);
                    bw.Flush();
                    start = start + step;
                    left = left - step;
                }
            }
            catch (Exception err)
            {
                string msg = string.Format("发送数据流出错,异常消息为:{0}", err.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
            }
		}
		
		/// <summary>
		/// 向指定客户端发送信息
		/// </summary>
		/// <param name="strIP"></param>
		/// <param name="Msg"></param>
		/// <returns></returns>
		private string SendMessage(string strIP, string Msg)
		{
			// Blank addresses return an empty string without connecting, which WARNING keeps as a
			// non-failure result.
			if(strIP.Trim() == string.Empty) return "";
			TcpClient client=null;				
			try
			{
				System.Net.IPAddress addr=System.Net.IPAddress.Parse(strIP);
				// Connects to port 2001 of the given address, writes Msg as one line and closes;
				// parse or connect failures come back as BAD:<message> instead of throwing.
				System.Net.IPEndPoint ipEndpoint=new System.Net.IPEndPoint(addr, 2001);
				client = new TcpClient();
				client.Connect(ipEndpoint);
				NetworkStream ns=client.GetStream();						
				StreamWriter sw = new StreamWriter(ns, System.Text.Encoding.GetEncoding("GB2312"));
				sw.WriteLine(Msg);
				sw.Flush();
				ns.Close();
			}
			catch(Exception e)
			{
				return "BAD:"+e.Message;
			}
			finally
			{
				// The client is closed on both paths; OK is returned only when no exception
				// occurred.
				if(client!=null) client.Close();
			}
			return "OK";
		}
		/// <summary>
		/// 接收考卷信息(文本方式)
		/// </summary>
		/// <param name="ns"></param>
		/// <param name="fileName"></param>
		private bool RecivePaperSummary(ref NetworkStream ns, string fileName)
		{
           
			// Length-prefixed receive of a paper stub: SENDPAPER with no newline, a decimal length
			// line from the client, OK, then the bytes, decoded as UTF-16 (Encoding.Unicode) XML,
			// parsed and saved to fileName. These wrappers use StreamReader's default encoding,
			// not GB2312.
			bool saveOk=false;
			StreamReader sr = new StreamReader(ns);
			StreamWriter sw=new StreamWriter(ns);
			BinaryReader br=new BinaryReader(ns);
			string strJson="";

			int total=0,got=0;
			byte[] buff=new byte[1024 * 8];			

			try
			{

				sw.Write("SENDPAPER");
				sw.Flush();
				total=Func.ConvertToInt32(sr.ReadLine());
				byte[] info = new byte[total];
				sw.Write("OK");
				sw.Flush();

				int k = 0;
				// Copies each chunk into info at offset k; if the client closes early the loop
				// ends on got == 0 and the tail of info stays zero.
				while(total > 0)
				{
					got=br.Read(buff, 0, 1024 * 8);
					if(got == 0) {break;}

                    int q = 0;
                    for (; q < got; q++)
                    {
                        info[k + q] = buff[q];
                    }

					total=total-got;
					k = k + got;
				}
                // UTF-16 takes two bytes per character here, so a 1000-character paper arrives as
                // 2000 bytes.
                strJson = System.Text.Encoding.Unicode.GetString(info);
				XmlDocument xdoc = new XmlDocument();
				xdoc.LoadXml(strJson);
				xdoc.Save(fileName);
				// SAVEOK is sent only after the document parsed and saved; an exception such as
				// invalid XML answers SAVEBAD.
				sw.Write("SAVEOK");
				sw.Flush();
				saveOk=true;
			}
			catch(Exception e)
			{
                string msg = string.Format("接收试卷存根出错,异常消息为:{0}", e.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
				sw.Write("SAVEBAD");
				sw.Flush();
			}
			finally
			{
				// Closing these wrappers also closes the shared network stream, so nothing more
				// can be sent on this connection once the helper returns.
				sw.Close();
				sr.Close();
				br.Close();
			}
			return saveOk;
		}
		/// <summary>
		/// 接收交卷信息(文本方式)
		/// </summary>
		/// <param name="ns"></param>
		/// <param name="fileName"></param>
		private void AcceptCommitPaper(ref NetworkStream ns, string fileName, string examId, string studentId)
		{
			// Receives a committed paper the same length-prefixed way as RecivePaperSummary but
			// with newline-terminated replies; after saving it takes the student's media files
			// into the paper's folder and queues a message naming the paper file.
			StreamReader sr = new StreamReader(ns);
			StreamWriter sw=new StreamWriter(ns);
			BinaryReader br=new BinaryReader(ns);
			string strJson="";

			int total=0,got=0;
			byte[] buff=new byte[1024 * 8];

			// Folder part including the last backslash: PaperPath\E07\S01\Stub_S01.epp gives
			// PaperPath\E07\S01\.
			string sFolder = fileName.Substring(0, (fileName.LastIndexOf('\\') + 1));
            // Timestamp for the queue key; hh is the 12-hour hour field, so 14:05:09 formats its
            // time part as 02-05-09.
            string tmStr = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss");

			try
			{
				sw.WriteLine("SENDPAPER");
				sw.Flush();

				total=Func.ConvertToInt32(sr.ReadLine());
				byte[] info=new byte[total];

				sw.WriteLine("OK");
				sw.Flush();

				int j = 0;
				while (total > 0)
				{
					got = br.Read(buff, 0, 1024 * 8);
					if (got == 0) { break; }

                    int i=0;
                    for (; i < got; i++)
                    {
                        info[j + i] = buff[i];
                    }				
					total=total-got;
					j = j + got;
				}
				strJson=System.Text.Encoding.Unicode.GetString(info);

				XmlDocument xdoc=new XmlDocument();
                xdoc.LoadXml(strJson);
				if(xdoc != null)
				{
					xdoc.Save(fileName);		
			
					//反馈学生交卷值的需要在客户端收到数据后才能继续传送
					sw.WriteLine("TRANSBEGIN");//学生发送媒体文件相关信息到相应的媒体文件
					sw.Flush();
					// Each existing subfolder of the paper's folder is passed to Func.DelTree
					// before receiving, while files directly in it, including the stub just saved,
					// are not touched by that step.
					ReciveExamFiles(sFolder, ref ns);
					sw.WriteLine("TRANSOVER");
					sw.Flush();	

                    // State "9" is recorded with an empty location once all files have arrived.
                    MessageHandler.UpdateStudentLineState(studentId, examId , "", "9");

                    // The queue key is exam_student_timestamp, e.g. E07_S01_<timestamp>, and the
                    // saved file path travels with it.
                    MessageQueue.Send(new MessageContent(examId + "_" + studentId + "_" + tmStr, fileName));
				}
				else
				{	
					sw.Write("SAVEBAD");
					sw.Flush();
				}
			}
			catch(Exception e)
			{
                string msg = string.Format("接收交卷出错,异常消息为:{0}", e.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
				// A failure at any step is logged and answered with SAVEBAD, and the steps after
				// it, such as the state update or the queue message, do not run.
				sw.WriteLine("SAVEBAD");
				sw.Flush();
			}
			finally 
			{
				sw.Close();
				sr.Close();
				br.Close();
			}
		}
		/// <summary>
		/// 接收交卷信息(文本方式)对照ACCEPTCOMMITPAPER
		/// </summary>
		/// <param name="ns"></param>
        /// <param name="fileName"></param>
		private void AcceptCommit(ref NetworkStream ns, string fileName, string examId, string studentId)
		{
			// Variant of AcceptCommitPaper without a length prefix: after SENDPAPER the XML is
			// read with the default-encoding reader until the stream reports its end, then saved,
			// media files received and the paper queued the same way.
			StreamReader sr = new StreamReader(ns);
			StreamWriter sw=new StreamWriter(ns);
			BinaryReader br=new BinaryReader(ns);
			string strJson="";
			
			string sFolder = fileName.Substring(0, (fileName.LastIndexOf('\\') + 1));
			string tmStr = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss");

			try
			{
				sw.WriteLine("SENDPAPER");
				sw.Flush();

				//对照ACCEPTCOMMITPAPER
				strJson = sr.ReadToEnd();
				XmlDocument xdoc=new XmlDocument();
                xdoc.LoadXml(strJson);
				if(xdoc != null)
				{
					xdoc.Save(fileName);		
			
					//反馈学生交卷值的需要在客户端收到数据后才能继续传送
					sw.WriteLine("TRANSBEGIN");//学生发送媒体文件相关信息到相应的媒体文件
					sw.Flush();
					ReciveExamFiles(sFolder, ref ns);
					sw.Write("TRANSOVER");
					sw.Flush();	

                    MessageHandler.UpdateStudentLineState(studentId, examId, "", "9");

                    MessageQueue.Send(new MessageContent(examId + "_" + studentId + "_" + tmStr,fileName));
				}
				else
				{	
					sw.Write("SAVEBAD");
					sw.Flush();
				}
			}
			catch(Exception e)
			{
                string msg = string.Format("接收交卷出错,异常消息为:{0}", e.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
				sw.Write("SAVEBAD");
				sw.Flush();
			}
			sw.Close();
			sr.Close();
			br.Close();
		}
		/// <summary>
		/// 接收完整加密试卷文件
		/// </summary>
		/// <param name="ns"></param>
		/// <param name="PaperFile">目录\文件名</param>
		private void RecWholePaper(string PaperFile, ref NetworkStream ns)
		{
			// Receives a whole paper as length-prefixed UTF-16 XML and stores it through
			// CryptoFile.Write; any existing file is deleted before the transfer begins, so the
			// previous paper is gone even if this transfer fails.
			StreamReader sr = new StreamReader(ns);
			StreamWriter sw=new StreamWriter(ns);
			BinaryReader br=new BinaryReader(ns);
			string strJson="";
			int total=0, got=0;
			byte[] buff=new byte[1024 * 8];
			if (File.Exists(PaperFile))
                File.Delete(PaperFile);

			sw.Write("SENDPAPER");
			sw.Flush();
			try
			{				
				// Int32.Parse throws on an empty or non-numeric line, which lands in the catch and
				// answers SAVEBAD.
				total=Int32.Parse(sr.ReadLine());
				byte[] info = new byte[total];
				sw.Write("OK");
				sw.Flush();

				int k = 0;
				while(total > 0)
				{
					got=br.Read(buff,0,1024 * 8);
					if(got == 0){break;}
					for (int p = 0; p < got; p++)
					{
						info[k + p] = buff[p];
					}

					total=total-got;
					k = k + got;
				}

                strJson = System.Text.Encoding.Unicode.GetString(info);
				// An empty decoded text, as from a zero length, sends neither SAVEOK nor SAVEBAD;
				// the client only sees the connection close.
				if(strJson!="")
				{
					XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(strJson);
					CryptoFile enc=new CryptoFile();
					enc.Write(ref xdoc, PaperFile);		
					sw.Write("SAVEOK");
					sw.Flush();
				}
			}
			catch(Exception e)
			{
                string msg = string.Format("接收完整方式交卷出错,异常消息为:{0}", e.Message);
                logHelper.WriteLog(msg, EventLogEntryType.Error);
				sw.Write("SAVEBAD");
				sw.Flush();
			}
			finally 
			{
				sw.Close();
				sr.Close();
				br.Close();
			}
		}
		/// <summary>
		/// 从客户端接收考试素材
		/// </summary>
		/// <param name="strPath"></param>
		/// <param name="ns"></param>
		private void ReciveExamFiles(string strPath, ref NetworkStream ns)
		{
			// Receives a tree of files and folders into strPath; names are appended directly, so
			// callers pass strPath ending in a backslash. Each request is one line answered with
			// OK, and any other line ends the exchange and returns to the caller.
			StreamReader sr=new StreamReader(ns, Encoding.GetEncoding("GB2312"));
			StreamWriter sw=new StreamWriter(ns, Encoding.GetEncoding("GB2312"));
			string sRead, sFileName;
			string[] sSend;

			// Each subfolder of an existing target is passed to Func.DelTree before receiving; a
			// missing target is created.
			if(Directory.Exists(strPath))
			{
				string[] dirs=Directory.GetDirectories(strPath);
				for(int i=0;i<dirs.Length;i++)
				{
					sFileName=dirs[i];
					Func.DelTree(sFileName);//递归上级目录
				}
			}
			else	//创建目录				
			{
				Directory.CreateDirectory(strPath);
			}

			while(true)
			{
				//典型信息格式'SENDFILE:filename:filelen'
				sRead = sr.ReadLine();
				// Requests look like SENDFILE:img\a.png:2048 or MKDIR:img, split on ':' into
				// keyword, name and length.
				sSend=sRead.Split(':');
				if(sSend[0]=="SENDFILE")
				{
					// A length of exactly "0" only creates an empty file; otherwise OK, the raw
					// bytes via ReciveFile, and a second OK once they are written.
					if(sSend[2].Trim()=="0")
					{								
						File.Create(FileSystemHelper.InFolder(strPath, strPath+sSend[1].Trim())).Close();
						sw.Write("OK");
						sw.Flush();						
					}
					else
					{
						sw.Write("OK");
						sw.Flush();
						ReciveFile(FileSystemHelper.InFolder(strPath, strPath+sSend[1].Trim()),sSend[2].Trim(),ref ns);
						sw.Write("OK");
						sw.Flush();
						
					}					
				}
				else if (sSend[0] == "MKDIR")
				{
					// MKDIR creates the subfolder when it is missing and answers OK either way.
					if(!System.IO.Directory.Exists(strPath+sSend[1].Trim())) 
                        System.IO.Directory.CreateDirectory(FileSystemHelper.InFolder(strPath, strPath+sSend[1].Trim()));
					sw.Write("OK");
					sw.Flush();	
				}
				else
				{
					break;
				}
			}
		}
		/// <summary>
		/// 从客户端接收文件
		/// </summary>
		/// <param name="FileName"></param>
		/// <param name="FileLen"></param>
		/// <param name="ns"></param>
		private void ReciveFile(string FileName, string FileLen, ref NetworkStream ns)
		{	
			// Writes FileLen bytes from the socket into FileName, creating its folder and
			// replacing any existing file; it stops early if the client closes, leaving a shorter
			// file. long.Parse throws on a non-numeric length before anything is touched.
			long total=long.Parse(FileLen);
			BinaryReader br=new BinaryReader(ns);
			string path=Path.GetDirectoryName(FileName);
			if(!Directory.Exists(path)) Directory.CreateDirectory(path);
            if (File.Exists(FileName)) File.Delete(FileName);
			FileStream fw = new FileStream(FileName,FileMode.Create,FileAccess.Write);
			try
			{
				byte[] buff=new byte[1024 * 8];
				while(total>0)
				{
					int got=br.Read(buff,0,1024 * 8);
					if(got == 0){break;}
					fw.Write(buff,0,got);
					total=total-got;
				}
			}
			finally
			{
				// The file is closed even if a read fails; the exception still reaches the caller.
				fw.Close();
			}
		}
		/// <summary>
		/// 接收加密之前的数据流
		/// </summary>
		/// <param name="total"></param>
		/// <param name="ns"></param>
		private byte[] ReciveStreamData(int total, ref NetworkStream ns)
		{			
            // Returns a buffer of exactly total bytes; reads never ask for more than the remaining
            // count, so bytes after the payload stay on the stream. If the client closes early the
            // rest stays zero, and a negative total throws when the array is allocated.
            byte[] buff = new byte[total];
			int start = 0, step = 0;
			int count;
			BinaryReader br=new BinaryReader(ns);
			while(total>0)
			{
				// For total 10000: the first read asks for up to 8192, and a short read of 3000
				// leaves 7000 still requested from offset 3000.
				step = Math.Min(total,1024 * 8);
				count=br.Read(buff,start,step);
				if(count == 0){break;}
				total=total-count;
                start = start + count;
			}
			return buff;
		}

        private void timer1_Tick(object sender, EventArgs e)
		{

		}
		#endregion

        	#region 自定义操作
        /// <summary>
        /// 监视客户端考试情况
		/// </summary>
		/// <param name="strIP"></param>
		/// <param name="ns1"></param>
		private void MonitorClient(string strIP, ref NetworkStream ns1)
		{
			//考试端节点设置为服务端，监考端节点设置为客户端
            TcpClient client = null;
            // Bridges two connections: ns is opened to the examinee machine at strIP port 8686,
            // and ns1 is the caller watching it. Sending "0" starts the feed, and the loop runs
            // until the examinee side closes.
            string strJson="";
			try
			{
				System.Net.IPAddress addr=System.Net.IPAddress.Parse(strIP);
				System.Net.IPEndPoint ipEndpoint=new System.Net.IPEndPoint(addr, 8686);
				client = new TcpClient();
				client.Connect(ipEndpoint);
				NetworkStream ns=client.GetStream();						
				StreamReader sr = new StreamReader(ns, System.Text.Encoding.GetEncoding("GB2312"));
				StreamWriter sw = new StreamWriter(ns, System.Text.Encoding.GetEncoding("GB2312"));	
				BinaryReader br=new BinaryReader(ns);

				/*监考端NetworkStream*/
				StreamReader sr1 = new StreamReader(ns1, System.Text.Encoding.GetEncoding("GB2312"));
				StreamWriter sw1 = new StreamWriter(ns1, System.Text.Encoding.GetEncoding("GB2312"));
				BinaryWriter bw1=new BinaryWriter(ns1);
				
				sw.WriteLine("0");
				sw.Flush();
			
				while((strJson=sr.ReadLine()) != null)
				{
                    int start=0, step=0, total=0, got=0;
					string[] strInfo=strJson.Split('|');
					// For IMGINFO|<length>|... the header line is forwarded to the caller and one
					// reply line awaited, then "1" asks the examinee for the image, whose <length>
					// bytes are read and written to the caller unchanged.
					if(strInfo[0] == "IMGINFO")
					{
						total = Func.ConvertToInt32(strInfo[1]);
						byte[] buff=new byte[total];		
						start = 0;
						
						/*监考端*/
						sw1.WriteLine(strJson);
						sw1.Flush();
						strJson = sr1.ReadLine();

						sw.WriteLine("1");
						sw.Flush();
						// Reads never exceed the remaining count, so the next header line is not
						// consumed; an early close leaves zeros in the tail, which are still
						// forwarded.
						while(total>0)
						{
							step = Math.Min(total, 1024 * 8);
							got=br.Read(buff,start,step);
							if(got == 0) {break;}
							total=total-got;
							start = start+got;
						}
						bw1.Write(buff);
					}
					// After every line, image or not, one more line is read from the caller and
					// "2" is sent to the examinee, so an image costs the caller two reply lines
					// and any other line one.
					strJson = sr1.ReadLine();
					sw.WriteLine("2");
					sw.Flush();
				}
			}
			catch(Exception)
			{
				// Errors propagate to ClientResponse's catch; only the outgoing TcpClient is
				// closed here.
				throw;
			}
			finally
			{
				if(client!=null) client.Close();
			}
		}

		/// <summary>
		/// 从客户端接收视频抓拍
		/// </summary>
		/// <param name="parm"></param>
		/// <param name="ns"></param>
		private void RecieveVideo(string parm, ref NetworkStream ns)
		{
			// parm is id\id\length separated by backslashes; info[0] and info[1] go to SaveCapture
			// and info[2] sizes the buffer.
			string[] info = parm.Split('\\');
			StreamReader sr=new StreamReader(ns, Encoding.GetEncoding("GB2312"));
			StreamWriter sw=new StreamWriter(ns, Encoding.GetEncoding("GB2312"));
			BinaryReader br=new BinaryReader(ns);

			int total = Func.ConvertToInt32(info[2]);
			int start=0, count=0, step=0;
			byte[] buff=new byte[total];

			// SENDVIDEO is the go-ahead line; the image is then read in chunks of at most 8192
			// bytes until length bytes arrive or the client closes.
			sw.WriteLine("SENDVIDEO");
			sw.Flush();

			while(total>0)
			{
				step = Math.Min(total,1024 * 8);
				count=br.Read(buff,start,step);
				if(count == 0){break;}
				total=total-count;
				start = start + count;
			}

			try
			{
                // Locks this instance, the same object ClientResponse already holds for this
                // command, so the lock is reentrant here.
                lock (this)
                {
                    MessageHandler.SaveCapture(buff, info[0], info[1]);
                }
			}
			catch
			{
				throw;
			}
		}
		#endregion			
	}
}
