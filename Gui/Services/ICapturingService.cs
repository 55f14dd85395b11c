using System;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>Processes files into a target on a worker thread; Completed tells whether it ran to the end.</summary>
    [ServiceMeta(Shared = true)]
    public interface ICapturingService : IService
    {
        /// <summary>
        /// Pushes true after a run that was not canceled, false after one that was.
        /// </summary>
        IObservable<bool> Completed { get; }

        void Capture(string[] files, IFileTarget target);
    }
}
