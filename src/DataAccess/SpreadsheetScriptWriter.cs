/*
 * Exports a script data model to a new single-sheet spreadsheet file using the Open XML SDK.
 * WriteData creates the package at the configured path, and InitWorkbook builds the workbook
 * skeleton: column widths, an empty sheet-data element, a header auto filter, the sheet entry and
 * a stylesheet. FillSheetData then writes one header row and one row per model row. Cells refer to
 * stylesheet formats by position: StyleIndex 1 is the header format and StyleIndex 2 the body
 * format. Changing the order of cellFormats in InitStyleSheet therefore changes how every cell
 * looks.
 */
using System;
using System.Linq;
using Crm4ScriptExtractor.Model;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Crm4ScriptExtractor.DataAccess
{
    internal class SpreadsheetScriptWriter
        : IScriptDataWriter
    {
        /// <summary>
        /// Target path given at construction; each WriteData call creates the package at this path
        /// again.
        /// </summary>
        private string _filename;

        public SpreadsheetScriptWriter(string filename)
        {
            _filename = filename;
        }

        public void WriteData(ScriptDataModel model)
        {
            ProcessWriteData(model);
        }

        private void ProcessWriteData(ScriptDataModel model)
        {
            // The using block disposes the package even if building or filling the sheet throws.
            using (var spreadsheetDocument =
                SpreadsheetDocument.Create(_filename, SpreadsheetDocumentType.Workbook))
            {
                // Must run first: FillSheetData takes the first worksheet part, and InitWorkbook
                // adds the only one.
                InitWorkbook(spreadsheetDocument);

                FillSheetData(model, spreadsheetDocument.WorkbookPart.WorksheetParts.First());

                spreadsheetDocument.WorkbookPart.Workbook.Save();
                spreadsheetDocument.Close();
            }
        }

        /// <summary>
        /// Builds the workbook part and one worksheet part, then links them through a Sheet entry
        /// that carries the worksheet part's relationship id.
        /// </summary>
        private void InitWorkbook(SpreadsheetDocument spreadsheetDocument)
        {
            var workbookPart = spreadsheetDocument.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();

            // Children are appended in schema order: Columns before SheetData, then AutoFilter
            // after it. Putting them in another order gives a worksheet that spreadsheet
            // applications may reject.
            worksheetPart.Worksheet.Append(this.CreateColumns());
            worksheetPart.Worksheet.Append(new SheetData());
            // Adds filter buttons to the six header cells of row 1, matching columns A through F
            // written by CreateHeaderRow.
            worksheetPart.Worksheet.Append(new AutoFilter() { Reference = "A1:F1" });

            var sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
            var sheet = new Sheet()
            {
                Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = "スクリプト一覧",
            };

            sheets.AppendChild(sheet);

            // The styles part supplies the formats that StyleIndex 1 and 2 on each cell point to.
            var stylePart = workbookPart.AddNewPart<WorkbookStylesPart>();
            InitStyleSheet(stylePart);
        }

        /// <summary>
        /// Each Column covers exactly one column (Min equals Max), so the six entries size columns
        /// A to F separately. The wide sixth column holds the script text.
        /// </summary>
        private Columns CreateColumns()
        {
            var columns = new Columns();

            columns.Append(new Column { Min = 1, Max = 1, Width = 22, CustomWidth = true });
            columns.Append(new Column { Min = 2, Max = 2, Width = 19, CustomWidth = true });
            columns.Append(new Column { Min = 3, Max = 3, Width = 17, CustomWidth = true });
            columns.Append(new Column { Min = 4, Max = 4, Width = 16, CustomWidth = true });
            columns.Append(new Column { Min = 5, Max = 5, Width = 14, CustomWidth = true });
            columns.Append(new Column { Min = 6, Max = 6, Width = 77, CustomWidth = true, BestFit = true });

            return columns;
        }

        /// <summary>
        /// Row numbers are 1-based. The header takes row 1 and data rows follow in model order, so
        /// a model with three rows fills rows 1 to 4.
        /// </summary>
        private void FillSheetData(ScriptDataModel model, WorksheetPart worksheetPart)
        {
            uint rowIndex = 1;

            var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

            sheetData.Append(this.CreateHeaderRow(model.Header, rowIndex));

            foreach (var rowData in model.Rows)
            {
                rowIndex++;

                sheetData.Append(this.CreateDataRow(rowData, rowIndex));
            }
        }

        /// <summary>
        /// Cell references are built as column letter plus row number, so row 1 gives A1 through
        /// F1. Spans "1:6" declares that the row uses columns 1 to 6.
        /// </summary>
        private Row CreateHeaderRow(RowHeaderModel rowHeaderModel, uint rowIndex)
        {
            var row = new Row
            {
                RowIndex = rowIndex,
                Spans = new ListValue<StringValue> { InnerText = "1:6" },
            };

            row.Append(this.CreateHeaderCell("A" + rowIndex, rowHeaderModel.EntityLogicalName));
            row.Append(this.CreateHeaderCell("B" + rowIndex, rowHeaderModel.EntityDisplayName));
            row.Append(this.CreateHeaderCell("C" + rowIndex, rowHeaderModel.AttributeLogicalName));
            row.Append(this.CreateHeaderCell("D" + rowIndex, rowHeaderModel.AttributeDisplayName));
            row.Append(this.CreateHeaderCell("E" + rowIndex, rowHeaderModel.Event));
            row.Append(this.CreateHeaderCell("F" + rowIndex, rowHeaderModel.Script));

            return row;
        }

        /// <summary>
        /// StyleIndex 1 selects the second entry of cellFormats: the smaller font, the solid fill
        /// and the thin border.
        /// </summary>
        private Cell CreateHeaderCell(string columnName, string text)
        {
            var cell = new Cell()
            {
                CellReference = columnName,
                StyleIndex = 1,
            };

            cell.CellValue = new CellValue(text);
            // Text is stored directly in each cell rather than in a shared string table, so no
            // SharedStringTablePart is needed.
            cell.DataType = new EnumValue<CellValues>(CellValues.String);

            return cell;
        }

        /// <summary>
        /// Same layout as the header row. The event column is written as the ToString text of
        /// EventType rather than a header string.
        /// </summary>
        private Row CreateDataRow(RowDataModel rowDataModel, uint rowIndex)
        {
            var row = new Row
            {
                RowIndex = rowIndex,
                Spans = new ListValue<StringValue> { InnerText = "1:6" },
            };

            row.Append(this.CreateDataCell("A" + rowIndex, rowDataModel.EntityLogicalName));
            row.Append(this.CreateDataCell("B" + rowIndex, rowDataModel.EntityDisplayName));
            row.Append(this.CreateDataCell("C" + rowIndex, rowDataModel.AttributeLogicalName));
            row.Append(this.CreateDataCell("D" + rowIndex, rowDataModel.AttributeDisplayName));
            row.Append(this.CreateDataCell("E" + rowIndex, rowDataModel.EventType.ToString()));
            row.Append(this.CreateDataCell("F" + rowIndex, rowDataModel.Script));

            return row;
        }

        /// <summary>
        /// StyleIndex 2 selects the third entry of cellFormats: the smaller font, no fill, a thin
        /// border, vertical centering and wrapped text, so multi-line scripts stay readable.
        /// </summary>
        private Cell CreateDataCell(string columnName, string text)
        {
            var cell = new Cell()
            {
                CellReference = columnName,
                StyleIndex = 2,
            };

            cell.CellValue = new CellValue(text);
            cell.DataType = new EnumValue<CellValues>(CellValues.String);

            return cell;
        }

        /// <summary>
        /// Builds a stylesheet whose lists are referenced by zero-based position. Each Count
        /// attribute is set to match the number of children appended, and the children are appended
        /// to the stylesheet in schema order.
        /// </summary>
        private void InitStyleSheet(WorkbookStylesPart part)
        {
            var stylesheet = new Stylesheet();

            // Font 0 is the default for unstyled cells. Font 1 is a smaller size, used by both
            // header and data cells.
            var fonts = new Fonts { Count = 2 };
            {
                var font = new Font();
                font.Append(new FontSize { Val = 11 });
                font.Append(new Color { Theme = 1 });
                font.Append(new FontName { Val = "Calibri" });
                font.Append(new FontFamilyNumbering { Val = 2 });
                font.Append(new FontScheme { Val = FontSchemeValues.Minor });
                fonts.Append(font);

                font = new Font();
                font.Append(new FontSize { Val = 9 });
                font.Append(new Color { Theme = 1 });
                font.Append(new FontName { Val = "Calibri" });
                font.Append(new FontFamilyNumbering { Val = 2 });
                font.Append(new FontScheme { Val = FontSchemeValues.Minor });
                fonts.Append(font);
            }

            // Fills 0 and 1 (None and Gray125) are the two entries spreadsheet applications
            // reserve at the start of the list. The custom solid fill is therefore index 2.
            var fills = new Fills { Count = 3 };
            {
                var fill = new Fill();
                fill.Append(new PatternFill { PatternType = PatternValues.None });
                fills.Append(fill);

                fill = new Fill();
                fill.Append(new PatternFill { PatternType = PatternValues.Gray125 });
                fills.Append(fill);

                fill = new Fill();

                var patternFill = new PatternFill { PatternType = PatternValues.Solid };
                {
                    patternFill.Append(new ForegroundColor { Rgb = new HexBinaryValue("FFFFFF00") });
                    patternFill.Append(new BackgroundColor { Indexed = 64 });
                }

                fill.Append(patternFill);
                fills.Append(fill);
            }

            // Border 0 has no lines and is the default. Border 1 draws thin lines on all four
            // sides.
            var borders = new Borders { Count = 2 };
            {
                var border = new Border();
                {
                    border.Append(new LeftBorder());
                    border.Append(new RightBorder());
                    border.Append(new TopBorder());
                    border.Append(new BottomBorder());
                    border.Append(new DiagonalBorder());
                }
                borders.Append(border);

                border = new Border();
                {
                    var leftBorder = new LeftBorder { Style = BorderStyleValues.Thin };
                    leftBorder.Append(new Color { Indexed = 64 });

                    var rightBorder = new RightBorder { Style = BorderStyleValues.Thin };
                    rightBorder.Append(new Color { Indexed = 64 });

                    var topBorder = new TopBorder { Style = BorderStyleValues.Thin };
                    topBorder.Append(new Color { Indexed = 64 });

                    var bottomBorder = new BottomBorder { Style = BorderStyleValues.Thin };
                    bottomBorder.Append(new Color { Indexed = 64 });

                    border.Append(leftBorder);
                    border.Append(rightBorder);
                    border.Append(topBorder);
                    border.Append(bottomBorder);
                    border.Append(new DiagonalBorder());
                }
                borders.Append(border);
            }

            // The single base format that each cell format refers to through FormatId 0.
            var cellStyleFormats = new CellStyleFormats { Count = 1 };
            {
                var cellFormat = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 0,
                    BorderId = 0,
                };

                cellStyleFormats.Append(cellFormat);
            }

            // Index 0 is the default, index 1 the header format and index 2 the data format.
            // Reordering these breaks the StyleIndex values set in CreateHeaderCell and
            // CreateDataCell.
            var cellFormats = new CellFormats { Count = 3 };
            {
                var cellFormat = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 0,
                    BorderId = 0,
                    FormatId = 0
                };

                // The Apply flags on the next two formats tell the application to use their font,
                // fill, border and alignment instead of the base format's.
                cellFormats.Append(cellFormat);

                cellFormat = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 1,
                    FillId = 2,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyFill = true,
                    ApplyBorder = true
                };

                cellFormats.Append(cellFormat);

                cellFormat = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 1,
                    FillId = 0,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyBorder = true,
                    ApplyAlignment = true
                };
                cellFormat.Append(new Alignment
                {
                    Vertical = VerticalAlignmentValues.Center,
                    WrapText = true
                });

                cellFormats.Append(cellFormat);
            }

            // The required Normal cell style, tied to the base format at index 0.
            var cellStyles = new CellStyles { Count = 1 };
            {
                var cellStyle = new CellStyle
                {
                    Name = "Normal",
                    FormatId = 0,
                    BuiltinId = 0
                };

                cellStyles.Append(cellStyle);
            }

            // Empty lists and default table and pivot style names, appended so the stylesheet has
            // these sections.
            var differentialFormats = new DifferentialFormats { Count = 0 };

            var tableStyles = new TableStyles
            {
                Count = 0,
                DefaultTableStyle = "TableStyleMedium9",
                DefaultPivotStyle = "PivotStyleLight16",
            };

            // Records one recently used custom color for the application's color picker. Cell
            // formatting does not depend on it.
            var colors = new Colors();
            {
                var mruColors = new MruColors();
                var color = new Color { Rgb = new HexBinaryValue("FF00FFFF") };
                mruColors.Append(color);

                colors.Append(mruColors);
            }

            stylesheet.Append(fonts);
            stylesheet.Append(fills);
            stylesheet.Append(borders);
            stylesheet.Append(cellStyleFormats);
            stylesheet.Append(cellFormats);
            stylesheet.Append(cellStyles);
            stylesheet.Append(differentialFormats);
            stylesheet.Append(tableStyles);
            stylesheet.Append(colors);

            // Assigning the stylesheet to the part is what causes it to be saved when the workbook
            // is saved.
            part.Stylesheet = stylesheet;
        }
    }
}
