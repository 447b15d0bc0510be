/*
 * Builds exam papers as XML documents rooted at Paper, with one Subject element per question, and
 * renders them as HTML. Every builder starts from NewPaper and adds subjects through AddSubject,
 * using question rows read from a store through QuestionStoreDac. For an exam, the store comes
 * from the exam's mode when the mode has one. A paper can come from a random draw per question
 * type, from a stub of question ids, from stored judging history, or from a fixed paper; the
 * random and fixed paths also write the result to an .epp file through CryptoFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 试卷生成：按考试模式抽题组卷，由存根/历史记录/固定试卷还原试卷，输出HTML试卷
    /// </summary>
    public static class PaperProductor
    {
        private static DataTable Query(string sql, params SerialParameter[] p)
        {
            DataSet ds = new DataSet();
            // With constraints off, DataTable.Load does not fail on keys or nullability reported
            // by the reader.
            ds.EnforceConstraints = false;
            DataTable dt = ds.Tables.Add("T");
            IDataReader reader = DbMapper.ExecReader(sql, p);
            try
            {
                dt.Load(reader);
            }
            finally
            {
                // Closing in finally releases the reader even when Load throws.
                reader.Close();
            }
            return dt;
        }

        //考试所用题库(与PaperJudger一致，优先取模式的题库)
        private static string getStoreId(string examId)
        {
            DataTable dt = Query("select a.StoreId,b.StoreId as ModeStoreId from Exam_List a left join Mode_List b on a.ModeId=b.ModeId where a.ExamId=@ExamId",
                new SerialParameter("@ExamId", examId));
            if (dt.Rows.Count == 0) return null;
            // A null ModeStoreId from the left join becomes an empty string through ToString, so
            // the exam's own StoreId is used.
            string storeId = dt.Rows[0]["ModeStoreId"].ToString().Trim();
            return storeId != "" ? storeId : dt.Rows[0]["StoreId"].ToString().Trim();
        }

        private static DataTable getQuestions(string storeId)
        {
            // Loads the whole Store_Questions table fresh on each call; callers search it and
            // remove rows in memory.
            return new QuestionStoreDac(storeId).ExecuteQuery("select * from Store_Questions", "Store_Questions").Tables[0];
        }

        private static XmlDocument NewPaper(string examId, string studentId, string storeId)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Paper");
            root.SetAttribute("ExamId", examId);
            root.SetAttribute("ExamneeId", studentId);
            root.SetAttribute("StoreId", storeId);
            doc.AppendChild(root);
            return doc;
        }

        private static string FormatScore(double score)
        {
            // Invariant culture keeps a dot as the decimal separator; for example, 10/3 becomes
            // 3.33.
            return Math.Round(score, 2).ToString(CultureInfo.InvariantCulture);
        }

        private static string Col(DataRow row, string name)
        {
            // A missing column gives an empty string, so stores with fewer columns still produce a
            // subject.
            return row.Table.Columns.Contains(name) ? row[name].ToString().Trim() : "";
        }

        //由题库记录生成一个题目节点
        private static XmlElement AddSubject(XmlDocument doc, DataRow q, int orderNo, string score)
        {
            string type = Col(q, "QuesType");
            XmlElement s = doc.CreateElement("Subject");
            s.SetAttribute("QuesId", Col(q, "QuesId"));
            s.SetAttribute("QuesType", type);
            s.SetAttribute("OrderNo", orderNo.ToString());
            s.SetAttribute("Score", score);
            s.SetAttribute("Key", Col(q, "QuesKey"));
            // Answer starts empty and Result starts at 0, and the restore paths overwrite both
            // afterwards.
            s.SetAttribute("Answer", "");
            s.SetAttribute("Result", "0");
            s.SetAttribute("Analytic", Col(q, "Analytic"));
            s.SetAttribute("Image", Col(q, "ImagePath"));
            //操作题的操作点(1-6)与填空题的顺序选项都在Option1
            s.SetAttribute("KnowRange", type == "5" ? Col(q, "Option1") : Col(q, "KnowRange"));
            // For type 4 the Option1 value is kept in Param instead.
            s.SetAttribute("Param", type == "4" ? Col(q, "Option1") : "");
            XmlElement d = doc.CreateElement("Descript");
            string content = Col(q, "Content");
            // Content is used first, and Descript is the fallback when Content is empty or the
            // column is absent.
            d.InnerText = content != "" ? content : Col(q, "Descript");
            s.AppendChild(d);
            // Only types 1 and 2 get an Items list. Empty options are skipped, so the list can
            // hold fewer than six entries, and the HTML letters them by position.
            if (type == "1" || type == "2")
            {
                XmlElement items = doc.CreateElement("Items");
                for (int i = 1; i <= 6; i++)
                {
                    string opt = Col(q, "Option" + i);
                    if (opt == "") continue;
                    XmlElement item = doc.CreateElement("Item");
                    item.InnerText = opt;
                    items.AppendChild(item);
                }
                s.AppendChild(items);
            }
            doc.DocumentElement.AppendChild(s);
            return s;
        }

        private static DataRow Find(DataTable questions, string quesId)
        {
            foreach (DataRow r in questions.Rows)
                if (r["QuesId"].ToString().Trim() == quesId.Trim()) return r;
            return null;
        }

        /// <summary>
        /// 按考试模式(Mode_Param：每种题型的题量与分数)从题库随机抽题生成考生试卷，
        /// 保存为 ExamPage\考试\考生\Paper_考生.epp
        /// </summary>
        public static XmlDocument ExamPageIssue(string appPath, string studentId, string examId)
        {
            string storeId = getStoreId(examId);
            // An unknown exam returns null, and no file is written.
            if (storeId == null) return null;
            DataTable param = Query("select a.QuesType,a.Amount,a.Score from Mode_Param a inner join Exam_List b on a.ModeId=b.ModeId where b.ExamId=@ExamId order by a.QuesType",
                new SerialParameter("@ExamId", examId));
            DataTable questions = getQuestions(storeId);

            XmlDocument doc = NewPaper(examId, studentId, storeId);
            int orderNo = 0;
            foreach (DataRow p in param.Rows)
            {
                int amount = Func.ConvertToInt32(p["Amount"].ToString());
                // Question types with a zero or negative amount add no subjects.
                if (amount <= 0) continue;
                //Score为该题型的总分，平均到每题
                string score = FormatScore(Func.ConvertToDouble(p["Score"].ToString()) / amount);
                // The type passes through an integer so its text matches the trimmed QuesType
                // values.
                string type = Func.ConvertToInt32(p["QuesType"].ToString()).ToString();
                // Ordering by a new Guid shuffles the rows. Take returns fewer than amount when
                // the store lacks questions of that type, and the paper is then shorter without
                // any error.
                DataRow[] drawn = questions.Rows.Cast<DataRow>()
                    .Where(r => r["QuesType"].ToString().Trim() == type)
                    .OrderBy(r => Guid.NewGuid()).Take(amount).ToArray();
                foreach (DataRow q in drawn)
                {
                    AddSubject(doc, q, ++orderNo, score);
                    // Removing each drawn row stops the same question from being drawn again for
                    // another entry.
                    questions.Rows.Remove(q);
                }
            }

            // For exam E1 and student S1 the path is appPath\ExamPage\E1\S1\Paper_S1.epp.
            new CryptoFile().Write(ref doc, string.Format("{0}\\ExamPage\\{1}\\{2}\\Paper_{2}.epp", appPath, examId, studentId));
            return doc;
        }

        /// <summary>
        /// 由试卷存根(题号、题型、分数、答案、得分)还原完整试卷
        /// </summary>
        public static XmlDocument CreatePaperBySummary(XmlDocument stub)
        {
            XmlElement root = stub.DocumentElement;
            string storeId = root.GetAttribute("StoreId");
            DataTable questions = getQuestions(storeId);
            XmlDocument doc = NewPaper(root.GetAttribute("ExamId"), root.GetAttribute("ExamneeId"), storeId);

            int orderNo = 0;
            foreach (XmlElement sub in stub.SelectNodes("//Subject"))
            {
                // orderNo counts every stub subject, found in the store or not, and is used only
                // when the stub gives no OrderNo.
                orderNo++;
                DataRow q = Find(questions, sub.GetAttribute("QuesId"));
                XmlElement s;
                if (q != null)
                {
                    string no = sub.GetAttribute("OrderNo");
                    s = AddSubject(doc, q, no != "" ? Func.ConvertToInt32(no) : orderNo, sub.GetAttribute("Score"));
                }
                else
                {
                    // A question that is no longer in the store is copied from the stub as it is,
                    // keeping all its attributes.
                    s = (XmlElement)doc.DocumentElement.AppendChild(doc.ImportNode(sub, true));
                }
                // Answer and Result always come from the stub, replacing AddSubject's defaults; a
                // missing Result becomes 0.
                s.SetAttribute("Answer", sub.GetAttribute("Answer"));
                s.SetAttribute("Result", sub.HasAttribute("Result") ? sub.GetAttribute("Result") : "0");
            }
            return doc;
        }

        /// <summary>
        /// 由题库中某次判卷的历史记录(Rslt_Questions)还原试卷
        /// </summary>
        public static XmlDocument GreatePaperByHistory(string examId, string studentId, string judgeDate)
        {
            string storeId = getStoreId(examId);
            if (storeId == null) return null;
            QuestionStoreDac dac = new QuestionStoreDac(storeId);
            DataSet ds = dac.ExecuteQuery(new string[] { "select * from Store_Questions", "select * from Rslt_Questions" },
                new string[] { "Store_Questions", "Rslt_Questions" });
            DataTable questions = ds.Tables["Store_Questions"];

            XmlDocument doc = NewPaper(examId, studentId, storeId);
            List<KeyValuePair<DataRow, DataRow>> list = new List<KeyValuePair<DataRow, DataRow>>();
            foreach (DataRow h in ds.Tables["Rslt_Questions"].Rows)
            {
                // Keeps only the rows for this exam, student and judging, matched as exact
                // untrimmed strings, with judgeDate compared against the Analisys column.
                if (h["ExamId"].ToString() != examId || h["StudentId"].ToString() != studentId || h["Analisys"].ToString() != judgeDate)
                    continue;
                DataRow q = Find(questions, h["QuesId"].ToString());
                // History rows whose question has been removed from the store are dropped.
                if (q != null) list.Add(new KeyValuePair<DataRow, DataRow>(q, h));
            }
            int orderNo = 0;
            // Subjects are sorted by type and then by numeric QuesId, so numbering follows store
            // order rather than the order of the original paper.
            foreach (var pair in list.OrderBy(x => Func.ConvertToInt32(x.Key["QuesType"].ToString())).ThenBy(x => Func.ConvertToInt32(x.Key["QuesId"].ToString())))
            {
                // Score and Result come from the history row, rounded to two decimals.
                XmlElement s = AddSubject(doc, pair.Key, ++orderNo, FormatScore(Func.ConvertToDouble(pair.Value["Score"].ToString())));
                s.SetAttribute("Answer", pair.Value["Answer"].ToString());
                s.SetAttribute("Result", FormatScore(Func.ConvertToDouble(pair.Value["Result"].ToString())));
            }
            return doc;
        }

        /// <summary>
        /// 不排版仅创建试卷信息：由题库中的固定试卷(Paper_Questions)生成试卷文件
        /// ExamPage\Paper\题库\Paper_试卷.epp
        /// </summary>
        public static XmlDocument CreatePaperByPaperId(string storeId, string paperId)
        {
            QuestionStoreDac dac = new QuestionStoreDac(storeId);
            DataSet ds = dac.ExecuteQuery(new string[] { "select * from Store_Questions", "select * from Paper_Questions" },
                new string[] { "Store_Questions", "Paper_Questions" });
            // ExamId and ExamneeId are empty because a fixed paper belongs to no exam or student.
            XmlDocument doc = NewPaper("", "", storeId);
            int orderNo = 0;
            // Rows are matched by trimmed PaperId and sorted by numeric OrderNo. Subjects are then
            // numbered again from 1, and missing questions leave no gap.
            foreach (DataRow pq in ds.Tables["Paper_Questions"].Rows.Cast<DataRow>()
                .Where(r => r["PaperId"].ToString().Trim() == paperId).OrderBy(r => Func.ConvertToInt32(r["OrderNo"].ToString())))
            {
                DataRow q = Find(ds.Tables["Store_Questions"], pq["QuesId"].ToString());
                if (q != null) AddSubject(doc, q, ++orderNo, FormatScore(Func.ConvertToDouble(pq["Score"].ToString())));
            }
            // The output path uses SysEnv.AppPath rather than a parameter.
            new CryptoFile().Write(ref doc, string.Format("{0}\\ExamPage\\Paper\\{1}\\Paper_{2}.epp", SysEnv.AppPath, storeId, paperId));
            return doc;
        }

        public static string getHtmlPaper(XmlDocument paper)
        {
            return BuildHtml(paper, false);
        }

        public static string getHtmlPaperView(XmlDocument paper)
        {
            return BuildHtml(paper, true);
        }

        private static string Html(string s)
        {
            return Func.HtmlEncode(s);
        }

        private static string DescriptHtml(string s)
        {
            // RTF text is converted to HTML, while plain text only has its [br] markers turned
            // into line breaks.
            if (s.StartsWith("{\\rtf")) return Func.Rtf2Html(s);
            return s.Replace("[br]", "<br/>");
        }

        //试卷HTML；view为true时带答案、标准答案、得分与解析
        private static string BuildHtml(XmlDocument paper, bool view)
        {
            // A null or empty document gives an empty string.
            if (paper == null || paper.DocumentElement == null) return "";
            XmlElement root = paper.DocumentElement;
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\"/><title>试卷</title></head><body>");
            sb.AppendFormat("<h2>考号:{0}</h2>", Html(root.GetAttribute("ExamneeId")));
            int section = 0;
            // Sections appear in type order from 1 to 7, and subjects of any other type are left
            // out. Section numbers count only the types that have subjects.
            for (int t = 1; t <= 7; t++)
            {
                XmlNodeList nodes = paper.SelectNodes("//Subject[@QuesType='" + t + "']");
                if (nodes.Count == 0) continue;
                sb.AppendFormat("<h3>{0}、{1} （共 {2} 题）</h3>", Func.numberToUpper(++section), Func.GetQuestionTypeName(t.ToString()), nodes.Count);
                foreach (XmlElement n in nodes)
                {
                    XmlNode d = n.SelectSingleNode("Descript");
                    sb.AppendFormat("<div><p>{0}、 {1} ({2}分)</p>", Html(n.GetAttribute("OrderNo")),
                        DescriptHtml(d == null ? "" : d.InnerText), Html(n.GetAttribute("Score")));
                    XmlNode items = n.SelectSingleNode("Items");
                    if (items != null)
                        for (int i = 0; i < items.ChildNodes.Count; i++)
                            sb.AppendFormat("<p>&nbsp;&nbsp;{0}、{1}</p>", (char)('A' + i), Html(items.ChildNodes[i].InnerText));
                    if (view)
                    {
                        // A subject counts as right when its Result reaches its Score; for
                        // example, Result 2 against Score 5 is shown in red.
                        bool right = Func.ConvertToDecimal(n.GetAttribute("Result")) >= Func.ConvertToDecimal(n.GetAttribute("Score"));
                        sb.AppendFormat("<p{0}>正确答案：{1}<br/>您的答案：{2}<br/>得分：{3}<br/>答案解析：{4}</p>",
                            right ? "" : " style=\"color:red\"", Html(n.GetAttribute("Key")), Html(n.GetAttribute("Answer")),
                            Html(n.GetAttribute("Result")), Html(n.GetAttribute("Analytic")));
                    }
                    sb.Append("</div>");
                }
            }
            sb.Append("</body></html>");
            return sb.ToString();
        }
    }
}
