using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: NeutralResourcesLanguage("en-US", UltimateResourceFallbackLocation.MainAssembly)]

[assembly: ComVisible(false)]
[assembly: AssemblyVersion("3.1.5084.1771")]
[assembly: AssemblyProduct("QuariVia ID Photo Corrector")]
[assembly: AssemblyTitle("QuariVia ID Photo Corrector GUI")]
