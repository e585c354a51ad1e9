// Stand-in for the MapGuide resource service (OSGeo.MapGuide MgResourceService, AcMapResourceService of AutoCAD Map):
// resources are files under a folder given to it ("Library://A/B.LayerDefinition" is the file <folder>/Library/A/B.LayerDefinition);
// their content is the XML stored there. Also the byte readers and sources the code passes resources through.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace OSGeo.MapGuide
{
    public class MgException : Exception
    {
        public MgException(string message) : base(message) { }
    }

    public class MgResourceNotFoundException : MgException
    {
        public MgResourceNotFoundException(string resourceId) : base("Risorsa non trovata: " + resourceId) { }
    }

    public class MgResourceIdentifier
    {
        private readonly string m_Id;
        public MgResourceIdentifier(string resourceId)
        {
            if (resourceId == null || !resourceId.Contains("://"))
                throw new MgException("Identificativo di risorsa non valido: " + resourceId);
            m_Id = resourceId;
        }
        public override string ToString() { return m_Id; }
        // Relative path of the resource under the stand-in's folder: "Library://A/B.LayerDefinition" is "Library/A/B.LayerDefinition".
        internal string RelativePath { get { return m_Id.Replace("://", "/").TrimEnd('/'); } }
    }

    public class MgByteReader : IDisposable
    {
        internal readonly byte[] m_Bytes;
        internal MgByteReader(byte[] bytes) { m_Bytes = bytes; }
        public override string ToString() { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); }
        public void Dispose() { }
    }

    public class MgByteSource : IDisposable
    {
        private readonly byte[] m_Bytes;
        public MgByteSource(byte[] buffer, int length) { m_Bytes = buffer.Take(length).ToArray(); }
        public MgByteReader GetReader() { return new MgByteReader(m_Bytes); }
        public void Dispose() { }
    }

    public static class MgServiceType
    {
        public const int ResourceService = 0;
        public const int FeatureService = 2;
    }

    public class MgResourceService : MgService
    {
        protected readonly string m_Folder;
        protected MgResourceService(string folder) { m_Folder = folder; }

        private string FileOf(MgResourceIdentifier id) { return Path.Combine(m_Folder, id.RelativePath); }

        public bool ResourceExists(MgResourceIdentifier id) { return File.Exists(FileOf(id)); }

        public MgByteReader GetResourceContent(MgResourceIdentifier id)
        {
            string file = FileOf(id);
            if (!File.Exists(file))
                throw new MgResourceNotFoundException(id.ToString());
            return new MgByteReader(File.ReadAllBytes(file));
        }

        public void SetResource(MgResourceIdentifier id, MgByteReader content, MgByteReader header)
        {
            string file = FileOf(id);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content.m_Bytes);
        }

        public void SetResourceData(MgResourceIdentifier id, string dataName, string dataType, MgByteReader data)
        {
            string dir = FileOf(id) + "_DATA";
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, dataName), data.m_Bytes);
        }

        public void DeleteResource(MgResourceIdentifier id)
        {
            string file = FileOf(id);
            if (!File.Exists(file))
                throw new MgResourceNotFoundException(id.ToString());
            File.Delete(file);
        }

        // Lists the resources of a type ("Folder" for folders) under a folder; depth -1 is any depth, 0 the folder itself.
        public MgByteReader EnumerateResources(MgResourceIdentifier folder, int depth, string type)
        {
            string root = Path.Combine(m_Folder, folder.RelativePath);
            SearchOption option = depth == 1 ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories;
            IEnumerable<string> found = !Directory.Exists(root) || depth == 0 ? new string[0] : type == "Folder"
                ? Directory.GetDirectories(root, "*", option).Select(d => d + "/")
                : Directory.GetFiles(root, "*." + type, option);
            StringBuilder xml = new StringBuilder("<ResourceList>");
            foreach (string path in found.OrderBy(p => p, StringComparer.Ordinal))
            {
                string relative = path.Substring(m_Folder.Length).TrimStart('/', '\\').Replace('\\', '/');
                string id = relative.Substring(0, relative.IndexOf('/')) + "://" + relative.Substring(relative.IndexOf('/') + 1);
                xml.Append(type == "Folder" ? "<ResourceFolder>" : "<ResourceDocument>").Append("<ResourceId>").Append(SecurityElement.Escape(id)).Append("</ResourceId>")
                   .Append(type == "Folder" ? "</ResourceFolder>" : "</ResourceDocument>");
            }
            return new MgByteReader(Encoding.UTF8.GetBytes(xml.Append("</ResourceList>").ToString()));
        }
    }
}
