using System.Collections.Generic;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>The user's external tools: kept in the settings, run on files.</summary>
    [ServiceMeta(Shared = true)]
    public interface IExternalToolsService : IService
    {
        IEnumerable<ExternalTool> Tools { get; }

        void SaveTools(IEnumerable<ExternalTool> tools);

        void Execute(ExternalTool tool, string[] files);

        /// <summary>
        /// CapturingService calls this once per written file, with a one-element array, on the UI
        /// thread.
        /// </summary>
        void ExecutePostProcess(string[] files);
    }
}
