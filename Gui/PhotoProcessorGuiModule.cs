/*
 * Autofac module for the photo processor GUI. After the base module loads, it registers this
 * assembly's option pages and the application icon, then passes the assembly holding
 * ApplicationController to RegisterAssemblyServices.
 */
using System.Windows.Forms;
using Autofac;
using Mars.quariVia.Core;
using Mars.quariVia.PhotoProcessor.Gui.Parameters;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using Module = Autofac.Module;
using Mars.quariVia.Core.CaptureDestinations;

namespace Mars.quariVia.PhotoProcessor.Gui
{
    public class PhotoProcessorGuiModule : QuariviaModule<CameraList, ApplicationController>
    {
        public PhotoProcessorGuiModule(ApplicationInformation appInfo)
            : base(appInfo)
        {
        }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            RegisterOptionsPages(builder, GetType().Assembly);
            
            var icon = Resources.IDPhotoProcessor3;
            // RegisterInstance shares this one icon object with every component that resolves its
            // type.
            builder.RegisterInstance(icon).AsSelf();

            RegisterAssemblyServices(builder, typeof(ApplicationController).Assembly);
        }
    }
}
