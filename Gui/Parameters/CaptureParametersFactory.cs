/*
 * Picks the capture parameter implementation for a destination by resolving ICaptureParameters
 * from the Autofac scope, keyed by the destination's runtime type.
 */
using Autofac;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    [ServiceMeta(RegisterSelf=true)]
    public class CaptureParametersFactory: IService
    {
        private readonly ILifetimeScope scope;

        public CaptureParametersFactory(ILifetimeScope scope)
        {
            this.scope = scope;
        }

        public ICaptureParameters Create(ICaptureDestination destination)
        {
            // The key is the exact concrete type, so a destination subclass needs its own keyed
            // registration.
            return scope.ResolveKeyed<ICaptureParameters>(destination.GetType());
        }
    }
}
