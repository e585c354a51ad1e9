using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Win32;
using ObneRex;
using Xunit;

namespace BackEnd.Tests
{
    public class ObneRexTests
    {
        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);

        // Create an .xlsx, write string/int/double cells, read them back, insert images (a JPEG without density at 96 dpi)
        [Fact]
        public void XlsManager_WritesReadsCellsAndImage()
        {
            string file = Temp(".xlsx"), png = Temp(".png"), jpg = Temp(".jpg"), err = "";
            using (var bmp = new Bitmap(20, 10)) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            using (var bmp = new Bitmap(30, 15)) bmp.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            var xls = new XlsManager();
            Assert.True(xls.create(file, true, ref err, "Dati"), err);
            Assert.True(xls.setCellValue("Dati", "A", 1, "testo"));
            Assert.True(xls.setCellValue("Dati", "B", 2, 42));
            Assert.True(xls.setCellValue("Dati", "C", 3, 2.5));
            Assert.True(xls.InsertImage("Dati", "D", 4, null, null, png));
            Assert.True(xls.InsertImage("Dati", "D", 10, null, null, jpg));
            Assert.False(xls.InsertImage("Dati", "D", 4, null, null, "x.bmp"));
            xls.close();
            xls = new XlsManager();
            Assert.True(xls.init(file, ref err), err);
            Assert.Equal("testo", xls.getCellValue("Dati", "A", 1));
            Assert.Equal("42", xls.getCellValue("Dati", "B", 2));
            Assert.Equal(2.5, double.Parse(xls.getCellValue("Dati", "C", 3), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Null(xls.getCellValue("Manca", "A", 1));
            xls.close();
            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                Assert.Equal(2, FirstDrawing(doc).ImageParts.Count());
                Assert.Equal(new[] { "190500x95250", "285750x142875" }, FirstDrawing(doc).WorksheetDrawing
                    .Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent>().Select(e => e.Cx + "x" + e.Cy));
            }
            Assert.False(new XlsManager().create(file, false, ref err, "Dati"));
        }

        static DrawingsPart FirstDrawing(SpreadsheetDocument doc)
        {
            foreach (var ws in doc.WorkbookPart.WorksheetParts) return ws.DrawingsPart;
            return null;
        }

        // Offline XSD validation and localized messages from a .msg file
        [Fact]
        public void XmlManager_Validates_And_XmlLocalizer_ReadsMessages()
        {
            string xsd = Temp(".xsd"), good = Temp(".xml"), bad = Temp(".xml"), msg = Temp(".msg");
            File.WriteAllText(xsd, "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='n' type='xs:int'/></xs:schema>");
            File.WriteAllText(good, "<n>5</n>");
            File.WriteAllText(bad, "<n>cinque</n>");
            var xm = new XmlManager();
            Assert.True(xm.ValidateXml(good, false, xsd));
            Assert.False(xm.ValidateXml(bad, false, xsd));
            Assert.Contains("Validation error", xm.ErrorMessage);
            Assert.False(xm.ValidateXml(good, false, "manca.xsd"));

            File.WriteAllText(msg, "<messages><message id='3'><it>Ciao\\nmondo</it><en>Hello</en></message></messages>");
            var loc = new XmlLocalizer(msg);
            loc.LanguageId = "E";
            loc.LanguageId = "I";
            Assert.Equal("Ciao\nmondo", loc.GetMsg(3));
            string heard = null;
            loc.ActiveChanged += (s, e) => heard = loc.GetMsg(3);
            loc.LanguageId = "E";
            Assert.Equal("Hello", heard);   // a listener re-reads its texts in the new language
            Assert.Equal("Hello", loc.GetMsg(3));
            Assert.Equal("Message(9) not found !", loc.GetMsg(9));
        }

        // Registry get/set and admin check; COM registration is Windows-only and reports why it fails
        [Fact]
        public void RegManager_And_COMRegister()
        {
            var reg = new RegManager();
            string v = null, err = "";
            Assert.True(reg.set(RegManager.RegEntries.currentUser, "ObneRexTest", "Sub", "Nome", "valore", RegistryValueKind.String));
            Assert.True(reg.get(RegManager.RegEntries.currentUser, "ObneRexTest", "Sub", "Nome", ref v, true));
            Assert.Equal("valore", v);
            Assert.False(reg.get(RegManager.RegEntries.currentUser, "ObneRexTest", "Sub", "Manca", ref v, true));
            Assert.Equal(Environment.UserName == "root", reg.IsUserAdmin());

            var com = new COMRegister();
            Assert.Equal(-1, com.CpCOMRegister("a.dll", "foo.exe", true, ref err));
            Assert.Contains("non supportato", err);
            Assert.Equal(-1, com.CpCOMRegister("/manca/a.dll", "regsvr32.exe", true, ref err));
            Assert.Contains("non trovato", err);
            string log = "";
            com.basicCADPakDLLRegistration(false, ref log);
            Assert.Equal("Registrazione dll: errore nella fase: 1\n", log);
        }
    }
}
