// Stand-in for the licence dongle ("soft dog") and its licence file reader.
// The real dongle and its licence files are not available here, so this stand-in always
// refuses: every check answers an unregistered RegInfo and no licence document is given.
// No key, setting or date passes it.
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 注册信息
    /// </summary>
    [DataContract]
    public class RegInfo
    {
        [DataMember] public bool IsReg { get; set; }
        [DataMember] public string RegCode { get; set; }
        [DataMember] public string Authorize { get; set; }
        [DataMember] public int Person { get; set; }
        [DataMember] public string Customer { get; set; }
        [DataMember] public string LOGO { get; set; }
    }

    /// <summary>
    /// 软件狗(替身)：始终未注册
    /// </summary>
    public static class SoftDog
    {
        private static RegInfo Unregistered()
        {
            return new RegInfo { IsReg = false, RegCode = "", Authorize = "", Person = 0, Customer = "", LOGO = "" };
        }

        public static RegInfo GetRegInfo(string licenceFile)
        {
            return Unregistered();
        }

        public static RegInfo CheckLicence(string licenceFile)
        {
            return Unregistered();
        }

        public static XmlDocument GetLicence(string licenceFile)
        {
            return null;
        }
    }
}
