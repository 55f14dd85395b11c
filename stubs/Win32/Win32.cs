// Stand-in for the Windows shell's file properties dialog: a plain window with the file's name,
// folder, size, dates and, for a picture, its pixel size.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mars.Common.Tools;

namespace Mars.Common.Core
{
    public static class Win32
    {
        /// <summary>
        /// Shows the properties of a file or folder in a window of their own.
        /// </summary>
        public static void ShowFileProperties(string path)
        {
            var info = File.Exists(path) ? (FileSystemInfo)new FileInfo(path) : new DirectoryInfo(path);
            var text = string.Format("Name:\t{0}\r\nFolder:\t{1}\r\n", info.Name, Path.GetDirectoryName(info.FullName));
            if (info is FileInfo)
                text += string.Format("Size:\t{0} ({1:#,0} bytes)\r\n", ((FileInfo)info).Length.FmtLengthKB(), ((FileInfo)info).Length);
            text += string.Format("Created:\t{0}\r\nModified:\t{1}\r\n", info.CreationTime, info.LastWriteTime);
            try
            {
                using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path))))
                    text += "Pixels:\t" + image.Size.Fmt(true) + "\r\n";
            }
            catch (Exception)
            {
            }
            var form = new Form { Text = info.Name + " Properties", Size = new Size(420, 220), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
            form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = text });
            form.Show(Form.ActiveForm);
        }
    }
}
