// Stand-in for the CAD host's core API, shared by two hosts: built as is it stands in for AutoCAD (acmgd, acdbmgd,
// accoremgd: namespace Autodesk.AutoCAD), built with ZWCAD defined for ZWCAD (ZwManaged: namespace ZwSoft.ZwCAD).
// It is not the real host: one document whose editor writes to the runner's output, a file search over the support
// folders given to the runner, and the runner that loads a plug-in, calls Initialize and runs one command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#if ZWCAD
namespace ZwSoft.ZwCAD
#else
namespace Autodesk.AutoCAD
#endif
{
    namespace Runtime
    {
        public interface IExtensionApplication
        {
            void Initialize();
            void Terminate();
        }

        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        public sealed class CommandMethodAttribute : Attribute
        {
            public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
            public string GlobalName { get; }
        }

        // The host runner: mono <host>.exe <plug-in.dll> <COMMAND> <support folder>[:<folder>...]
        public static class HostRunner
        {
            public static int Main(string[] args)
            {
                if (args.Length < 3)
                {
                    Console.Error.WriteLine("usage: <plug-in.dll> <COMMAND> <support folder>[" + Path.PathSeparator + "<folder>...]");
                    return 2;
                }
                return Run(args[0], args[1], args[2], Console.Out) ? 0 : 1;
            }

            // Loads the plug-in, initializes its extension applications, runs the command; false if the command is unknown.
            public static bool Run(string plugin, string command, string supportPath, TextWriter output)
            {
                DatabaseServices.HostApplicationServices.Current.m_SupportPath = supportPath.Split(Path.PathSeparator);
                ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = new ApplicationServices.Document(output);
                Type[] types = Assembly.LoadFrom(plugin).GetTypes();
                foreach (Type t in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
                    ((IExtensionApplication)Activator.CreateInstance(t)).Initialize();
                MethodInfo method = types.SelectMany(t => t.GetMethods())
                    .FirstOrDefault(m => m.GetCustomAttributes<CommandMethodAttribute>().Any(a => string.Equals(a.GlobalName, command, StringComparison.OrdinalIgnoreCase)));
                output.WriteLine("Command: " + command);
                if (method == null)
                {
                    output.WriteLine("Unknown command \"" + command.ToUpperInvariant() + "\".");
                    return false;
                }
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                return true;
            }
        }
    }

    namespace EditorInput
    {
        public partial class Editor
        {
            private readonly TextWriter m_Output;
            internal Editor(TextWriter output) { m_Output = output; }
            public void WriteMessage(string message) { m_Output.Write(message); m_Output.Flush(); }
        }
    }

    namespace DatabaseServices
    {
        public partial class Database { }

        public enum FindFileHint { Default }

        public partial class HostApplicationServices
        {
            internal string[] m_SupportPath = new string[0];
            public static HostApplicationServices Current { get; } = new HostApplicationServices();

            // A rooted name is returned when the file exists; any other name is looked for in each support folder in turn.
            public string FindFile(string fileName, Database database, FindFileHint hint)
            {
                string name = fileName.Replace('\\', Path.DirectorySeparatorChar);
                IEnumerable<string> candidates = Path.IsPathRooted(name) ? new[] { name } : m_SupportPath.Select(dir => Path.GetFullPath(Path.Combine(dir, name)));
                return candidates.FirstOrDefault(File.Exists);
            }
        }
    }

    namespace ApplicationServices
    {
        public partial class Document
        {
            internal Document(TextWriter output) { Editor = new EditorInput.Editor(output); }
            public EditorInput.Editor Editor { get; }
            public DatabaseServices.Database Database { get; } = new DatabaseServices.Database();
        }

        public class DocumentCollection
        {
            public Document MdiActiveDocument { get; internal set; }
        }

        namespace Core
        {
            public static partial class Application
            {
                public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
            }
        }
    }
}
