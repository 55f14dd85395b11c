// Stand-in for the engine's EXIF helper: keeps a JPEG's EXIF block (its APP1 segment) across a re-encoding.
using System.IO;
using System.Linq;
using System.Text;

namespace ImageProcessorModule
{
    /// <summary>
    /// Copies the EXIF items of a picture to the file it is converted to, where that format holds them (JPEG).
    /// </summary>
    public class ExifTagsContainer
    {
        private byte[] exifSegment;

        /// <summary>
        /// Reads the picture's EXIF segment, if it has one.
        /// </summary>
        public void LoadTags(string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            exifSegment = Segments(data).Where(s => IsExif(data, s.Item1)).Select(s => data.Skip(s.Item1).Take(s.Item2).ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// Writes the loaded EXIF segment into a JPEG file, in place of any it has.
        /// </summary>
        public void RestoreTags(string fileName)
        {
            if (exifSegment == null)
                return;
            var data = File.ReadAllBytes(fileName);
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return;
            using (var output = new MemoryStream())
            {
                output.Write(data, 0, 2);
                output.Write(exifSegment, 0, exifSegment.Length);
                int position = 2;
                foreach (var segment in Segments(data))
                {
                    if (!IsExif(data, segment.Item1))
                        output.Write(data, segment.Item1, segment.Item2);
                    position = segment.Item1 + segment.Item2;
                }
                output.Write(data, position, data.Length - position);
                File.WriteAllBytes(fileName, output.ToArray());
            }
        }

        /// <summary>
        /// The JPEG's marker segments before the image data: (start, length) each.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Tuple<int, int>> Segments(byte[] data)
        {
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                yield break;
            int position = 2;
            while (position + 4 <= data.Length && data[position] == 0xFF && data[position + 1] != 0xDA)
            {
                var length = 2 + (data[position + 2] << 8 | data[position + 3]);
                yield return System.Tuple.Create(position, length);
                position += length;
            }
        }

        private static bool IsExif(byte[] data, int start)
        {
            return data[start + 1] == 0xE1 && start + 10 <= data.Length && Encoding.ASCII.GetString(data, start + 4, 4) == "Exif";
        }
    }
}
