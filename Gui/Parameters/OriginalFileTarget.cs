/*
 * Places output at the source file's path, with the extension changed to that of the produced file
 * name by IOUtils.ChangeExtension.
 */
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    [ServiceMeta(RegisterSelf = true)]
    public class OriginalFileTarget : FileSystemFileTarget
    {
        protected override string GetTargetPath(string fileName, string sourceFile)
        {
            return Common.Tools.IOUtils.ChangeExtension(sourceFile, System.IO.Path.GetExtension(fileName));
        }
    }
}
