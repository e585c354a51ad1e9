using System;
using System.Linq;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;

using C = DocumentFormat.OpenXml.Drawing.Charts;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Spreadsheet;

using System.Data;

namespace ObneRex
{
    public class XlsManager
    {
        /// <summary>
        /// Nome XLSX
        /// </summary>
        private string m_xlsxName;

        /// <summary>
        /// SpreadSheetDocument XLSX
        /// </summary>
        private SpreadsheetDocument m_spreadsheetDocument;

        /// <summary>
        /// Holds the text of the last failure. It is set by failing calls and never cleared by
        /// later successful ones.
        /// </summary>
        public string ErrorMessage;
        public XlsManager()
        {
            ErrorMessage = "";
        }

        /// <summary>
        /// File già creato
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        public bool init(string fileName, ref string exception)
        {
            try
            {
                // The name is stored before opening because the opening reads it from the field.
                // It stays set even if the open fails.
                m_xlsxName = fileName;
                this.setSpreadsheetDocument(fileName); 
                return true;
            }
            catch (Exception e)
            {
                exception = e.Message;
                return false;
            }
        }

        public bool sheetExist(string sheetName)
        {
            try
            {
                if (string.IsNullOrEmpty(sheetName))
                {
                    return false;
                }

                // First throws when no sheet has this name. The catch below turns that into false.
                Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().First(sh => (string)sh.Name == sheetName.ToString());
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creazione del file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="overwrite"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        public bool create (string fileName, bool overwrite, ref string exception, string sheetName)
        {
            bool bOk = true;

            // Check File
            if (System.IO.File.Exists(fileName) & overwrite)
            {
                bOk = true;  //Sovrascrittura del file
            }
            else if (System.IO.File.Exists(fileName) && !overwrite)
            {
                bOk = false;
            }
            else
                bOk = true; // File non trovato, verrà creato

            // Create Document
            try
            {
                if (bOk)
                {
                    // Create a spreadsheet document by supplying the filepath.
                     // By default, AutoSave = true, Editable = true, and Type = xlsx.
                    SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook);

                    // The document is stored before its parts are added, so later writes and close
                    // act on this same instance.
                    this.m_spreadsheetDocument = spreadsheetDocument;

                    // Add a WorkbookPart to the document.
                    WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();
                    workbookpart.Workbook = new Workbook();

                    // Add a WorksheetPart to the WorkbookPart.
                    WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
                    worksheetPart.Worksheet = new Worksheet(new SheetData());

                    // Add Sheets to the Workbook.
                    Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

                    // Append a new worksheet and associate it with the workbook.
                    Sheet sheet = new Sheet()
                    {
                        Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                        SheetId = 1,
                        Name = sheetName
                    };

                    sheets.Append(sheet);

                    return true;
                }
                else
                {
                    // Reached only when the file exists and overwrite is false.
                    ErrorMessage = "File " + fileName + " già esistente!";
                    exception = ErrorMessage;
                    return false;
                }

            }
            catch (Exception ecc)
            {
                exception = ecc.Message;
                return false;
            }
        }

        /// <summary>
        /// Opens m_xlsxName for reading and writing, not the argument. Callers must set the name
        /// first.
        /// </summary>
        public void setSpreadsheetDocument(string fileName)
        {
            this.m_spreadsheetDocument = SpreadsheetDocument.Open(m_xlsxName, true);
        }

        /// <summary>
        /// Chiusura del file
        /// </summary>
        public void close()
        {
            // Calling close again does nothing, because the field is set to null after disposing.
            if (this.m_spreadsheetDocument != null)
            {
                this.m_spreadsheetDocument.Dispose();
                this.m_spreadsheetDocument = null;
            }
        }

        /// <summary>
        /// Scrittura di una cella in formato testuale
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="colName"></param>
        /// <param name="rowName"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool setCellValue(string sheetName, string colName, UInt32 rowName, string text)
        {
            SharedStringTablePart shareStringPart;

            // Io metto Stringa 
            if (m_spreadsheetDocument.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
            {
                shareStringPart = m_spreadsheetDocument.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
            }
            else
            {
                shareStringPart = m_spreadsheetDocument.WorkbookPart.AddNewPart<SharedStringTablePart>();
            }


            // Inserimento del testo
            int index = InsertSharedStringItem(text, shareStringPart);

            Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(sh => (string)sh.Name == sheetName);

            // This check uses the same name match as the lookup above, so theSheet is not null
            // once it passes.
            if (!this.sheetExist(sheetName))
            {
                ErrorMessage = "Foglio " + sheetName + " non trovato!";
                return false;
            }

            WorksheetPart worksheetPart = (WorksheetPart)m_spreadsheetDocument.WorkbookPart.GetPartById(theSheet.Id);

            Cell cell = InsertCellInWorksheet(colName, rowName, worksheetPart);
            // The cell holds the table index, not the text. The SharedString type tells readers to
            // resolve it.
            cell.CellValue = new CellValue(index.ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);

            // Save the worksheet.
            worksheetPart.Worksheet.Save();

            return true;
        }

        /// <summary>
        /// Scrittura intero
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="colName"></param>
        /// <param name="rowName"></param>
        /// <param name="iValue"></param>
        /// <returns></returns>
        public bool setCellValue(string sheetName, string colName, UInt32 rowName, int iValue)
        {
            Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(sh => (string)sh.Name == sheetName);

            if (!this.sheetExist(sheetName))
            {
                ErrorMessage = "Foglio " + sheetName + " non trovato!";
                return false;
            }

            WorksheetPart worksheetPart = (WorksheetPart)m_spreadsheetDocument.WorkbookPart.GetPartById(theSheet.Id);

            Cell cell = InsertCellInWorksheet(colName, rowName, worksheetPart);

            // Number type with the integer text in the current culture.
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            cell.CellValue = new CellValue(iValue.ToString());

            // Save the worksheet.
            worksheetPart.Worksheet.Save();

            return true;
        }

        /// <summary>
        /// Scrittura di una cella in formato numerico
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="colName"></param>
        /// <param name="rowName"></param>
        /// <param name="rValue"></param>
        /// <returns></returns>
        public bool setCellValue(string sheetName, string colName, UInt32 rowName, double rValue)
        {
            Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(sh => (string)sh.Name == sheetName);

            if (!this.sheetExist(sheetName))
            {
                ErrorMessage = "Foglio " + sheetName + " non trovato!";
                return false;
            }

            WorksheetPart worksheetPart = (WorksheetPart)m_spreadsheetDocument.WorkbookPart.GetPartById(theSheet.Id);

            Cell cell = InsertCellInWorksheet(colName, rowName, worksheetPart);

            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            // Invariant culture keeps '.' as the decimal separator, so 3.5 is written as "3.5"
            // under any current culture.
            cell.CellValue = new CellValue(rValue.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Save the worksheet.
            worksheetPart.Worksheet.Save();

            return true;
        }

        /// <summary>
        /// Inserimento elemento in workbook
        /// </summary>
        /// <param name="text"></param>
        /// <param name="shareStringPart"></param>
        /// <returns></returns>
        private int InsertSharedStringItem(string text, SharedStringTablePart shareStringPart)
        {
            // If the part does not contain a SharedStringTable, create one.
            if (shareStringPart.SharedStringTable == null)
            {
                shareStringPart.SharedStringTable = new SharedStringTable();
            }

            int i = 0;

            // Iterate through all the items in the SharedStringTable. If the text already exists, return its index.
            foreach (SharedStringItem item in shareStringPart.SharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == text)
                {
                    return i;
                }

                i++;
            }

            // The text does not exist in the part. Create the SharedStringItem and return its index.
            shareStringPart.SharedStringTable.AppendChild(new SharedStringItem(new Text(text)));
            shareStringPart.SharedStringTable.Save();

            return i;
        }

        /// <summary>
        /// Inserimento di una cella nel sheet
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="rowIndex"></param>
        /// <param name="worksheetPart"></param>
        /// <returns></returns>
        private Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
        {
            Worksheet worksheet = worksheetPart.Worksheet;
            SheetData sheetData = worksheet.GetFirstChild<SheetData>();
            // The reference is the column letters followed by the row number, e.g. "B" and 5 give
            // "B5".
            string cellReference = columnName + rowIndex;

            // If the worksheet does not contain a row with the specified row index, insert one.
            Row row;
            if (sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() != 0)
            {
                row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).First();
            }
            else
            {
                row = new Row() { RowIndex = rowIndex };
                // A new row always goes after every existing row, whatever its index.
                sheetData.Append(row);
            }

            // If there is not a cell with the specified column name, insert one.
            if (row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex).Count() > 0)
            {
                return row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();
            }

            // Cells must be in sequential order according to CellReference. Determine where to insert the new cell.
            Cell refCell = null;
            foreach (Cell cell in row.Elements<Cell>())
            {
                // Only references of equal length are compared, so "AA5" is never weighed against
                // "B5". The comparison ignores case. Example: C5 in a row holding A5, B5, D5 goes
                // before D5.
                if (cell.CellReference.Value.Length == cellReference.Length)
                {
                    if (string.Compare(cell.CellReference.Value, cellReference, true) > 0)
                    {
                        refCell = cell;
                        break;
                    }
                }
            }

            Cell newCell = new Cell() { CellReference = cellReference };
            // A null refCell appends the cell at the end of the row.
            row.InsertBefore(newCell, refCell);

            // The worksheet is saved as soon as the cell is inserted, before the caller sets its
            // value.
            worksheet.Save();
            return newCell;
        }


