using System;

namespace Lorririx.WebExam
{
	/// <summary>
	/// Marked [Serializable] so the whole record can cross between exam server and client; every
	/// field, including the password, travels with it, so any new field must also be serializable.
	/// </summary>
	[Serializable()]
	public class ExamUser
	{
		/// <summary>
		/// 学号
		/// </summary>
		private string studentID;
		/// <summary>
		/// 姓名
		/// </summary>
		private string studentName;
		/// <summary>
		/// 性别
		/// </summary>
		private string studentSex;
		/// <summary>
		/// 密码
		/// </summary>
		private string _pwd;
		/// <summary>
		/// 登录计算机
		/// </summary>
		private string loginComputer;
		/// <summary>
		/// No unit or range is enforced here; callers decide what TimeUse counts.
		/// </summary>
		private int timeUse;
		/// <summary>
		/// 登录时间
		/// </summary>
		private DateTime timeLogin;
		/// <summary>
		/// 考试状态
		/// </summary>
		private string examState;
		/// <summary>
		/// 考试ID
		/// </summary>
		private string examID;
		/// <summary>
		/// 考试名称
		/// </summary>
		private string examName;
		/// <summary>
		/// 时间长度吧
		/// </summary>
		private int timeLen;
		///控制参数
		private string ctrlParam;

		/// <summary>
		/// 学号
		/// </summary>
		public string StudentID
		{
			get
			{
				return studentID;
			}
			set
			{
				studentID = value;
			}
		}

		/// <summary>
		/// 姓名
		/// </summary>
		public string StudentName
		{
			get
			{
				return studentName;
			}
			set
			{
				studentName = value;
			}
		}

		/// <summary>
		/// 性别
		/// </summary>
		public string StudentSex
		{
			get
			{
				return studentSex;
			}
			set
			{
				studentSex = value;
			}
		}

		/// <summary>
		/// 密码
		/// </summary>
		public string Pwd
		{
			get
			{
				return _pwd;
			}
			set
			{
				_pwd = value;
			}
		}
		/// <summary>
		/// 登录机器
		/// </summary>
		public string LoginComputer
		{
			get
			{
				return loginComputer;
			}
			set
			{
				loginComputer = value;
			}
		}

		/// <summary>
		/// Plain setter with no check, so TimeUse may be negative or exceed TimeLen unless callers
		/// guard it.
		/// </summary>
		public int TimeUse
		{
			get
			{
				return timeUse;
			}
			set
			{
				timeUse = value;
			}
		}

		/// <summary>
		/// 登录时间
		/// </summary>
		public DateTime TimeLogin
		{
			// DateTime defaults to DateTime.MinValue when never set, which a reader must not take
			// as a real login.
			get
			{
				return timeLogin;
			}
			set
			{
				timeLogin = value;
			}
		}

		/// <summary>
		/// 考试状态
		/// </summary>
		public string ExamState
		{
			get
			{
				return examState;
			}
			set
			{
				examState = value;
			}
		}

		/// <summary>
		/// 考试ID
		/// </summary>
		public string ExamID
		{
			get
			{
				return examID;
			}
			set
			{
				examID = value;
			}
		}

		/// <summary>
		/// 考试名称
		/// </summary>
		public string ExamName
		{
			get
			{
				return examName;
			}
			set
			{
				examName = value;
			}
		}

		/// <summary>
		/// 时间长度吧
		/// </summary>
		public int TimeLen
		{
			get
			{
				return timeLen;
			}
			set
			{
				timeLen = value;
			}
		}

		/// <summary>
		/// Kept as one opaque string; this class never parses it, so its format is set by whoever
		/// reads and writes it.
		/// </summary>
		public string CtrlParam
		{
			get
			{
				return ctrlParam;
			}
			set
			{
				ctrlParam = value;
			}
		}
	}
}
