// Stand-in for the portal framework's module view model.
namespace GALREVAN.Framework.MvcModules;

public class ModuleViewModel
{
}