        /// <summary>
        /// Lettura del contenuto di una cella
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="colName"></param>
        /// <param name="rowName"></param>
        /// <returns></returns>
        public string getCellValue(string sheetName, string colName, UInt32 rowName)
        {
            try
            {
                String value = null;

                // Find the sheet with the supplied name, and then use that 
                // Sheet object to retrieve a reference to the first worksheet.
                Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().
                  Where(sh => (string)sh.Name == sheetName).FirstOrDefault();

                // Return null if there is no sheet.
                if (theSheet == null)
                {
                    ErrorMessage = "Foglio " + sheetName + " non trovato!";
                    return null;
                }

                // Retrieve a reference to the worksheet part.
                WorksheetPart wsPart = (WorksheetPart)(m_spreadsheetDocument.WorkbookPart.GetPartById(theSheet.Id));

                // Use its Worksheet property to get a reference to the cell 
                // whose address matches the address you've supplied.
                Worksheet wsheet = wsPart.Worksheet;

                Cell readCell = GetCell(wsheet, colName, rowName);

                // A missing row or cell yields null rather than an empty string.
                if (readCell == null) return value;

                value = readCell.InnerText;

                // For shared-string cells the inner text is an index into the table. If it does
                // not parse as an integer, the raw text is returned.
                if (readCell.DataType != null && readCell.DataType.Value == CellValues.SharedString)
                {
                    int id = -1;

                    if (Int32.TryParse(readCell.InnerText, out id))
                    {
                        SharedStringItem item = GetSharedStringItemById(m_spreadsheetDocument.WorkbookPart, id);
                        if (item.Text != null)
                        {
                            //code to take the string value
                            value = item.Text.Text;
                        }
                        else if (item.InnerText != null)
                        {
                            value = item.InnerText;
                        }
                        else if (item.InnerXml != null)
                        {
                            value = item.InnerXml;
                        }
                    }
                }
                else if (readCell.DataType != null && readCell.DataType.Value == CellValues.Boolean)
                {
                    // Boolean cells store 0 or 1. Any value other than "0" reads as TRUE.
                    if (value == "0")
                        value = "FALSE";
                    else
                        value = "TRUE";
                }

                return value;
            }
            catch (Exception)
            {
                // Every failure while reading, not only a missing sheet, is reported with this
                // message and returns null.
                ErrorMessage = "Foglio " + sheetName + " non trovato!";
                return null;
            }
        }

