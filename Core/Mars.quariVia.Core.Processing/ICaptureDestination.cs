namespace Mars.quariVia.Core.Processing
{
    /// <summary>
    /// Where a capture command sends its pictures.
    /// </summary>
    public interface ICaptureDestination
    {
    }
}
