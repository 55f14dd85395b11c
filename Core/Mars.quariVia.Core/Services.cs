using System;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Marks a class that the module registers in the container.
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// How a service is registered: also as itself, and as one shared instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public class ServiceMetaAttribute : Attribute
    {
        public bool RegisterSelf { get; set; }

        public bool Shared { get; set; }
    }

    /// <summary>
    /// Registers a service under a key, resolved as the given service type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ServiceKeyAttribute : Attribute
    {
        public object Key { get; set; }

        public Type Service { get; set; }
    }
}
