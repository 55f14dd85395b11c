using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using Mars.Common;
using Mars.Common.Profiles;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// The kind of camera a program drives.
    /// </summary>
    public enum DeviceType
    {
        None
    }

    /// <summary>
    /// What the modules know of the running program.
    /// </summary>
    public class ApplicationInformation
    {
        public ApplicationInformation(string productName, DeviceType deviceType, byte appCode, Assembly assembly)
        {
            ProductName = productName;
            DeviceType = deviceType;
            AppCode = appCode;
            Assembly = assembly;
        }

        /// <summary>
        /// The program's assembly, with its AssemblyInfo.
        /// </summary>
        public Assembly Assembly { get; private set; }

        public Version Version
        {
            get { return Assembly.GetName().Version; }
        }

        public string ProductName { get; private set; }

        public DeviceType DeviceType { get; private set; }

        public byte AppCode { get; private set; }
    }

    /// <summary>
    /// Starts a quariVia program: its container, its main form and their message loop.
    /// </summary>
    public abstract class QuariviaApplication<TCameraList, TController>
        where TCameraList : CameraListBase
        where TController : ApplicationControllerBase
    {
        private readonly DeviceType deviceType;
        private readonly string productName;

        protected QuariviaApplication(DeviceType deviceType, string productName)
        {
            this.deviceType = deviceType;
            this.productName = productName;
            AppInfo.ProductName = productName;
        }

        /// <summary>
        /// Runs the program until its main form closes. "--twain FILE" names the TWAIN transfer file.
        /// </summary>
        public void Run(string[] args)
        {
            var twain = Array.IndexOf(args, "--twain");
            if (twain >= 0 && twain + 1 < args.Length)
                TwainCaptureDestination.TransferFile = args[twain + 1];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (var container = BuildContainer())
                Application.Run(container.Resolve<CoreMainFormPresenterBase>().MainForm);
        }

        /// <summary>
        /// Builds the container on the user interface's thread; configure may add or replace registrations.
        /// </summary>
        public IContainer BuildContainer(Action<ContainerBuilder> configure = null)
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Languages.Culture = CultureInfo.CurrentCulture;
            Languages.UICulture = CultureInfo.CurrentUICulture;
            var builder = new ContainerBuilder();
            builder.RegisterModule(CreateGuiModule());
            foreach (var settings in GetModulesSettings())
                builder.RegisterInstance(settings).As<ModuleAppSettings>();
            if (configure != null)
                configure(builder);
            return builder.Build();
        }

        protected abstract QuariviaModule<TCameraList, TController> CreateGuiModule();

        /// <summary>
        /// The modules' settings: Core's own here; a program adds its module's.
        /// </summary>
        protected virtual ModuleAppSettings[] GetModulesSettings()
        {
            return new ModuleAppSettings[] { new CoreModuleAppSettings() };
        }

        protected abstract byte GetAppCode();

        protected ApplicationInformation GetAppInfo()
        {
            return new ApplicationInformation(productName, deviceType, GetAppCode(), GetType().Assembly);
        }
    }
}
