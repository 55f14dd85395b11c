/*
 * Event data naming the target file. Handlers set ShouldOverwrite to allow replacing it.
 */
using System;

namespace Mars.quariVia.PhotoProcessor
{
    public class FileOverwriteEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public bool ShouldOverwrite { get; set; }
    }
}
