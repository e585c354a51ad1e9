/*
 * Looks up localised messages in an XML file loaded once at construction. For a given id it finds
 * the matching message element and reads its child named after the chosen language, falling back
 * to the id itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;

namespace TelneVia
{
	public class MDBLocalizer
	{
		private string m_Language;
		private string m_PhysicalApplicationPath;
		XDocument xmlDocument = new XDocument();
			
		public MDBLocalizer(string p_Language,string p_PhysicalApplicationPath)
		{
			m_Language = p_Language;
			m_PhysicalApplicationPath = p_PhysicalApplicationPath;
			
			// The path is joined by plain concatenation, so p_PhysicalApplicationPath must end
			// with a directory separator.
			xmlDocument = XDocument.Load(m_PhysicalApplicationPath + "App_GlobalResources\\messages.xml");			
		}

		public string GetMessage(string messageID)
		{
			string message = null;

			try
			{
				IEnumerable<string> message1 = from element in xmlDocument.Element("messages").Elements("message")
											  where element.Attribute("id").Value == messageID
											  select element.Element(m_Language).Value;

				if (message1.Count() > 0)
				{
					message = message1.First<string>();
				}
			}
			catch(System.Exception exc)
			{
				// Structural errors, such as the messages root not being found, are wrapped with
				// the requested id.
				throw new MDBException("[Localizer] " + messageID,exc);
			}
			
			if (message != null)
			{
				return message;
			}
			// An unknown id is returned unchanged, e.g. GetMessage("E42") yields "E42" when no
			// message has that id.
			return messageID;
		}
	}
}
