// A stand-in for the AutoCAD host's .NET API (Autodesk.AutoCAD.Runtime), not AutoCAD itself.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// A class that the host creates when it loads the assembly; Initialize is called then, and
    /// Terminate when the host closes.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Marks a method that the host runs when its name is typed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }
}
