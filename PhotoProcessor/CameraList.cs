/*
 * Get returns a new, empty, read-only list of camera descriptions on every call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mars.quariVia.PhotoProcessor
{
    public class CameraList : Core.CameraListBase
    {
        public override ReadOnlyCollection<Core.ICameraInfo> Get()
        {
             var list = new List<Core.ICameraInfo>();
			 return list.AsReadOnly();
        }
    }
}
