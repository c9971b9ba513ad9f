/*
 * Checks the script extractor end to end against a customizations.xml copied beside the test
 * assembly. Two tests run the extraction and output services in-process on fresh temporary paths
 * and compare the written XLSX and CSV with expected rows. Two more start the built program as a
 * child process through dotnet and check its exit code and standard output. A theory checks which
 * writer is chosen for an output name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Crm4ScriptExtractor.DataAccess;
using Crm4ScriptExtractor.Service;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace Crm4ScriptExtractor.Tests
{
    public class ScriptExtractorTests
    {
        private static readonly string Input = Path.Combine(AppContext.BaseDirectory, "customizations.xml");

        /// <summary>
        /// A new GUID on each call gives every test its own path, and a path that is never written
        /// stays missing, which the missing-input test depends on.
        /// </summary>
        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        // Joins the two services as Program.Main does.
        private static void Extract(string output)
        {
            var model = new ExtractScriptService().ExtractScripts(Input);
            new ScriptDataOutputService().OutputData(model, output);
        }

        private static (int ExitCode, string Output) RunProgram(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Crm4ScriptExtractor.dll"));
            foreach (var arg in args) start.ArgumentList.Add(arg);
            using (var process = Process.Start(start))
            {
                // Standard output is read to the end before waiting, so the child never blocks on
                // a full pipe while this process waits for it to exit.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void XlsxOutputHasNamedSheetStyledHeaderAndOneRowPerScript()
        {
            var path = TempFile(".xlsx");
            Extract(path);

            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var workbookPart = document.WorkbookPart;
                // Single throws unless the workbook holds exactly one sheet.
                Assert.Equal("スクリプト一覧", workbookPart.Workbook.Descendants<Sheet>().Single().Name.Value);
                var rows = workbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().ToList();
                // One header row plus five script rows, the same five records the CSV test
                // expects.
                Assert.Equal(6, rows.Count);
                Assert.Equal(new[] { "エンティティ論理名", "エンティティ名", "属性論理名", "属性名", "イベント", "スクリプト" },
                    rows[0].Elements<Cell>().Select(cell => cell.CellValue.Text));
                // Every header cell must use style index 1.
                Assert.All(rows[0].Elements<Cell>(), cell => Assert.Equal(1u, cell.StyleIndex.Value));
                // Index 3 is the third script row, after the header, OnLoad and OnSave.
                Assert.Equal(new[] { "account", "取引先企業", "new_rank", "ランク", "OnChange", "rank();" },
                    rows[3].Elements<Cell>().Select(cell => cell.CellValue.Text));
            }
        }

        // Also checks the rules the rows rest on: only active, non-application handlers, event
        // names in any case, field names from the attributes (PhysicalName in any case) or else
        // the relationships, or else an empty display name, and document order.
        [Fact]
        public void CsvOutputHasHeadingsAndOneQuotedRecordPerScript()
        {
            var path = TempFile(".csv");
            Extract(path);

            // The OnSave record shows a doubled quote and a line break kept inside one quoted
            // field. The empty last line makes the text end with a newline after the final record.
            var expected = """
                "エンティティ論理名","エンティティ名","属性論理名","属性名","イベント","スクリプト"
                "account","取引先企業","-","-","OnLoad","init();"
                "account","取引先企業","-","-","OnSave","check(a, ""b"");
                save();"
                "account","取引先企業","new_rank","ランク","OnChange","rank();"
                "account","取引先企業","parentaccountid","親取引先企業","OnChange","parent();"
                "account","取引先企業","new_note","","OnChange","note();"

                """;
            // Line endings are normalised so the comparison does not depend on the newline the
            // writer emits.
            Assert.Equal(expected.Replace("\r\n", "\n"), File.ReadAllText(path, Encoding.UTF8).Replace("\r\n", "\n"));
        }

        [Fact]
        public void WrongArgumentCountExits1AndMissingInputExits2()
        {
            // One argument instead of two must give exit code 1 and print text containing 使用例.
            var wrongCount = RunProgram(Input);
            Assert.Equal(1, wrongCount.ExitCode);
            Assert.Contains("使用例", wrongCount.Output);

            var missing = TempFile(".xml");
            // Two arguments with an absent input file must give exit code 2, and the output must
            // name that file.
            var missingInput = RunProgram(missing, TempFile(".csv"));
            Assert.Equal(2, missingInput.ExitCode);
            Assert.Contains(missing, missingInput.Output);
        }

        [Fact]
        public void MalformedInputPrintsErrorOccurredAndTheMessage()
        {
            var path = TempFile(".xml");
            File.WriteAllText(path, "<ImportExportXml><Entities>");
            // The parser's exact message is captured in-process so it can be matched in the
            // program's output.
            var message = Assert.Throws<XmlException>(() => new ExtractScriptService().ExtractScripts(path)).Message;

            var output = RunProgram(path, TempFile(".csv")).Output;

            Assert.Contains("Error occurred" + Environment.NewLine + message, output);
        }

        [Theory]
        [InlineData("result.XLSX", typeof(SpreadsheetScriptWriter))]
        [InlineData("result", typeof(CSVScriptWriter))]
        public void WriterFollowsTheExtension(string filename, Type writerType)
        {
            // The first case shows the extension is matched without regard to case, and a name
            // with no extension selects the CSV writer.
            Assert.IsType(writerType, ScriptDataWriterFactory.CreateFileWriter(filename));
        }
    }
}
