// Stand-in for MapGuide Studio's site API (Autodesk.MapGuide.Studio.Site): a site is a folder given by its URL
// (file:///… or a path on this machine); its resources are files under it, as in the resource service
// ("Library://P/Maps/M" saved as a map is <site>/Library/P/Maps/M.MapDefinition). No other address is reached.
using System;
using System.IO;
using OSGeo.MapGuide;

namespace Autodesk.MapGuide.Studio.Site
{
    public enum ConnectionStatus { Connected, ServerUnreachable, InvalidCredentials }

    public enum ResourceType { FeatureSource, Layer, Map, WebLayout, ApplicationDefinition }

    public class ResourceInfo
    {
        private readonly string m_File;
        internal ResourceInfo(string siteFolder, string resourceId, string extension)
        {
            m_File = Path.Combine(siteFolder, new MgResourceIdentifier(resourceId).RelativePath + extension);
        }
        public bool Exists { get { return File.Exists(m_File); } }

        public void Save(Stream content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_File));
            using (FileStream file = File.Create(m_File))
                content.CopyTo(file);
        }

        // Copies the content into the stream and rewinds it.
        public void Open(Stream content)
        {
            using (FileStream file = File.OpenRead(m_File))
                file.CopyTo(content);
            content.Position = 0;
        }

        public void Delete() { File.Delete(m_File); }
    }

    public class FeatureSourceInfo : ResourceInfo { internal FeatureSourceInfo(string site, string id) : base(site, id, ".FeatureSource") { } }
    public class LayerInfo : ResourceInfo { internal LayerInfo(string site, string id) : base(site, id, ".LayerDefinition") { } }
    public class MapInfo : ResourceInfo { internal MapInfo(string site, string id) : base(site, id, ".MapDefinition") { } }
    public class WebLayoutInfo : ResourceInfo { internal WebLayoutInfo(string site, string id) : base(site, id, ".WebLayout") { } }
    public class ApplicationDefinitionInfo : ResourceInfo { internal ApplicationDefinitionInfo(string site, string id) : base(site, id, ".ApplicationDefinition") { } }

    public class SiteConnection
    {
        private readonly string m_Folder;
        internal SiteConnection(string url, string folder) { SiteUrl = url; m_Folder = folder; }
        public string SiteUrl { get; }

        public string CsConvertCoordinateSystemCodeToWkt(string code) { return new MgCoordinateSystemDictionary().GetCoordinateSystem(code).Wkt; }

        public FeatureSourceInfo NewFeatureSourceInfo(string id) { return new FeatureSourceInfo(m_Folder, id); }
        public LayerInfo NewLayerInfo(string id) { return new LayerInfo(m_Folder, id); }
        public MapInfo NewMapInfo(string id) { return new MapInfo(m_Folder, id); }
        public WebLayoutInfo NewWebLayoutInfo(string id) { return new WebLayoutInfo(m_Folder, id); }
        public ApplicationDefinitionInfo NewApplicationDefinitionInfo(string id) { return new ApplicationDefinitionInfo(m_Folder, id); }
        public ResourceInfo NewResourceInfo(string id) { return new ResourceInfo(m_Folder, id, ""); }
        public ResourceInfo NewResourceInfo(string id, ResourceType type) { return new ResourceInfo(m_Folder, id, "." + (type == ResourceType.Layer ? "LayerDefinition" : type == ResourceType.Map ? "MapDefinition" : type.ToString())); }
    }

    public class SiteManager
    {
        private static readonly SiteManager s_Instance = new SiteManager();
        public static SiteManager GetInstance() { return s_Instance; }

        // A connection to the site folder named by the URL; null, with the reason, for any other address or without a user.
        public SiteConnection CreateConnection(string url, string user, string password, out ConnectionStatus status)
        {
            Uri uri;
            string folder = Path.IsPathRooted(url) ? url : Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : null;
            if (folder == null)
            {
                status = ConnectionStatus.ServerUnreachable;
                return null;
            }
            if (string.IsNullOrEmpty(user))
            {
                status = ConnectionStatus.InvalidCredentials;
                return null;
            }
            Directory.CreateDirectory(folder);
            status = ConnectionStatus.Connected;
            return new SiteConnection(url, folder);
        }
    }
}
