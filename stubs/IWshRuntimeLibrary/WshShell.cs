// Stand-in for the COM interop assembly of Windows Script Host (Interop.IWshRuntimeLibrary.dll).
// There is no COM here: a shortcut is saved as a plain text file that holds its three values.
// Only the members that Flickr2Frame calls are here.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        string Description { get; set; }

        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string path;

            public WshShortcut(string path)
            {
                this.path = path;
            }

            public string TargetPath { get; set; }

            public string WorkingDirectory { get; set; }

            public string Description { get; set; }

            /// <summary>
            /// Writes the shortcut at its path. Its folder is made first, as Windows always has it.
            /// </summary>
            public void Save()
            {
                string directory = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(directory);
                File.WriteAllLines(path, new string[] {
                    "TargetPath=" + TargetPath,
                    "WorkingDirectory=" + WorkingDirectory,
                    "Description=" + Description });
            }
        }
    }
}
