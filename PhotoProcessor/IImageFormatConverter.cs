/*
 * Converts an image file and returns the path of the resulting file.
 */
using System;

namespace Mars.quariVia.PhotoProcessor
{
    public interface IImageFormatConverter
    {
        string Convert(string fileName);
    }
}
