// Stand-in for the AutoCAD-only members the plug-ins call (acmgd, acdbmgd, accoremgd, AdWindows): the runtime exception,
// the command string sent to the command line, the MENUNAME system variable, the product registry key, the ribbon
// button and text box of AdWindows; and one empty type in each namespace a plug-in names only in a using line.
using System;
using System.IO;

namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        // AutoCAD runs the string after the current command ends; the stand-in only echoes it on the command line.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Editor.WriteMessage("Command: " + command.TrimEnd() + "\n");
        }
    }

    namespace Core
    {
        public static partial class Application
        {
            // MENUNAME: the main customization file (no extension), "acad" in the first support folder.
            public static object GetSystemVariable(string name)
            {
                if (string.Equals(name, "MENUNAME", StringComparison.OrdinalIgnoreCase))
                    return Path.Combine(DatabaseServices.HostApplicationServices.Current.m_SupportPath[0], "acad");
                throw new Runtime.Exception("eInvalidInput");
            }
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        public string UserRegistryProductRootKey => @"Software\Autodesk\AutoCAD\R25.0\ACAD-8001:409";
    }
}

namespace Autodesk.Windows
{
    public class RibbonButton { public object CommandParameter { get; set; } }
    public class RibbonTextBox { public string TextValue { get; set; } }
}

namespace Autodesk.AutoCAD.Geometry { public struct Point3d { } }
namespace Autodesk.AutoCAD.Colors { public class Color { } }
namespace Autodesk.AutoCAD.GraphicsInterface { public class Drawable { } }
namespace Autodesk.AutoCAD.GraphicsSystem { public class Manager { } }
