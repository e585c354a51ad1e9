using System;
using System.IO;
using ObneRex;

// 002: an .xlsx with a string, an int and a double read back; an XML checked against an XSD; a message from a .msg file
// Examples.exe 002 <folder>   (the folder gets out.xlsx; it may hold data.xml + data.xsd and texts.msg)
static class Example002
{
    public static void Run(string[] args)
    {
        string dir = args.Length > 0 ? args[0] : ".", err = "";
        var xls = new XlsManager();
        xls.create(Path.Combine(dir, "out.xlsx"), true, ref err, "Dati");
        xls.setCellValue("Dati", "A", 1, "testo");
        xls.setCellValue("Dati", "B", 1, 42);
        xls.setCellValue("Dati", "C", 1, 2.5);
        Console.WriteLine("A1={0} B1={1} C1={2}", xls.getCellValue("Dati", "A", 1), xls.getCellValue("Dati", "B", 1), xls.getCellValue("Dati", "C", 1));
        xls.close();
        if (File.Exists(Path.Combine(dir, "data.xml")))
        {
            var xm = new XmlManager();
            Console.WriteLine("data.xml valid: " + xm.ValidateXml(Path.Combine(dir, "data.xml"), false, Path.GetFullPath(Path.Combine(dir, "data.xsd"))) + " " + xm.ErrorMessage);
        }
        if (File.Exists(Path.Combine(dir, "texts.msg")))
        {
            var loc = new XmlLocalizer(Path.GetFullPath(Path.Combine(dir, "texts.msg"))) { LanguageId = "E" };
            Console.WriteLine("msg 1: " + loc.GetMsg(1));
        }
    }
}
