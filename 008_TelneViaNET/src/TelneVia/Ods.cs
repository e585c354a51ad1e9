using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;

namespace TelneVia
{
	/// <summary>
	/// Scrittore di fogli di calcolo OpenDocument (.ods): il chiamante compila content.xml, CreateFile scrive il pacchetto zip.
	/// </summary>
	public class Ods
	{
		private static readonly Dictionary<string, string> m_Namespaces = new Dictionary<string, string>
		{
			["office"] = "urn:oasis:names:tc:opendocument:xmlns:office:1.0",
			["style"] = "urn:oasis:names:tc:opendocument:xmlns:style:1.0",
			["text"] = "urn:oasis:names:tc:opendocument:xmlns:text:1.0",
			["table"] = "urn:oasis:names:tc:opendocument:xmlns:table:1.0",
			["fo"] = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0",
			["number"] = "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0",
		};

		private const string c_MimeType = "application/vnd.oasis.opendocument.spreadsheet";

		/// <summary>
		/// content.xml iniziale: un foglio vuoto.
		/// </summary>
		public string content
		{
			get
			{
				return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content " + Declarations() + " office:version=\"1.2\">"
					+ "<office:body><office:spreadsheet><table:table table:name=\"Foglio1\"><table:table-row><table:table-cell/></table:table-row></table:table>"
					+ "</office:spreadsheet></office:body></office:document-content>";
			}
		}

		public string GetNamespaceUri(string a_sPrefix)
		{
			return m_Namespaces[a_sPrefix];
		}

		public XmlNamespaceManager InitializeXmlNamespaceManager(XmlDocument a_Document)
		{
			XmlNamespaceManager l_Manager = new XmlNamespaceManager(a_Document.NameTable);
			foreach (KeyValuePair<string, string> l_Ns in m_Namespaces)
				l_Manager.AddNamespace(l_Ns.Key, l_Ns.Value);
			return l_Manager;
		}

		/// <summary>
		/// Scrive il file .ods (mimetype non compresso come primo elemento, manifest, content e styles).
		/// </summary>
		public void CreateFile(string a_sFilePath, XmlDocument a_Content)
		{
			if (File.Exists(a_sFilePath))
				File.Delete(a_sFilePath);
			using (ZipArchive l_Zip = ZipFile.Open(a_sFilePath, ZipArchiveMode.Create))
			{
				WriteEntry(l_Zip, "mimetype", c_MimeType, CompressionLevel.NoCompression);
				WriteEntry(l_Zip, "META-INF/manifest.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
					+ "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">"
					+ "<manifest:file-entry manifest:full-path=\"/\" manifest:version=\"1.2\" manifest:media-type=\"" + c_MimeType + "\"/>"
					+ "<manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/>"
					+ "<manifest:file-entry manifest:full-path=\"styles.xml\" manifest:media-type=\"text/xml\"/>"
					+ "</manifest:manifest>", CompressionLevel.Optimal);
				WriteEntry(l_Zip, "styles.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-styles " + Declarations()
					+ " office:version=\"1.2\"/>", CompressionLevel.Optimal);
				using (Stream l_Stream = l_Zip.CreateEntry("content.xml", CompressionLevel.Optimal).Open())
					a_Content.Save(l_Stream);
			}
		}

		private static string Declarations()
		{
			return string.Join(" ", m_Namespaces.Select(n => string.Format("xmlns:{0}=\"{1}\"", n.Key, n.Value)));
		}

		private static void WriteEntry(ZipArchive a_Zip, string a_sName, string a_sText, CompressionLevel a_Level)
		{
			using (Stream l_Stream = a_Zip.CreateEntry(a_sName, a_Level).Open())
			{
				byte[] l_Bytes = new UTF8Encoding(false).GetBytes(a_sText);
				l_Stream.Write(l_Bytes, 0, l_Bytes.Length);
			}
		}
	}
}
