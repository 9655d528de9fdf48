// A stand-in for the AutoCAD host's .NET API (Autodesk.AutoCAD.Interop), not AutoCAD itself.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>
    /// The menu groups the host has loaded.
    /// </summary>
    public class AcadMenuGroups : List<AcadMenuGroup>
    {
    }

    public class AcadMenuGroup
    {
        public string Name { get; set; }
    }
}
