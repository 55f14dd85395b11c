/*
 * Wraps a shell item in a ListViewItem that points back to it through Tag, and lazily reads a
 * picture's pixel size from its file header, falling back to a full decode.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>A file or folder shown in the browser's list.</summary>
    public class FileViewItem
    {
        /// <summary>
        /// Null means not yet read; even a Size.Empty from a failed read is kept, so the file is
        /// not opened again.
        /// </summary>
        private Size? imageSize;

        public FileViewItem(ShellItem shellItem, int imageIndex) : this(shellItem, imageIndex, null) { }

        public FileViewItem(ShellItem shellItem, int imageIndex, string imagePath)
        {
            ShellItem = shellItem;
            ImagePath = imagePath;
            NeedThumbnail = !string.IsNullOrEmpty(imagePath);
            ListViewItem = new ListViewItem(shellItem.DisplayName, imageIndex) { Tag = this };
        }

        public ShellItem ShellItem { get; }
        public ListViewItem ListViewItem { get; }
        public string ImagePath { get; }
        public bool NeedThumbnail { get; set; }
        public bool Pending { get; set; }

        /// <summary>The picture's pixel size read from its header; Size.Empty when unreadable or no picture.</summary>
        public Size ImageSize => (imageSize ?? (imageSize = ReadImageSize(ImagePath))).Value;

        public void ShowExtension(bool show) { ListViewItem.Text = GetText(ShellItem, show); }

        internal static string GetText(ShellItem item, bool showExtension)
        {
            return showExtension || item.IsFolder ? item.DisplayName : Path.GetFileNameWithoutExtension(item.DisplayName);
        }

        private static Size ReadImageSize(string path)
        {
            if (string.IsNullOrEmpty(path)) return Size.Empty;
            try
            {
                using (var s = File.OpenRead(path))
                {
                    var b = new byte[26];
                    s.Read(b, 0, b.Length);
                    // PNG, GIF and BMP keep the size at fixed offsets in the first 26 bytes, PNG
                    // big-endian and the others little-endian; e.g. PNG bytes 18 and 19 of 0x01
                    // 0x00 give a width of 256. A BMP's negative height is made positive.
                    if (b[0] == 0x89 && b[1] == 'P') return new Size(b[18] << 8 | b[19], b[22] << 8 | b[23]);
                    if (b[0] == 'G' && b[1] == 'I') return new Size(b[6] | b[7] << 8, b[8] | b[9] << 8);
                    if (b[0] == 'B' && b[1] == 'M') return new Size(BitConverter.ToInt32(b, 18), Math.Abs(BitConverter.ToInt32(b, 22)));
                    if (b[0] == 0xFF && b[1] == 0xD8)
                    {
                        s.Position = 2;
                        // For JPEG, walks the segments after the start marker; a segment's length
                        // counts its own two length bytes, so after reading 7 bytes the stream
                        // skips length − 7 more, e.g. 17 − 7 = 10.
                        while (s.ReadByte() == 0xFF)
                        {
                            int m;
                            do m = s.ReadByte(); while (m == 0xFF);
                            if (s.Read(b, 0, 7) < 7) break;
                            // A frame header holds precision, then height, then width, so the
                            // width comes from bytes 5–6 and the height from bytes 3–4.
                            if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) return new Size(b[5] << 8 | b[6], b[3] << 8 | b[4]);
                            s.Position += (b[0] << 8 | b[1]) - 7;
                        }
                    }
                    // Unmatched formats, or a JPEG scan that ends without a frame marker, fall
                    // back to decoding from the start; any exception gives Size.Empty.
                    s.Position = 0;
                    using (var image = Image.FromStream(s, false, false)) return image.Size;
                }
            }
            catch (Exception) { return Size.Empty; }
        }
    }
}
