/*
 * Controller with no live camera: it reports no current camera ID, reports no connection, and
 * CaptureImage returns false. ConnectCamera calls Stop, then SubscribeToCameraEvents, then saves
 * the chosen camera's ID in the shared Core settings.
 */
namespace Mars.quariVia.PhotoProcessor
{
    using System.Drawing;
    using Core;
    using Core.Processing;


    public class ApplicationController : ApplicationControllerBase
    {
        public override string CurrentCameraID
        {
            get {
                return null;                
            }
        }

        public override bool IsCameraConnected
        {
            get { return false; }
        }

        public override void ConfigureWorker()
        {
        }

        public override void ConnectCamera(ICameraInfo cameraInfo)
        {
            Stop();
            SubscribeToCameraEvents();

            // This line reads cameraInfo.ID after Stop and SubscribeToCameraEvents have run, so a
            // null cameraInfo throws only after those calls. The ID is stored as CameraName.
            Core.Properties.Settings.Default.CameraName = cameraInfo.ID;
        }

        private void SubscribeToCameraEvents()
        {
           
        }

        public override bool CaptureImage(ICaptureDestination destination)
        {
            
            return false;
        }

        public override void UpdateAeAf()
        {

        }

        public void SetLiveViewSize(Size size)
        {
        }

        public override void Stop()
        {

        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
    }
}
