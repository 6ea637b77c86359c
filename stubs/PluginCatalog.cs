// Stand-in for the plug-in framework's catalog.
namespace Weikio.PluginFramework.Abstractions;

public interface IPluginCatalog
{
}

public class PluginCatalog : IPluginCatalog
{
}
