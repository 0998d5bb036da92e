/*
 * Checks the file analyzers the form uses: the type chosen for each extension, the counts and
 * texts each one gathers, the encoding detection, and how the form's drop handler shows results.
 * Most tests go through Run, which copies the form's order of calls (pick an analyzer, execute it,
 * then XML-serialize it), so a result that cannot be serialized fails the test. Inputs come from
 * generated temporary files or from sample Office files in the data folder beside the test
 * binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using WindowsFormsApplication1;
using Xunit;

public class AnalyzeTests
{
    private static readonly string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    /// <summary>
    /// What Form1.analyzeExe does with a path before it shows the fields.
    /// </summary>
    private static FileAnalyze Run(string path)
    {
        FileAnalyze analyze = FileAnalyze.factory(path);
        analyze.Execute(path);
        // The written XML is thrown away. Serializing only proves that the analyzer's runtime type
        // and its fields can be serialized, since XmlSerializer throws if they cannot.
        new XmlSerializer(analyze.GetType()).Serialize(new StringWriter(), analyze);
        return analyze;
    }

    private static string TempFile(string name, byte[] bytes)
    {
        // The GUID prefix keeps names unique across tests. The name argument ends the path, so it
        // sets the extension: "first.txt" becomes "<guid>first.txt".
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public void TextAndSourceFilesCountNonBlankLinesAndTheirCharacters()
    {
        string txt = TempFile(".txt", Encoding.GetEncoding(932).GetBytes("日本語の テキスト\r\n\r\n二行目\r\n"));
        FileAnalyze analyze = Run(txt);
        Assert.Equal("Text", analyze.filetype);
        Assert.Equal(new[] { "日本語のテキスト", "二行目" }, analyze.cellTexts);
        // Blank lines are skipped and spaces are dropped before counting. "日本語の テキスト" gives 8
        // characters, and "二行目" adds 3, for 11.
        Assert.Equal(2, analyze.stepNum);
        Assert.Equal(11, analyze.strNum);

        string cs = TempFile(".cs", Encoding.UTF8.GetBytes("class A\n{\n\n    int b; // ü\n}\n"));
        analyze = Run(cs);
        Assert.Equal("Text", analyze.filetype);
        Assert.Equal(4, analyze.stepNum);
        // "class A" counts 6 with its space removed, "{" counts 1, "    int b; // ü" counts 8 and
        // "}" counts 1. The empty line adds no step, so 4 steps are counted.
        Assert.Equal(6 + 1 + 8 + 1, analyze.strNum);
        Assert.Equal(new FileInfo(cs).Length.ToString(), analyze.filesize);
    }

    [Fact]
    public void DroppedFilesAreEachShownFromTheFormThread()
    {
        // The test host's own arguments each start an analysis too; none is a supported file.
        Form1 form = new Form1();
        BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
        // textBox1 and textBox1_DragDrop are private, so the test reaches them through reflection.
        TextBox box = (TextBox)typeof(Form1).GetField("textBox1", own).GetValue(form);
        List<string> shown = new List<string>();
        // InvokeRequired is true when TextChanged fires off the form's thread. Such updates are
        // tagged "worker: " so the assertion below can catch them.
        box.TextChanged += delegate { shown.Add((box.InvokeRequired ? "worker: " : "") + box.Text); };
        string first = TempFile("first.txt", Encoding.UTF8.GetBytes("a\n"));
        string second = TempFile("second.cs", Encoding.UTF8.GetBytes("b\n"));
        // The second file is dropped while the first is still being analysed.
        foreach (string path in new[] { first, second, TempFile(".pdf", new byte[1]) })
        {
            IDataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
            typeof(Form1).GetMethod("textBox1_DragDrop", own).Invoke(form, new object[] { box,
                new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }
        // The unsupported files' messages, sent first and quicker, are shown before the results.
        for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end && shown.Count(t => t.Contains("ファイルタイプ")) < 2;)
        {
            // The loop pumps the message queue so results marshalled back to the form thread get
            // applied. It stops once two texts carry the file-type label, one for each supported
            // file, or after 30 seconds.
            Application.DoEvents();
        }
        form.Dispose();
        Assert.DoesNotContain(shown, t => t.StartsWith("worker: "));
        // Each result must list both the full path and the bare file name, each after "= " and
        // ending with CRLF.
        Assert.Contains(shown, t => t.Contains("= " + first + "\r\n") && t.Contains("= " + Path.GetFileName(first) + "\r\n"));
        Assert.Contains(shown, t => t.Contains("= " + second + "\r\n") && t.Contains("= " + Path.GetFileName(second) + "\r\n"));
    }

    [Fact]
    public void MyEncodingTellsTheEncodingsApart()
    {
        string text = "日本語のテキスト、ひらがなとカタカナ。";
        // Keys are the code pages GetCode must return: Shift_JIS, EUC-JP, ISO-2022-JP, UTF-8
        // without BOM, and UTF-16 little- and big-endian. Only the two UTF-16 cases get a
        // byte-order mark, so the others have to be recognised from their content.
        var cases = new Dictionary<int, byte[]>
        {
            { 932, Encoding.GetEncoding(932).GetBytes(text) },
            { 51932, Encoding.GetEncoding(51932).GetBytes(text) },
            { 50220, Encoding.GetEncoding(50220).GetBytes(text) },
            { 65001, Encoding.UTF8.GetBytes(text) },
            { 1200, Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)).ToArray() },
            { 1201, Encoding.BigEndianUnicode.GetPreamble().Concat(Encoding.BigEndianUnicode.GetBytes(text)).ToArray() },
        };
        foreach (var c in cases)
        {
            Assert.Equal(c.Key, MyEncoding.GetCode(TempFile(".txt", c.Value)));
        }
    }

    [Fact]
    public void UnsupportedExtensionHasNoAnalyzer()
    {
        Assert.Null(FileAnalyze.factory("memo.pdf"));
        // The extension match ignores case, and .xlsx goes to XlsAnalyze.
        Assert.IsType<XlsAnalyze>(FileAnalyze.factory("BOOK.XLSX"));
    }

    [Fact]
    public void ExcelWorkbookIsMeasured()
    {
        FileAnalyze analyze = Run(Path.Combine(data, "sample.xlsx"));
        Assert.Equal("Excel", analyze.filetype);
        Assert.Equal(2, analyze.sheetNum);
        Assert.Equal(3, analyze.pageNum);
        Assert.Equal(8, analyze.stepNum);
        // The five cell texts hold 22 characters and the three shape texts hold 14, giving 36.
        // Steps are 5 cells plus 3 shapes, 8 in all.
        Assert.Equal(36, analyze.strNum);
        Assert.Equal(3, analyze.shapNum);
        Assert.Equal(1, analyze.imgNum);
        // Paper sizes are joined with a tab.
        Assert.Equal("A4\tLetter", analyze.printSize);
        Assert.Equal(new[] { "名前数量", "りんご3", "みかん12", "合計15", "隠しシート" }, analyze.cellTexts);
        Assert.Equal(new[] { "テキストボックス", "図形一", "図形二" }, analyze.shapTexts);
    }

    [Fact]
    public void ExcelPagesFollowRowBreaksAndSheets()
    {
        XlsAnalyze xls = new XlsAnalyze();
        List<int> breaks = new List<int> { 20, 40 };
        // The page is 1 plus the number of breaks at or below the row. Row 19 comes before both
        // breaks and gives 1, row 20 gives 2, row 40 gives 3, and no breaks always gives page 1.
        Assert.Equal(1, xls.getPageOfList(new List<int>(), 100));
        Assert.Equal(1, xls.getPageOfList(breaks, 19));
        Assert.Equal(2, xls.getPageOfList(breaks, 20));
        Assert.Equal(2, xls.getPageOfList(breaks, 39));
        Assert.Equal(3, xls.getPageOfList(breaks, 40));

        // The first sheet's values start at row 2 and break before row 4; the empty second sheet is
        // skipped, so the hidden third sheet, one cell at C3, takes the next thousand.
        FileAnalyze analyze = Run(Path.Combine(data, "sample.xlsx"));
        Assert.Equal(new[] { 1001, 1001, 1002, 1002, 2001 }, analyze.cellPages);
        Assert.Equal(new[] { 1002, 1001, 1001 }, analyze.shapPages);
    }

    [Fact]
    public void WordDocumentIsMeasured()
    {
        FileAnalyze analyze = Run(Path.Combine(data, "sample.docx"));
        Assert.Equal("Word", analyze.filetype);
        Assert.Equal(2, analyze.pageNum);
        Assert.Equal(new[] { "第一段落", "第二段落", "セル1", "セル2", "最後" }, analyze.cellTexts);
        Assert.Equal(new[] { "テキストボックス" }, analyze.shapTexts);
        Assert.Equal(6, analyze.stepNum);
        // The five cell texts hold 16 characters and the text box holds 8, giving 24.
        Assert.Equal(24, analyze.strNum);
        Assert.Equal(1, analyze.shapNum);
        Assert.Equal(2, analyze.imgNum);
        Assert.Equal(7, analyze.revisionNum);
        Assert.Equal("A4", analyze.printSize);
        Assert.Equal("15", analyze.editTime);
    }

    [Fact]
    public void PowerPointPresentationIsMeasured()
    {
        FileAnalyze analyze = Run(Path.Combine(data, "sample.pptx"));
        Assert.Equal("PowerPoint", analyze.filetype);
        Assert.Equal(2, analyze.pageNum);
        Assert.Equal(new[] { "タイトル", "本文です", "図形一", "図形二" }, analyze.shapTexts);
        Assert.Equal(new[] { 1, 2, 2, 2 }, analyze.shapPages);
        Assert.Equal(4, analyze.stepNum);
        // The four shape texts hold 4+4+3+3 = 14 characters, and each one counts as a step.
        Assert.Equal(14, analyze.strNum);
        Assert.Equal(5, analyze.shapNum);
        Assert.Equal(1, analyze.imgNum);
        Assert.Equal(3, analyze.revisionNum);
        Assert.Equal("OnScreen", analyze.printSize);
        Assert.Equal("20", analyze.editTime);
    }

    [Fact]
    public void OfficeFileThatCannotBeOpenedFailsWithABareException()
    {
        foreach (string ext in new[] { ".xls", ".doc", ".ppt" })
        {
            string path = TempFile(ext, Encoding.ASCII.GetBytes("not an Office file"));
            // xUnit's Throws needs the exact type, so the analyzers must throw System.Exception
            // itself and not a subclass.
            Assert.Throws<Exception>(() => FileAnalyze.factory(path).Execute(path));
        }
    }
}
