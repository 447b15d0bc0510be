// Stand-in for the Windows Script Host object model (COM, wshom.ocx), which Mono does not have.
// Only the shortcut members the service calls are here: CreateShortcut returns a URL shortcut
// whose Save() writes an Internet shortcut file ([InternetShortcut] / URL=<TargetPath>).
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShell3
    {
        object CreateShortcut(string pathLink);
    }

    public interface IWshShell_Class : IWshShell3
    {
    }

    public interface IWshURLShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class IWshShell_ClassClass : IWshShell_Class
    {
        public object CreateShortcut(string pathLink)
        {
            return new UrlShortcut(pathLink);
        }

        private class UrlShortcut : IWshURLShortcut
        {
            private readonly string file;

            public UrlShortcut(string file)
            {
                this.file = file;
            }

            public string TargetPath { get; set; }

            public void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "[InternetShortcut]\r\nURL=" + TargetPath + "\r\n");
            }
        }
    }
}
