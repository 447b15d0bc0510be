/*
 * Stores exam papers as AES-encrypted XML and reads them back, and also accepts plain XML files.
 * Write serialises the document as UTF-8 and encrypts it with one fixed key and IV; Read reverses
 * these steps. ReadPaper tries Read first and then falls back to parsing the file as ordinary XML.
 * Both readers report any failure by returning null instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 试卷文件读写(AES加密的XML)。密钥是文件格式的一部分，不是秘密。
    /// </summary>
    public class CryptoFile
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Lorririx.NetExam.PaperFile.v1.0!");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("NetExam-Paper-IV");

        /// <summary>
        /// The key must be 16, 24 or 32 bytes and the IV 16 bytes, or the setters throw. Aes.Create
        /// defaults to CBC with PKCS7 padding, so every written file is a whole number of 16-byte
        /// blocks.
        /// </summary>
        private static SymmetricAlgorithm CreateCipher()
        {
            Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;
            return aes;
        }

        public void Write(ref XmlDocument doc, string file)
        {
            string dir = Path.GetDirectoryName(file);
            // GetDirectoryName gives an empty string for a bare file name, which refers to the
            // current directory and needs no creation.
            if (dir != "" && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            byte[] plain = Encoding.UTF8.GetBytes(doc.OuterXml);
            using (SymmetricAlgorithm aes = CreateCipher())
            using (ICryptoTransform enc = aes.CreateEncryptor())
                File.WriteAllBytes(file, enc.TransformFinalBlock(plain, 0, plain.Length));
        }

        /// <summary>读取加密试卷，无法读取时返回null</summary>
        public XmlDocument Read(string file)
        {
            // Any failure ends here as null: a missing file, a length or padding error from a file
            // that is not encrypted, or text that is not valid XML.
            try
            {
                byte[] data = File.ReadAllBytes(file);
                using (SymmetricAlgorithm aes = CreateCipher())
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length)));
                    return doc;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>读取试卷：加密或明文XML，都不是时返回null</summary>
        public XmlDocument ReadPaper(string file)
        {
            // The encrypted form is tried first. A plain XML file normally fails decryption, or
            // decrypts to bytes that LoadXml rejects, and so it reaches the second attempt.
            XmlDocument doc = Read(file);
            if (doc != null) return doc;
            try
            {
                doc = new XmlDocument();
                doc.Load(file);
                return doc;
            }
            catch
            {
                return null;
            }
        }
    }
}