        private SharedStringItem GetSharedStringItemById(WorkbookPart workbookPart, int id)
        {
            // ElementAt throws when id is past the end of the table. The exception reaches the
            // catch in getCellValue.
            return workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(id);
        }

        private Cell GetCell1(Worksheet worksheet, string columnName, uint rowIndex)
        {
            Row row = GetRow(worksheet, rowIndex);

            if (row == null)
                return null;

            String cellRef = columnName + rowIndex;

            return row.Elements<Cell>().
              Where(c => String.Compare(c.CellReference.Value, cellRef, true) == 0).First();
        }

        private Cell GetCell(Worksheet worksheet, string columnName, uint rowIndex)
        {
            Row row = GetRow(worksheet, rowIndex);

            if (row == null)
                return null;

            String cellRef = columnName + rowIndex;
            // The search covers the whole worksheet. The row lookup only decides whether to look
            // at all. The reference must match with exact case.
            return worksheet.Descendants<Cell>().
              Where(c => c.CellReference == cellRef).FirstOrDefault();
        }
        private Row GetRow(Worksheet worksheet, uint rowIndex)
        {
            try
            {
                // First throws when no row has this index. The catch turns that into null and
                // keeps the exception text in ErrorMessage.
                Row row = worksheet.GetFirstChild<SheetData>().Elements<Row>().
                  Where(r => r.RowIndex == rowIndex).First();
                return row;
            }
            catch (Exception ecc)
            {
                ErrorMessage = ecc.ToString() + " row = " + rowIndex.ToString();
                return null;
            }
        }

