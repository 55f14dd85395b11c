using System.Collections.ObjectModel;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// A camera the program can connect to.
    /// </summary>
    public interface ICameraInfo
    {
        string ID { get; }
    }

    /// <summary>
    /// Lists the cameras of the program's device type.
    /// </summary>
    public abstract class CameraListBase
    {
        public abstract ReadOnlyCollection<ICameraInfo> Get();
    }

    /// <summary>
    /// Drives the camera for the main form.
    /// </summary>
    public abstract class ApplicationControllerBase
    {
        public abstract string CurrentCameraID { get; }

        public abstract bool IsCameraConnected { get; }

        public abstract void ConfigureWorker();

        public abstract void ConnectCamera(ICameraInfo cameraInfo);

        public abstract bool CaptureImage(ICaptureDestination destination);

        public abstract void UpdateAeAf();

        public abstract void Stop();

        public abstract void Pause();

        public abstract void Resume();
    }
}
