/*
 * Grades exam papers held as XML. Each Subject node's Answer is compared with its key, the points
 * earned go into the node's Result attribute, and those points are summed per question type.
 * JudgeByStub trusts the Result values already in a stub and re-judges only type 5 questions.
 * JudgeByPaper re-scores every question against keys read from the question store. Both then save
 * the totals through SaveResult, write a timestamped Paper file through crypt, and batch one
 * Rslt_Questions row per question. One timestamp string links the output file name, the JudgeDate
 * of the total row and the Analisys column of the history rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;
using System.Globalization;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// An instance holds the ids of the paper judged last. JudgeByStub and JudgeByPaper overwrite
    /// _examid and _studentid on every call, so after a batch the properties show the final paper's
    /// ids.
    /// </summary>
    public class PaperJudger
    {
        /// <summary>
        /// Judging assigns only _studentid and _examid; the other four fields change only through
        /// their property setters.
        /// </summary>
        string _studentid; 
        string _studentname; 
        string _examid; 
        string _examname; 
        string _starttime; 
        int _timeuse;

        public string StudentId
        {
            get { return _studentid; }
            set { _studentid = value; }
        }
        public string StudentName
        {
            get { return _studentname; }
            set { _studentname = value; }
        }
        public string ExamId
        {
            get { return _examid; }
            set { _examid = value; }
        }
        public string ExamName
        {
            get { return _examname; }
            set { _examname = value; }
        }
        public string StartTime
        {
            get { return _starttime; }
            set { _starttime = value; }
        }
        public int TimeUse
        {
            get { return _timeuse; }
            set { _timeuse = value; }
        }

        /// <summary>
        /// Every constructor creates crypt, so the judging methods use it without a null check. It
        /// reads the .epp paper files and writes the graded copies.
        /// </summary>
        private CryptoFile crypt = null;
        public PaperJudger()
        {
            crypt = new CryptoFile();
        }

        /// <summary>
        /// Besides creating crypt, this assigns the static SysEnv.ConnString, so the value is
        /// shared by everything that reads it, not just this instance.
        /// </summary>
        public PaperJudger(string conString)
        {
            crypt = new CryptoFile();
            SysEnv.ConnString = conString;
        }

        /// <summary>
        /// 根据Stub文件判卷，如果没有试卷文件，根据Stub生产试卷文件，然后判卷，
        /// 并把判卷结果写入带时间戳的试卷文件。
        /// </summary>
        /// <param name="stubfile">Stub文件</param>
        public void JudgeByStub(string stubfile)
        {
            // Running per-type totals, handed to SaveResult in this fixed order. Types 5 and 7
            // both add into scoreOprate.
            double scoreSingle = 0.0; //单选题总分
            double scoreMany = 0.0; //多选题总分
            double scoreJudge = 0.0; //判断题总分
            double scoreCalking = 0.0; //填空题总分
            double scoreOprate = 0.0; //操作题总分
            double scoreApply = 0.0; //应用题总分

            XmlDocument doc = null;
            XmlDocument docStub = new XmlDocument();
            List<string> sqls = new List<string>();
            // Both the paper files and the per-question operation files are resolved against the
            // stub's own directory.
            string examPath = Path.GetDirectoryName(stubfile);

            try
            {
                docStub.Load(stubfile);
                XmlNodeList xlSubjects = docStub.SelectNodes("//Subject");

                // Missing root attributes make Attributes[...] return null, and .Value then
                // throws; the outer catch rewraps that exception.
                _examid = docStub.DocumentElement.Attributes["ExamId"].Value;
                _studentid = docStub.DocumentElement.Attributes["ExamneeId"].Value;
                string storeId = docStub.DocumentElement.Attributes["StoreId"].Value;
                // Paper_<id>.epp is the untimestamped source. The graded result goes to
                // Paper_<id>(<timestamp>).epp, so the source file is never overwritten here.
                string paperPath = examPath + "\\Paper_" + _studentid + ".epp";
                // The format contains no parentheses, so getTimeStamp can later recover this exact
                // text from between the brackets of the output file name.
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                if (File.Exists(paperPath)) //如果存在试卷文件，则读取
                    doc = crypt.Read(paperPath);
                // This also covers a paper file that exists but that crypt.Read returned as null:
                // a fresh paper is then built from the stub.
                if (doc == null) //如果不存在试卷文件，则生成
                {
                    doc = PaperProductor.CreatePaperBySummary(docStub);
                }

                // Each stub Subject carries the examinee's answer, the question's full Score and
                // an already computed Result.
                foreach (XmlNode xn in xlSubjects)
                {
                    //Stub中相关题目的答案
                    string quesId = xn.Attributes["QuesId"].Value;
                    string answer = xn.Attributes["Answer"].Value;
                    // For types 1–4, 6 and 7 this stub Result is taken as final; no comparison
                    // with any key is made here.
                    double getScore = Func.ConvertToDouble(xn.Attributes["Result"].Value);
                    double total = Func.ConvertToDouble(xn.Attributes["Score"].Value);
                    // A type value outside 1–7 adds to no total, but the question still gets a
                    // history row and still updates the paper node.
                    switch (xn.Attributes["QuesType"].Value.Trim())
                    {
                        case "1":
                            scoreSingle += getScore;
                            break;
                        case "2":
                            scoreMany += getScore;
                            break;
                        case "3":
                            scoreJudge += getScore;
                            break;
                        case "4":
                            scoreCalking += getScore;
                            break;
                        case "5":
                            // Only operation questions are judged again. OprateStepJudge writes
                            // into the stub node, so Result and Answer must be read again
                            // afterwards, or the stale values would be totalled and saved.
                            OprateStepJudge(storeId, examPath, xn);
                            getScore = Func.ConvertToDouble(xn.Attributes["Result"].Value);
                            answer = xn.Attributes["Answer"].Value;
                            scoreOprate += getScore;
                            break;
                        case "6":
                            scoreApply += getScore;
                            break;
                        case "7":
                            scoreOprate += getScore;
                            break;
                    }

                    // History statements are only collected here and run together at the end,
                    // after the totals and the paper file have been saved.
                    sqls.Add(genSaveResultHistorySql(_examid, timestamp, _studentid,
                            quesId, answer, total, getScore));

                    // The stub QuesId goes unquoted into the XPath. A stub question with no
                    // matching paper node still counts in the totals, but it leaves the paper
                    // unchanged.
                    XmlNode node = doc.SelectSingleNode("//Subject[@QuesId=" + quesId + "]");
                    if (node != null)
                    {
                        // Copying the stub values makes the timestamped paper file match what is
                        // saved to the database.
                        node.Attributes["Score"].Value = total.ToString(); //更新试卷文件的分数
                        node.Attributes["Answer"].Value = answer;
                        node.Attributes["Result"].Value = getScore.ToString();
                    }
                }

                // SaveResult reports failure by returning false. That value is ignored, so the
                // paper file is still written.
                SaveResult(_studentid, _examid, timestamp, 
                    scoreSingle, scoreMany, scoreJudge, scoreCalking, scoreOprate, scoreApply);
                // The output name uses the same timestamp as the JudgeDate and Analisys values, so
                // the file and the rows can be matched later.
                crypt.Write(ref doc, examPath + "\\Paper_" + _studentid + "(" + timestamp + ").epp");
                
                // The empty catch means a failed history write never reaches the outer handler.
                // Totals and the paper file are already saved at this point.
                try  //有可能这个方法与客户端并行执行，从而导致创建NetExamDac对象错误
                {
                    QuestionStoreDac dac = new QuestionStoreDac(storeId);
                    dac.ExecCommand(sqls.ToArray());//保存到历史记录表中
                }
                catch { }
            }
            catch(Exception ex)
            {
                // Every other failure above becomes a new exception with this message and keeps
                // the original as its inner exception.
                string message = string.Format("统一答卷处理逻辑错误,异常消息为:{0}", ex.Message);
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// 批量判卷
        /// </summary>
        /// <param name="ExamId"></param>
        /// <param name="arrStdnts"></param>
        public void ExecuteBatchJudge(string ExamId, string[] arrStdnts)
        {
            // Papers are looked up under ExamPage\<ExamId>\ next to the executing assembly. The
            // trailing backslash lets the entry names be appended directly.
            string instPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string examPath = instPath + "\\ExamPage\\" + ExamId + "\\";

            // The question store is read once and shared by every JudgeByPaper call in the batch.
            // With no tables returned, no entry is judged at all.
            DataSet dsQues = ReadQuestionStore(ExamId);
            if (dsQues.Tables.Count <= 0)
                return;

            foreach (string k in arrStdnts)
            {
                // An entry is either a bare file name, or "<examineeId>|<timestamp>". For example,
                // "1001|T" selects 1001\Paper_1001(T).epp, and "1001|" selects 1001\Stub_1001.epp.
                string[] parts = k.Split('|');
                string paperName = parts[0];
                string paperFile;
                // With no '|', the entry itself is the path relative to examPath.
                if (parts.Length == 1) //服务器批量阅卷
                {
                    paperFile = examPath + paperName;
                    if (File.Exists(paperFile))
                        JudgeByPaper(examPath + paperName, dsQues, true);
                }
                else
                {
                    if (!string.IsNullOrEmpty(parts[1])) //如果存在timestamp说明有试卷文件
                    {
                        // {0} is used twice, because both the sub-folder and the file name carry
                        // the examinee id.
                        paperName = string.Format("{0}\\Paper_{0}({1}).epp", parts[0], parts[1]);
                        paperFile = examPath + paperName;
                        // Entries whose file does not exist are skipped with no error or record.
                        if (File.Exists(paperFile))
                            JudgeByPaper(examPath + paperName, dsQues, true);
                    }
                    else
                    {
                        // An empty timestamp means only a stub exists, so the stub's stored
                        // Results are used instead of re-scoring against the question store.
                        paperName = string.Format("{0}\\Stub_{0}.epp", parts[0]);
                        paperFile = examPath + paperName;
                        if (File.Exists(paperFile))
                            JudgeByStub(examPath + paperName);
                    }
                }
            }
        }

        /// <summary>
        /// 单个判卷
        /// </summary>
        /// <param name="ExamId"></param>
        /// <param name="ExamneeId"></param>
        /// <param name="paperFile"></param>
        public double ExecuteSingleJudge(string ExamId, string ExamneeId, string paperFile)
        {
            // Returns the paper's total score. It returns 0 when the file is missing, when the
            // store has no tables, or when JudgeByPaper cannot read the paper.
            DataSet dsQues = ReadQuestionStore(ExamId); //读取试题库数据
            if (File.Exists(paperFile) && dsQues.Tables.Count > 0)
            {
                return JudgeByPaper(paperFile, dsQues, false);
            }
            return 0;
        }

        /// <summary>
        /// 根据试卷文件判卷
        /// </summary>
        /// <param name="paperFile"></param>
        /// <param name="dsQues"></param>
        /// <param name="isClient"></param>
        private double JudgeByPaper(string paperFile, DataSet dsQues, bool isClient)
        {
            // Per-type totals, as in JudgeByStub. Here every Result is recomputed rather than
            // trusted. score is reused by the type 4 and type 6 branches.
            double totalScoreSingle = 0.0;
            double totalScoreMany = 0.0;
            double totalScoreJudge = 0.0;
            double totalScoreCalking = 0.0;
            double totalScoreOprate = 0.0;
            double totalScoreApply = 0.0;
            double score = 0.0;

            string examPath = Path.GetDirectoryName(paperFile);
            // A paper that ReadPaper cannot return ends judging with 0, and no database row or
            // file is written.
            XmlDocument docPaper = crypt.ReadPaper(paperFile);
            if (docPaper == null)
                return 0;

            XmlNodeList xlSubjects = docPaper.SelectNodes("//Subject");

            _examid = docPaper.DocumentElement.Attributes["ExamId"].Value;
            _studentid = docPaper.DocumentElement.Attributes["ExamneeId"].Value;
            string storeId = docPaper.DocumentElement.Attributes["StoreId"].Value;
            // Taking the timestamp from the file name makes re-judging idempotent.
            // Paper_1001(T).epp yields T, the graded copy is written back to the same name, and
            // SaveResult replaces the row with JudgeDate T.
            string timestamp = getTimeStamp(Path.GetFileName(paperFile));
            if (timestamp == string.Empty) //如果试卷文件不是正确的名称则使用'文件生成时间'而不是'时间戳'
                timestamp = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

            List<string> sqls = new List<string>();

            foreach (XmlNode xn in xlSubjects)
            {
                // Key and Answer both pass through Func.ToDBC before any comparison, so both sides
                // are compared in the same form.
                string quesKey = Func.ToDBC(xn.Attributes["Key"].Value);
                string answer = Func.ToDBC(xn.Attributes["Answer"].Value);
                string quesId = xn.Attributes["QuesId"].Value.Trim();
                string quesScore = xn.Attributes["Score"].Value.Trim();
                string quesType = xn.Attributes["QuesType"].Value.Trim();
                //从试题库中取出试题关键数据
                DataRow[] rows = dsQues.Tables[0].Select("QuesId=" + quesId);
                // When the store has the question, its key replaces the paper's Key and is written
                // back into the paper. Otherwise the paper's own Key is used. QuesId goes unquoted
                // into the Select filter.
                if (rows.Length > 0)
                {
                    xn.Attributes["Key"].Value = quesKey = rows[0]["QuesKey"].ToString().Trim();
                }
                if (quesType == "1") //单选题
                {
                    // Comparison is case-insensitive and all-or-nothing. The Result string is the
                    // question's Score text copied as is.
                    xn.Attributes["Result"].Value = (answer.ToUpper() == quesKey.ToUpper()) ? quesScore : "0";
                    totalScoreSingle += Func.ConvertToDouble(xn.Attributes["Result"].Value);
                }
                else if (quesType == "2") //多选题
                {
                    // No partial credit here, unlike JudgeSubject, and letter order counts. With
                    // key "AB", the answer "BA" scores 0.
                    if (quesKey.ToUpper() == answer.ToUpper()) //全部正确，得满分
                    {
                        xn.Attributes["Result"].Value = quesScore;
                    }
                    else
                    {
                        xn.Attributes["Result"].Value = "0";
                    }
                    totalScoreMany += Func.ConvertToDouble(xn.Attributes["Result"].Value);
                }
                else if (quesType == "3") //判断题
                {
                    // Key and answer are both converted with Func.ConvertJudgeResult, and the
                    // converted values are compared.
                    quesKey = Func.ConvertJudgeResult(quesKey);
                    if (quesKey == Func.ConvertJudgeResult(answer))
                    {
                        xn.Attributes["Result"].Value = quesScore;
                    }
                    else
                    {
                        xn.Attributes["Result"].Value = "0";
                    }
                    totalScoreJudge += Func.ConvertToDouble(xn.Attributes["Result"].Value);
                }
                else if (quesType == "4") //填空题
                {
                    // The order option comes from the store's Option1 when a row exists, and
                    // otherwise from the paper's Param attribute.
                    score = JudgeBlank(quesKey, answer, quesScore, rows.Length > 0 ? rows[0]["Option1"].ToString().Trim() : xn.Attributes["Param"].Value);
                    totalScoreCalking += score;
                    // The total keeps full precision while Result is stored to two decimals. A
                    // score of 10 with 1 of 3 blanks right adds 3.333… to the total but stores
                    // "3.33".
                    xn.Attributes["Result"].Value = score.ToString("f2");
                }
                else if (quesType == "5") //操作题
                {
                    // The knowledge range (Option1 or KnowRange) picks the checker, and the file
                    // under examPath\<QuesId>\ is what gets inspected. The checker writes Result
                    // itself, so the total reads it back afterwards.
                    OprateStepJudge(xn, rows.Length > 0 ? rows[0]["Option1"].ToString().Trim() : xn.Attributes["KnowRange"].Value, 
                        examPath + "\\" + quesId + "\\" + (rows.Length > 0 ? rows[0]["ImagePath"].ToString().Trim() : xn.Attributes["Image"].Value), 
                        dsQues.Tables["oprateQuestion"]);
                    totalScoreOprate += Func.ConvertToDouble(xn.Attributes["Result"].Value);
                }
                else if (quesType == "6") //应用题
                {
                    score = JudgeApply(quesKey, answer, quesScore);
                    totalScoreApply += score;
                    xn.Attributes["Result"].Value = score.ToString("f2");
                }
                else if (quesType == "7") //程序输入题
                {
                    // InputJudge sets Result from the node's inner text, and program input scores
                    // count toward the operation total.
                    InputJudge(xn);
                    totalScoreOprate += Func.ConvertToDouble(xn.Attributes["Result"].Value);
                }

                // Score and Result are parsed back from strings, so types 4 and 6 log the rounded
                // two-decimal value. This is what decides ErrTimes.
                sqls.Add(genSaveResultHistorySql(_examid, timestamp, _studentid, 
                    quesId, answer, Func.ConvertToDouble(quesScore), Func.ConvertToDouble(xn.Attributes["Result"].Value)));
            }

            SaveResult(_studentid, _examid, timestamp,
                totalScoreSingle, totalScoreMany, totalScoreJudge, totalScoreCalking, 
                totalScoreOprate, totalScoreApply);
            // The paper is written after SaveResult; a false return from SaveResult does not stop
            // the write.
            crypt.Write(ref docPaper, examPath + "\\Paper_" + _studentid + "(" + timestamp + ").epp");

            try
            {
                QuestionStoreDac dac = new QuestionStoreDac(storeId);
                dac.ExecCommand(sqls.ToArray());//保存到历史记录表中
            }
            catch { }

            // The same six totals sum to what SaveResult stores as TotalScore.
            return totalScoreSingle + totalScoreMany + totalScoreCalking + 
                totalScoreJudge + totalScoreApply + totalScoreOprate;
        }

        /// <summary>
        /// 单个题目判
        /// </summary>
        /// <param name="node">题目节点</param>
        public void JudgeSubject(XmlNode node)
        {
            // Scores one node in place, with no store lookup, database write or file output.
            // Multi-select here can earn partial credit, and operation questions are left as they
            // are.
            string quesKey = Func.ToDBC(node.Attributes["Key"].Value);
            string answer = Func.ToDBC(node.Attributes["Answer"].Value);
            string quesId = node.Attributes["QuesId"].Value;
            string quesScore = node.Attributes["Score"].Value;
            string quesType = node.Attributes["QuesType"].Value.Trim();

            if (quesType == "1") //单选题
            {
                node.Attributes["Result"].Value = (answer.ToUpper() == quesKey.ToUpper()) ? quesScore : "0";
            }
            else if (quesType == "2") //多选题
            {
                if (quesKey.ToUpper() == answer.ToUpper())
                {
                    node.Attributes["Result"].Value = quesScore;
                }
                else
                {
                    node.Attributes["Result"].Value = "0";
                    // Partial credit needs a non-empty answer no longer than the key, and every
                    // chosen letter must be in the key. With key "ABCD", score 4 and answer "AC",
                    // this gives 2/4*4 = "2.00"; the answer "AE" stays at 0.
                    if (answer.Length > 0 && answer.Length <= quesKey.Length) //有答案，并且考生答案长度小于等于标准答案的长度
                    {
                        if (CompareMultSelectAnswer(answer, quesKey)) //所有选择必须正确
                        {
                            double result = ((double)answer.Length / (double)quesKey.Length) * Func.ConvertToDouble(quesScore);
                            node.Attributes["Result"].Value = result.ToString("f2");//计算得分
                        }
                    }
                }
            }
            else if (quesType == "3") //判断题
            {
                quesKey = Func.ConvertJudgeResult(quesKey);
                if (quesKey == Func.ConvertJudgeResult(answer))
                {
                    node.Attributes["Result"].Value = quesScore;
                }
                else
                {
                    node.Attributes["Result"].Value = "0";
                }
            }
            else if (quesType == "4") //填空题
            {
                // Without a question store, the order option always comes from the node's Param
                // attribute.
                string orderOption = node.Attributes.GetNamedItem("Param").InnerText;
                node.Attributes["Result"].Value = JudgeBlank(quesKey, answer, quesScore, orderOption).ToString("f2");
            }
            else if (quesType == "5") //操作题
            {
                // Result keeps whatever value it had before this call.
                return;
            }
            else if (quesType == "6") //应用题
            {
                node.Attributes["Result"].Value = JudgeApply(quesKey, answer, quesScore).ToString("f2");
            }
            else if (quesType == "7") //程序输入题
            {
                InputJudge(node);
            }
        }

        /// <summary>
        /// 根据考试id获取题库主键id
        /// </summary>
        /// <param name="ExmaId"></param>
        /// <returns></returns>
        private string getStoreIdByExamId(string ExmaId)
        {
            // The exam's mode links it to a question store. If no row matches, the ExamId itself
            // is returned as the store id.
            string sqlStr = string.Format("select b.StoreId from Exam_List as a inner join Mode_List as b on a.ModeId = b.ModeId where a.ExamId ='{0}'", EscapeSql(ExmaId));
            object o = DbMapper.ExecuteScalar(sqlStr);
            return o == null ? ExmaId : o.ToString();
        }
        /// <summary>
        /// 读取试题库
        /// </summary>
        /// <param name="ExamId"></param>
        /// <returns></returns>
        private DataSet ReadQuestionStore(string ExamId)
        {
            // Both queries run against the same store. JudgeByPaper reads questions from Tables[0]
            // and steps from Tables["oprateQuestion"], so the order of the two arrays must stay
            // paired.
            string storeId = getStoreIdByExamId(ExamId);
            QuestionStoreDac dac = new QuestionStoreDac(storeId);
            return dac.ExecuteQuery(new string[] { "select * from Store_Questions", "select * from Store_OprateStep" },
                new string[] { "question", "oprateQuestion" });
        }

        /// <summary>
        /// 读取考试参数
        /// </summary>
        /// <param name="ExamId"></param>
        /// <returns></returns>
        private DataTable ReadModelParam(string ExamId)
        {
            // Returns the Mode_Param rows of the mode the exam belongs to. Single quotes in ExamId
            // are doubled first.
            string sqlGetParam = string.Format("select a.* from Mode_Param a inner join Exam_List b on a.ModeId=b.ModeId where b.ExamId = '{0}'", EscapeSql(ExamId));
            return DbMapper.ExecuteQuery(sqlGetParam, "Mode_Param").Tables[0];
        }

        /// <summary>
        /// 获取操作题步骤
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="questionId"></param>
        /// <returns></returns>
        private DataTable getOprateQuestion(string storeId, string questionId)
        {
            QuestionStoreDac dac = new QuestionStoreDac(storeId);
            // A non-integer questionId throws here. The caller's catch then sets Result to 0.
            string sqlStr = string.Format("select * from Store_OprateStep where QuesId = {0}", SqlInteger(questionId));
            DataSet ds = dac.ExecuteQuery(sqlStr, "Store_OprateStep");
            return ds.Tables[0];
        }

        /// <summary>
        /// 比较多选题答案
        /// </summary>
        /// <param name="strAnswer"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private bool CompareMultSelectAnswer(string strAnswer, string strKey)
        {
            // Returns true when every character of the answer occurs somewhere in the key. An
            // empty answer also returns true, since 0 equals its length, which is why JudgeSubject
            // checks the length first.
            int scoreInt = 0;
            strAnswer = strAnswer.ToUpper();
            strKey = strKey.ToUpper();
            //所有选择必须正确，计算得分
            foreach (char c in strAnswer.ToCharArray())
            {
                if (strKey.IndexOf(c) > -1)
                {
                    scoreInt++;
                }
                else
                {
                    scoreInt = 0;
                    break;
                }
            }
            return scoreInt == strAnswer.Length;
        }

        /// <summary>
        /// 判断填空题
        /// </summary>
        /// <param name="strKey">标准答案</param>
        /// <param name="strAnswer">考生答案</param>
        /// <param name="strScore">分数</param>
        /// <returns></returns>
        private double JudgeBlank(string strKey, string strAnswer, string strScore, string orderOption)
        {
            // Blanks are separated by '|', and each key blank may list alternatives separated by
            // '#'. The score is matched blanks divided by key blanks, times the question's score.
            double score = 0;
            string[] strAnswerArray = strAnswer.Split('|');
            string[] strKeyArray = strKey.Split('|');
            // The divisor is the number of key blanks, so extra answer blanks never raise the
            // score above full.
            int optionCnt = strKeyArray.Length;   //题目总数
            int scoreInt = 0;
            ArrayList arrCompared = new ArrayList();
            if (strAnswerArray.Length > 0)
            {
                // Unordered: each answer blank takes the first key blank it matches that is not
                // already used. With key "red|blue" and answer "blue|blue", only one blank counts,
                // giving 1/2.
                if (orderOption == "0") //如果不需要考虑顺序，直接逐个判断就可以
                {
                    for (int i = 0; i < strAnswerArray.Length; i++)
                    {
                        if (strAnswerArray[i] != null && strAnswerArray[i] != string.Empty)
                        {
                            foreach (string currKey in strKeyArray)
                            {
                                // arrCompared stops one key blank from being credited twice. Key
                                // blanks with identical text count as the same entry.
                                if (CompareFillAnswer(strAnswerArray[i], currKey) > 0 && !arrCompared.Contains(currKey))
                                {
                                    arrCompared.Add(currKey);
                                    scoreInt++;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Ordered: blank i is compared only with key blank i, and answer blanks beyond
                    // the key's count are ignored.
                    for (int i = 0; i < strAnswerArray.Length && i < strKeyArray.Length; i++)
                    {
                        if (strAnswerArray[i] != null && strAnswerArray[i] != string.Empty)
                        {
                            scoreInt += CompareFillAnswer(strAnswerArray[i], strKeyArray[i]);
                        }
                    }
                }

                if (scoreInt > 0)
                {
                    if (optionCnt == 0) optionCnt = 1; 
                    // With key "a|b|c", score 6 and two blanks right, this gives 2/3*6 = 4.
                    score = ((double)scoreInt / (double)optionCnt) * Func.ConvertToDouble(strScore);//计算得分
                }
            }
            return score;
        }

        /// <summary>
        /// 比较填空题
        /// </summary>
        /// <param name="strAnswer"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private int CompareFillAnswer(string strAnswer, string strKey)
        {
            // Both sides are trimmed and compared case-insensitively. Key "color#colour" accepts
            // either spelling, and returns 1 for a match or 0 otherwise.
            foreach (string result in strKey.Split('#'))
            {
                if (strAnswer.Trim().ToUpper() == result.Trim().ToUpper())
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 判断窗口、Office、上网题
        /// </summary>
        /// <param name="node">考生答案</param>
        /// <param name="opratePoint">操作点</param>
        /// <param name="strFile">判卷参数文件路径</param>
        /// <param name="tblOpr">试题库数据</param>
        public void OprateStepJudge(XmlNode node, string opratePoint, string strFile, DataTable tblOpr)
        {
            // Step rows for the question are turned into arrays indexed by step: OprateCode,
            // HasScore and the eight Param columns. The node, those arrays and strFile then go to
            // the checker chosen by opratePoint. The checker writes the node's Result.
            string quesId = node.Attributes["QuesId"].Value;
            string[] strKeys = null;
            string[] Params = { "Param1", "Param2", "Param3", "Param4", "Param5", "Param6", "Param7", "Param8" }; //固定Param参数名称
            string[,] strParam = null;
            try
            {
                DataRow[] rows = tblOpr.Select("QuesId='" + quesId.Trim() + "'");
                if (rows.Length > 0)
                {
                    // One row per step and one column per ParamN, so strParam[i, j] is parameter
                    // j+1 of step i.
                    strParam = new string[rows.Length, Params.Length];
                    strKeys = new string[rows.Length];                    
                    int[] Scores = new int[rows.Length];

                    for (int i = 0; i < rows.Length; i++)
                    {                       
                        strKeys[i] = rows[i]["OprateCode"].ToString();
                        Scores[i] = Func.ConvertToInt32(rows[i]["HasScore"].ToString());
                        for (int j = 0; j < Params.Length; j++)
                            strParam[i, j] = rows[i][Params[j]].ToString();
                    }
                    // The codes "1" to "6" each select a checker; note that "5" is tested before
                    // "4". Any other code leaves the node unchanged.
                    if (opratePoint.Equals("1")) //操作系统
                    {
                        WindowsAssist winAssist = new WindowsAssist();
                        winAssist.OperationWindows(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (opratePoint.Equals("2")) //Word
                    {
                        WordAssist wordAssist = new WordAssist();
                        wordAssist.OprationWord(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (opratePoint.Equals("3")) //Excel
                    {
                        ExcelAssist excelAssist = new ExcelAssist();
                        excelAssist.OperationExcel(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (opratePoint.Equals("5")) //Access
                    {
                        AccessAssist accessAssist = new AccessAssist();
                        accessAssist.OperationAccess(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (opratePoint.Equals("4")) //PPT
                    {
                        PowerPointAssist pptAssist = new PowerPointAssist();
                        pptAssist.OperationPPT(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (opratePoint.Equals("6")) //上网
                    {
                        InternetAssist internetAssist = new InternetAssist();
                        internetAssist.OperationInternet(node, strParam, strKeys, Scores, strFile);
                    }
                }
            }
            catch
            {
                // Any failure while building the arrays or checking, a bad HasScore for example,
                // gives zero points for the whole question.
                node.Attributes["Result"].Value = "0";
            }
        }

        /// <summary>
        /// 应用题判卷
        /// </summary>
        /// <param name="strKey">标准答案关键字，以逗号分隔</param>
        /// <param name="strAnswer">考生答案</param>
        /// <param name="strScore">分数</param>
        private double JudgeApply(string strKey, string strAnswer, string strScore)
        {
            // Keywords are comma-separated, and each keyword found as a case-sensitive substring
            // of the answer counts. With key "alpha,beta,gamma", score 9 and an answer containing
            // alpha and gamma, this gives 2/3*9 = 6.
            string[] keyArray = strKey.Split(',');
            int scoreCnt = 0;
            foreach (string s in keyArray)
                if (strAnswer.Contains(s))
                    scoreCnt++;

            // An empty key splits into one empty keyword, which every answer contains, so the full
            // score is given.
            return ((double)scoreCnt / (double)keyArray.Length) * Func.ConvertToDouble(strScore);
        }

        /// <summary>
        /// 判卷操作题
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="paperPath"></param>
        /// <param name="node"></param>
        public void OprateStepJudge(string storeId, string paperPath, XmlNode node)
        {
            // Same checking as the DataTable overload, but the steps are queried from the store
            // for this one question. The type comes from KnowRange, and the file path from
            // paperPath\<QuesId>\<Image>.
            string quesId = node.Attributes["QuesId"].Value;
            string type = node.Attributes["KnowRange"].Value;
            string strFile = paperPath + "\\" + quesId + "\\" + node.Attributes["Image"].Value;
            string[] strKeys = null;
            string[] Params = { "Param1", "Param2", "Param3", "Param4", "Param5", "Param6", "Param7", "Param8" }; //固定Param参数名称
            string[,] strParam = null;
            int[] Scores;
            try
            {
                //获取操作题步骤
                DataTable tblOpr = getOprateQuestion(storeId, quesId);                
                // A question with no step rows leaves the node, and its Result, unchanged.
                if (tblOpr.Rows.Count > 0)
                {
                    strParam = new string[tblOpr.Rows.Count, Params.Length];
                    strKeys = new string[tblOpr.Rows.Count];
                    Scores = new int[tblOpr.Rows.Count];

                    for (int i = 0; i < tblOpr.Rows.Count; i++)
                    {
                        strKeys[i] = tblOpr.Rows[i]["OprateCode"].ToString();
                        Scores[i] = Func.ConvertToInt32(tblOpr.Rows[i]["HasScore"].ToString());
                        for (int j = 0; j < Params.Length; j++)
                            strParam[i, j] = tblOpr.Rows[i][Params[j]].ToString();
                    }
                    if (type.Equals("1")) //操作系统
                    {
                        WindowsAssist winAssist = new WindowsAssist();
                        winAssist.OperationWindows(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (type.Equals("2")) //Word
                    {
                        WordAssist wordAssist = new WordAssist();
                        wordAssist.OprationWord(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (type.Equals("3")) //Excel
                    {
                        ExcelAssist excelAssist = new ExcelAssist();
                        excelAssist.OperationExcel(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (type.Equals("5")) //Access
                    {
                        AccessAssist accessAssist = new AccessAssist();
                        accessAssist.OperationAccess(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (type.Equals("4")) //PPT
                    {
                        PowerPointAssist pptAssist = new PowerPointAssist();
                        pptAssist.OperationPPT(node, strParam, strKeys, Scores, strFile);
                    }
                    else if (type.Equals("6")) //上网
                    {
                        InternetAssist internetAssist = new InternetAssist();
                        internetAssist.OperationInternet(node, strParam, strKeys, Scores, strFile);
                    }
                }
            }
            catch { node.Attributes["Result"].Value = "0"; }
        }

        /// <summary>
        /// 判卷输入题
        /// </summary>
        /// <param name="node"></param>
        public void InputJudge(XmlNode node)
        {
            // The standard text is the node's inner text, compared character by character by
            // position with the answer. Only positions present in both are checked, and extra
            // answer characters are ignored.
            try
            {
                int iReturn = 0;
                string strInner = node.InnerText;
                string strAnswer = node.Attributes["Answer"].Value.Trim();//考生最后输入（因为是保存的过程）
                for (int i = 0; i < strAnswer.Length && i < strInner.Length; i++)  //考生输入字符逐个与标准字符比较
                {
                    // Each character is trimmed on its own, so any whitespace character matches
                    // any other whitespace character.
                    if (strInner[i].ToString().Trim() == strAnswer[i].ToString().Trim())
                        iReturn++;
                }
                //对各字符区得分＝（单号字符标准答案/总字符） * 总分，保留2位
                decimal score = ((decimal)iReturn / (decimal)strInner.Length) * Func.ConvertToDecimal(node.Attributes["Score"].Value);
                node.Attributes["Result"].Value = score.ToString("f2");//计算得分
            }
            catch
            {
            }
        }

        /// <summary>
        /// 保存个人成绩到数据库
        /// </summary>
        /// <param name="studentId"></param>
        /// <param name="examId"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private bool SaveResult(string studentId, string examId, string timestamp, 
            double scoreSingle, double scoreMany, double scoreJudge,
                double scoreCalking, double scoreOprate, double scoreApply)
        {
            // Looks up the examinee's school, name, login time, used time and exam name. If no
            // examinee/exam row is found, it returns false and writes nothing; any exception also
            // returns false.
            try 
            {
                bool rtn = false;
                DataSet ds = DbMapper.ExecuteQuery(string.Format("select a.SchoolId,a.Name,b.LoginTime,b.UsedTime,c.ExamName " + 
                        "from Stdnt_BaseInfo a inner join Stdnt_ExamInfo b on a.StudentId=b.StudentId " +
                        "inner join Exam_List c on b.ExamId=c.ExamId where b.ExamId='{0}' and b.StudentId='{1}'",
                        EscapeSql(examId), EscapeSql(studentId)),"Stdnt_ExamInfo");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string schoolId=ds.Tables[0].Rows[0]["SchoolId"].ToString();
                    string name=ds.Tables[0].Rows[0]["Name"].ToString();
                    string examName=ds.Tables[0].Rows[0]["ExamName"].ToString();
                    string loginTime=ds.Tables[0].Rows[0]["LoginTime"].ToString();//考生登录时间
                    int usedTime = Func.ConvertToInt32(ds.Tables[0].Rows[0]["UsedTime"].ToString());//考生考试用时
                    // The total is recomputed from the six parts, which is why the parts and the
                    // total can each be rounded to two decimals on their own.
                    double score = scoreSingle + scoreMany + scoreCalking + scoreJudge + scoreApply + scoreOprate; //考试总成绩

                    SerialParameter[] spArray = { new SerialParameter("@p0",schoolId),
                                                  new SerialParameter("@p1",studentId),
                                                  new SerialParameter("@p20",name),
                                                  new SerialParameter("@p21",examId),
                                                  new SerialParameter("@p22",examName),
                                                  new SerialParameter("@p23",loginTime),
                                                  new SerialParameter("@p24",usedTime),
                                                  new SerialParameter("@date",timestamp),
                                                  new SerialParameter("@p3",scoreSingle.ToString("f2")),
                                                  new SerialParameter("@p4",scoreMany.ToString("f2")),
                                                  new SerialParameter("@p5",scoreCalking.ToString("f2")),
                                                  new SerialParameter("@p6",scoreJudge.ToString("f2")),
                                                  new SerialParameter("@p7",scoreOprate.ToString("f2")),
                                                  new SerialParameter("@p8",scoreApply.ToString("f2")),
                                                  new SerialParameter("@p9",score.ToString("f2"))
                                                };

                    string sql = "insert into Rslt_List(SchoolId,StudentId,Name,ExamId,ExamName,LoginTime,UseTime,JudgeDate,Single,Multi,Calking,Judge,Oprate,Apply,TotalScore) "
                             + " values(@p0,@p1,@p20,@p21,@p22,@p23,@p24,@date,@p3,@p4,@p5,@p6,@p7,@p8,@p9)";

                    // Deleting by exam, student and JudgeDate makes a re-judge with the same
                    // timestamp replace its row. Judging under a new timestamp adds another row
                    // alongside the earlier ones.
                    DbMapper.ExecCommand(string.Format("delete from Rslt_List where ExamId = '{0}' and StudentId = '{1}' and JudgeDate = '{2}'",
                                            EscapeSql(examId), EscapeSql(studentId), EscapeSql(timestamp))); //删除原纪录                    
                    rtn = DbMapper.ExecCommand(sql, spArray) > 0;
                }
                return rtn;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 抽取试卷文件名称中的时间戳(fileName 不含路径)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string getTimeStamp(string fileName)
        {
            // Returns the text between the first "(" and the first ")". "Paper_1001(T).epp" gives
            // "T", and a name with no parentheses gives the empty string.
            int index1 = fileName.IndexOf("(");
            int index2 = fileName.IndexOf(")"); //此处因为试卷文件名可能被考生修改过 可能会引发index2错误
            if (index2 > index1)
                return fileName.Substring(index1 + 1, index2 - index1 - 1);
            else
                return ""; // 文件名称不是协议的名称
        }

        /// <summary>
        /// 生成保存判卷结果的语句
        /// </summary>
        /// <param name="examId">考试Id</param>
        /// <param name="timestamp">保存时间</param>
        /// <param name="studentId">考生Id</param>
        /// <param name="quesId">试题Id</param>
        /// <param name="answer">考生答案</param>
        /// <param name="score">题目总分</param>
        /// <param name="result">考生得分</param>
        /// <returns></returns>
        private string genSaveResultHistorySql(string examId, string timestamp, string studentId, string quesId, string answer, double score, double result)
        {
            // The timestamp is stored in Analisys. Score is the question's full value and Result
            // the points earned, and ErrTimes is 0 only when they are equal. A 5-point question
            // earning 2.5 logs ErrTimes 1.
            return string.Format("replace into Rslt_Questions(ExamId,Analisys,StudentId,QuesId,Answer,Score,Result,ErrTimes) "
                + "values('{0}','{1}','{2}',{3},'{4}',{5},{6},{7})",
                EscapeSql(examId), EscapeSql(timestamp), EscapeSql(studentId), SqlInteger(quesId), EscapeSql(answer), score, result, (score == result ? 0 : 1));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling every single quote keeps a value such as O'Neil inside its quoted SQL
            // literal; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将整数编号规范化为SQL数字文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlInteger(string value)
        {
            // Parsed as a long with the invariant culture, so " 007 " becomes "7". Any non-integer
            // or out-of-range text throws rather than being inserted.
            return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Updates an existing Rslt_Questions row found by exam, student, question and Analisys
        /// timestamp. Any failure is silently ignored.
        /// </summary>
        private void updateResultHistory(string examId, string studentId, string timestamp, string quesId, string answer,
            string total, string score)
        {
            try
            {
                // The strings are compared as decimals, so "5" and "5.00" count as equal and give
                // ErrTimes 0.
                string errTime = Func.ConvertToDecimal(score) == Func.ConvertToDecimal(total) ? "0" : "1";
                string sql = "update Rslt_Questions set Score = {0},answer = '{1}',ErrTimes = {2} where ExamId = '{3}' and StudentId = '{4}' and QuesId = {5} and Analisys = '{6}'";
                sql = string.Format(sql, score, EscapeSql(answer), errTime, EscapeSql(examId), EscapeSql(studentId), SqlInteger(quesId), EscapeSql(timestamp));
                DbMapper.ExecCommand(sql);
            }
            catch { }
        }
    }
}