        public string dateConvert(string sData, string dataFormat = "yyyy-MM-dd")
        {
            if (sData != null && sData != "")
            {
                // sData must be a whole-number OLE date serial. Int32.Parse throws on a fraction
                // or non-numeric text. Example: "2" gives 1900-01-01.
                sData = DateTime.FromOADate(Int32.Parse(sData)).ToString(dataFormat);
                return sData;
            }
            return null;
        }

        public DateTime? dateConvertToDateTime(string sData)
        {
            if (!String.IsNullOrEmpty(sData))
            {
                // Parsing follows the current culture and throws on text it cannot read.
                return DateTime.Parse(sData);
            }
            return null;
        }

        /// <summary>
        /// Inserimento di un immagine nel path specificato, width & height in px
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sImagePath"></param>
        /// <returns></returns>
        public bool InsertImage(string sheetName, string x, long y, long? width, long? height, string sImagePath, spType spT = spType.xls, double resize = 100.00)
        {            
            // Column letters become a 1-based index, e.g. "B" gives 2. That is below 1000, so the
            // overload below treats it as a column.
            long _x = letterToNum(x);
            return InsertImage(sheetName, _x, y, width, height, sImagePath, spT, resize);
        }

        /// <summary>
        /// Inserimento di un immagine nel path specificato, width & height in px
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="x"></param> opzionale "InsertImage(int x, ..)" - la cella corrispondente all'intero in INT
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sImagePath"></param>
        /// <returns></returns>
        public bool InsertImage(string sheetName, long x, long y, long? width, long? height, string sImagePath, spType spT = spType.xls, double resize = 100.00)
        {
            Sheet theSheet = m_spreadsheetDocument.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(sh => (string)sh.Name == sheetName);

            if (theSheet == null)
            {
                ErrorMessage = "Foglio " + sheetName + " non trovato!";
                return false;
            }

            Worksheet worksheet = ((WorksheetPart)(m_spreadsheetDocument.WorkbookPart.GetPartById(theSheet.Id))).Worksheet;
            WorksheetPart wsp = worksheet.WorksheetPart;


            //verifico il formato dell'immagine da inglobare nel file xls
            PartTypeInfo pti;
            // The type comes from the text after the last dot, lowercased. With no dot, the whole
            // path is checked.
            string TipoImmagine = sImagePath.Substring(sImagePath.LastIndexOf('.') + 1).ToLower();

            //inserisco il tipo del riferimento all'immagine
            switch (TipoImmagine)
            {
                case "png":
                    pti = ImagePartType.Png;
                    break;
                case "jpg":
                case "jpeg":
                    pti = ImagePartType.Jpeg;
                    break;
                case "gif":
                    pti = ImagePartType.Gif;
                    break;
                default:
                    ErrorMessage = "Estensione non valida";
                    return false;
            }

            //trovo la parte di foglio che contiene il disegno
            DrawingsPart dp, worksheetDrawingPart;
            worksheetDrawingPart = wsp.DrawingsPart;

            //creo la parte di disegno nel file excel, se non esiste già
            ImagePart imgp;
            DW.WorksheetDrawing wsd;
            if (worksheetDrawingPart == null)
            {
                //istanzio tutto il necessario per la stampa della figura
                dp = wsp.AddNewPart<DrawingsPart>();
                imgp = dp.AddImagePart(pti, wsp.GetIdOfPart(dp));
                wsd = new DW.WorksheetDrawing();
            }
            else
            {
                dp = wsp.DrawingsPart;
                imgp = dp.AddImagePart(pti);

                //specifico che l'immagine fai parte di quel disegno
                dp.CreateRelationshipToPart(imgp);
                // An existing drawing is reused, so new anchors join the pictures already there.
                wsd = dp.WorksheetDrawing;
            }

            //carico l'immagine da disco a macchina
            using (FileStream fs = new FileStream(sImagePath, FileMode.Open))
            {
                imgp.FeedData(fs);
            }

            int imagenumber = dp.ImageParts.Count();

            // Only the first image in a drawing adds the worksheet's Drawing element. Later images
            // reuse that element and only add anchors to the existing WorksheetDrawing.
            if (imagenumber == 1)
            {
                //ho la riga e ci infilo le caratteristiche della figura
                var dra = new Drawing();
                dra.Id = dp.GetIdOfPart(imgp);
                worksheet.Append(dra);
            }


            // Define the reference of the image.
            var nvdp = new DW.NonVisualDrawingProperties
            {
                Id = (UInt32Value)(1024u + (UInt32)imagenumber),
                Name = "Picture " + imagenumber.ToString(),
                Description = ""
            };
            var picLocks = new A.PictureLocks
            {
                NoChangeAspect = true,
                NoChangeArrowheads = true
            };

            var nvpdp = new DW.NonVisualPictureDrawingProperties();
            nvpdp.PictureLocks = picLocks;

            var nvpp = new DW.NonVisualPictureProperties();
            nvpp.NonVisualDrawingProperties = nvdp;
            nvpp.NonVisualPictureDrawingProperties = nvpdp;

            var stretch = new A.Stretch();
            stretch.FillRectangle = new A.FillRectangle();

            var blipFill = new DW.BlipFill();
            var blip = new A.Blip();
            blip.Embed = dp.GetIdOfPart(imgp);
            blip.CompressionState = A.BlipCompressionValues.Print;
            blipFill.Blip = blip;
            blipFill.SourceRectangle = new A.SourceRectangle();
            blipFill.Append(stretch);

            // Define the size of the image on the worksheet


            var t2d = new A.Transform2D();
            var offset = new A.Offset();
            offset.X = 0;
            offset.Y = 0;
            t2d.Offset = offset;

            // The bitmap is opened only to read pixel size and resolution. It is disposed once the
            // extents are set.
            System.Drawing.Bitmap bm = new System.Drawing.Bitmap(sImagePath);
            var extents = new A.Extents();
            //SE WIDTH E HIGHT SONO SPECIFICATI
            extents.Cx = width.HasValue ? width.GetValueOrDefault() : bm.Width * (long)((float)914400 / (bm.HorizontalResolution > 0 ? bm.HorizontalResolution : 96));
            extents.Cy = height.HasValue ? height.GetValueOrDefault() : bm.Height * (long)((float)914400 / (bm.VerticalResolution > 0 ? bm.VerticalResolution : 96));
            // resize is a percentage applied after the size is chosen. For example, 50 turns
            // 1,905,000 into 952,500.
            extents.Cx = (Int64Value)(long)(extents.Cx * resize / 100.00);
            extents.Cy = (Int64Value)(long)(extents.Cy * resize / 100.00);
            bm.Dispose();

            t2d.Extents = extents;

            var shprop = new DW.ShapeProperties();
            shprop.BlackWhiteMode = A.BlackWhiteModeValues.Auto;
            shprop.Transform2D = t2d;

            var prstGeom = new A.PresetGeometry();
            prstGeom.Preset = A.ShapeTypeValues.Rectangle;
            prstGeom.AdjustValueList = new A.AdjustValueList();

            shprop.Append(prstGeom);
            shprop.Append(new A.NoFill());

            var pic = new DW.Picture();
            pic.NonVisualPictureProperties = nvpp;
            pic.BlipFill = blipFill;
            pic.ShapeProperties = shprop;

            var position = new DW.Position();

            // Zero or negative coordinates end the call with false. By this point the image part
            // has already been added and filled.
            if (x > 0 && y > 0)
            {
                // Values of x under 1000 are taken as 1-based column and row indices. Each index
                // adds a fixed cell size plus a small extra step. Example: x=3, y=4 gives X =
                // 2*609600 + 6000 = 1,225,200 and Y = 3*160000 + 9200 = 489,200. Only x decides
                // which branch applies.
                if (x < 1000)
                {
                    int colWidth = 609600;
                    int rowHeight = 160000;

                    if (spT == spType.calc) //LIBRE OFFICE CALC
                    {
                        position.X = (Int64Value)((x - 1) * colWidth + x * 2000);
                        position.Y = (Int64Value)((y - 1) * rowHeight + y * 2300);
                    }

                    // Specify the position of the image on the worksheet in column ext row coordinates. 
                    if (spT == spType.xls)
                    {
                        position.X = (Int64Value)((x - 1) * colWidth + x * 2000);
                        position.Y = (Int64Value)((y - 1) * rowHeight + y * 2300);
                    }
                }
                else
                {
                    // Values of x from 1000 up are taken as absolute EMU offsets, and y is used
                    // the same way.
                    position.X = x;
                    position.Y = y;
                }
            }
            else
            {
                ErrorMessage = "Posizione celle negative!";
                return false;
            }

            // Define the size of the image on the worksheet
            var ext = new DW.Extent();
            ext.Cx = extents.Cx;
            ext.Cy = extents.Cy;

            // Create an anchor point using the value in emu, and add the
            // graphic frame into the anchor.
            var anchor = new DW.AbsoluteAnchor();
            anchor.Position = position;
            anchor.Extent = ext;
            anchor.Append(pic);
            anchor.Append(new DW.ClientData());


            // Add the first position and image into the worksheetDrawing.
            wsd.Append(anchor);

            // Writes the drawing XML into the drawings part. Without this the new anchor is not
            // stored.
            wsd.Save(dp);

            return true;
        }

        /// <summary>
        /// Converte il testo in un valore
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        static int letterToNum(string columnName)
        {
            // An empty name is rejected as well as null.
            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException("columnName");

            columnName = columnName.ToUpperInvariant();

            int sum = 0;

            for (int i = 0; i < columnName.Length; i++)
            {
                // Bijective base 26 with no zero digit: "AB" gives 1*26 + 2 = 28.
                sum *= 26;
                sum += (columnName[i] - 'A' + 1);
            }

            return sum;
        }

        /// <summary>
        /// Tipo di File
        /// </summary>
        public enum spType
        {
            xls,
            calc
        }
    }
}
