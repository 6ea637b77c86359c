// Stand-in for the portal framework's lookup of a module's view.
using GALREVAN.Framework.MvcModules;
using Microsoft.AspNetCore.Mvc;

namespace GALREVAN.Framework.MvcModules.AslxStorage;

public static class ModuleViewPath
{
    public static string GetViewPath(this ViewComponent component, ModuleViewModel viewModel, string name, string fileName) =>
        $"~/Views/{name}/{fileName}";
}
