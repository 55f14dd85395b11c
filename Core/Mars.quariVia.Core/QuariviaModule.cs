/*
 * An Autofac module that wires the container for a program. Load reads the current synchronization
 * context, which BuildContainer has made a Windows Forms one, and builds the scheduler from it. It
 * then registers the camera types and capture destinations. After that it scans the Core assembly,
 * and then the assembly of the concrete module, for IService classes, and it registers that module
 * assembly's presenters so that they initialize on activation. Because the program's assembly is
 * scanned after Core, its registration of a shared interface is the one a single resolve returns.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using Autofac;
using Mars.Common.Options;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Registers Core's services, the program's camera list and controller, the capture destinations,
    /// the main form and the program's presenter and services.
    /// </summary>
    public class QuariviaModule<TCameraList, TController> : Autofac.Module
        where TCameraList : CameraListBase
        where TController : ApplicationControllerBase
    {
        private readonly ApplicationInformation appInfo;

        public QuariviaModule(ApplicationInformation appInfo)
        {
            this.appInfo = appInfo;
        }

        protected override void Load(ContainerBuilder builder)
        {
            // The context is read on the building thread. With alwaysPost false, work scheduled
            // from that same context runs inline instead of being posted.
            var uiContext = SynchronizationContext.Current;
            builder.RegisterInstance(appInfo);
            builder.Register<IScheduler>(c => new SynchronizationContextScheduler(uiContext, false)).SingleInstance();
            // One shared list and one shared controller, each resolvable as its base type or as
            // its concrete type.
            builder.RegisterType<TCameraList>().As<CameraListBase>().AsSelf().SingleInstance();
            builder.RegisterType<TController>().As<ApplicationControllerBase>().AsSelf().SingleInstance();
            builder.RegisterType<FileCaptureDestination>().AsSelf();
            builder.RegisterType<TwainCaptureDestination>().AsSelf();
            // A new destination is made for each dependency; the clipboard destination gets its
            // UIScheduler property injected.
            builder.RegisterType<ClipboardCaptureDestination>().AsSelf().PropertiesAutowired();
            RegisterAssemblyServices(builder, typeof(QuariviaModule<,>).Assembly);

            // The assembly of the concrete subclass, so a program's module scans its own assembly.
            var moduleAssembly = GetType().Assembly;
            // One shared presenter; Initialize runs once, after activation and property injection.
            foreach (var presenter in moduleAssembly.GetTypes().Where(t => !t.IsAbstract && typeof(CoreMainFormPresenterBase).IsAssignableFrom(t)))
                builder.RegisterType(presenter).As<CoreMainFormPresenterBase>().AsSelf().SingleInstance().PropertiesAutowired()
                    .OnActivated(e => ((CoreMainFormPresenterBase)e.Instance).Initialize());
            // Registered last, so these services take precedence over Core's for the same
            // interface.
            RegisterAssemblyServices(builder, moduleAssembly);
        }

        /// <summary>
        /// Registers every option page of the assembly, ordered by the options dialog.
        /// </summary>
        protected void RegisterOptionsPages(ContainerBuilder builder, Assembly assembly)
        {
            // Each page is one shared instance, collected as IOptionPage.
            foreach (var page in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IOptionPage).IsAssignableFrom(t)))
                builder.RegisterType(page).As<IOptionPage>().SingleInstance();
        }

        /// <summary>
        /// Registers every IService class of the assembly: as its interfaces, as itself with RegisterSelf,
        /// one shared instance when Shared is on it or on an interface, keyed with ServiceKey;
        /// its properties are autowired.
        /// </summary>
        protected void RegisterAssemblyServices(ContainerBuilder builder, Assembly assembly)
        {
            // Only concrete classes are registered.
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IService).IsAssignableFrom(t)))
            {
                var key = type.GetCustomAttribute<ServiceKeyAttribute>();
                // The metadata of the class and of each of its interfaces is gathered, so Shared
                // on any one of them makes the class a single instance.
                var metas = new[] { type }.Concat(type.GetInterfaces())
                    .Select(t => t.GetCustomAttribute<ServiceMetaAttribute>()).Where(m => m != null).ToList();
                if (key != null)
                {
                    // A keyed service is registered only under its key, not as its interfaces, and
                    // RegisterSelf is ignored for it.
                    var keyed = builder.RegisterType(type).Keyed(key.Key, key.Service).PropertiesAutowired();
                    if (metas.Any(m => m.Shared))
                        keyed.SingleInstance();
                    continue;
                }
                // The implemented interfaces include IService itself.
                var registration = builder.RegisterType(type).AsImplementedInterfaces().PropertiesAutowired();
                var own = type.GetCustomAttribute<ServiceMetaAttribute>();
                // RegisterSelf is read only from the class's own attribute, never from an
                // interface.
                if (own != null && own.RegisterSelf)
                    registration.AsSelf();
                if (metas.Any(m => m.Shared))
                    registration.SingleInstance();
            }
        }
    }
}
