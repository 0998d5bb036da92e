/*
 * Analyzes a workbook by driving a hidden Excel instance over COM. Open starts Excel and opens the
 * file read-only. Analyze walks every sheet through AnalyzeCell and then derives the character and
 * line totals. Close, run from Execute's finally, closes the workbook and quits Excel. Each
 * non-empty row of a sheet's used range becomes one cellTexts entry and each shape's text one
 * shapTexts entry, both tagged with a page number from the sheet's horizontal page breaks. COM
 * objects are released with Marshal.ReleaseComObject as each one is finished with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace WindowsFormsApplication1
{
    public class XlsAnalyze : FileAnalyze
    {

        private Excel.Application oXL;
        private Excel.Workbooks oWBS;
        private Excel._Workbook oWB;

        /// <summary>
        /// Close runs in finally so Excel is quit even when Open or Analyze fails; the exception is
        /// logged and replaced by a plain Exception.
        /// </summary>
        public override void Execute(string path)
        {
            try
            {
                Init("Excel");
                OpenFileInfo(path);
                Open(path);
                Analyze();
            }
            catch (Exception e)
            {
                Console.WriteLine("xlsAnalyze excute error!");
                Console.WriteLine("{0} Exception caught.", e);
                throw new Exception();
            }
            finally
            {
                Close();
            }
        }

        /*
         * Open
         */
        public override void Open(string path)
        {
            // Fields are assigned in application, collection, workbook order, and Close
            // null-checks each one, so a failure partway through Open still cleans up whatever was
            // created.
            oXL = new Excel.Application();
            oXL.ScreenUpdating = false;
            oXL.Visible = false;
            oXL.DisplayAlerts = false;
            oWBS = oXL.Workbooks;
            // The second and third arguments are UpdateLinks 0, so external links are not
            // refreshed, and ReadOnly true.
            oWB = oWBS.Open(path, 0, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /*
         * 終了処理
         */
        public override void Close()
        {
            // Releases in reverse creation order: the workbook, then the Workbooks collection,
            // then the application after Quit.
            if (oWB != null)
            {
                oWB.Close(Type.Missing, Type.Missing, Type.Missing);
                Marshal.ReleaseComObject(oWB);
            }

            if (oWBS != null)
            {
                oWBS.Close();
                Marshal.ReleaseComObject(oWBS);
            }

            if (oXL != null)
            {
                oXL.Quit();
                Marshal.ReleaseComObject(oXL);
            }
        }




        /*
         * Analyze
         */
        public override void Analyze()
        {
            // AnalyzeCell must run first, because the two setters then overwrite strNum and
            // stepNum from the lists it filled.
            AnalyzeCell();
            SetStrCount();
            SetStepCount();
        }




        /// <summary>
        /// Returns 1 plus the number of breaks at or before row, stopping at the first break beyond
        /// it, so l must be ascending. With breaks [41, 81], row 50 gives 2, row 41 gives 2, row
        /// 100 gives 3, and an empty list gives 1.
        /// </summary>
        public int getPageOfList(List<int> l, int row)
        {
            int counter = 1;

            foreach (int line in l)
            {
                if (row < line)
                {
                    return counter;
                }
                counter++;
            }
            return counter;
        }

        public string getCharactersText(Excel.TextFrame textFrame)
        {
            StringBuilder sb = new StringBuilder();
            
            Excel.Characters characters = textFrame.Characters(Type.Missing, Type.Missing);
            int charactersCnt = characters.Count;
            // Reads the text in 255-character chunks, rounding the count up; e.g. 600 characters
            // give 600/255 = 2 plus one for the remainder 90, so three reads start at positions 1,
            // 256 and 511.
            int loopCnt = charactersCnt / 255;
            loopCnt = (charactersCnt % 255 > 0) ? ++loopCnt : loopCnt;
            for (int i = 0; i < loopCnt; i++)
            {
                Excel.Characters character = textFrame.Characters(((i * 255) + 1), 255);
                sb.Append(character.Text);
                Marshal.ReleaseComObject(character);
            }
            Marshal.ReleaseComObject(characters);
            return sb.ToString();
        }

        public void unGroupShape(Excel.Shape shp)
        {
            // Recurses into the members first, so nested groups are dissolved from the inside out
            // before the outer group is ungrouped; the enum's name is compared as a string.
            if (shp.Type.ToString().Equals("msoGroup"))
            {
                Excel.GroupShapes shps = shp.GroupItems;
                for (int i = 1; i <= shps.Count; i++)
                {
                    Excel.Shape shp2 = shps.Item(i);
                    unGroupShape(shp2);
                    Marshal.ReleaseComObject(shp2);
                }
                shp.Ungroup();
            }
        }


        public void AnalyzeCell()
        {
            object[,] arr = null;
            // Starts at 1000 and advances by 1000 only for sheets that are not skipped, so the
            // thousands part of each stored page tells sheets apart.
            int page = 1000;

            string shapText = "";
            Excel.Sheets shts = oWB.Sheets;

            Dictionary<string, int> psDic = new Dictionary<string, int>();

            foreach (Excel.Worksheet sht in shts)
            {
                Excel.Shapes shps = sht.Shapes;
                Excel.Range range = sht.UsedRange;
                Excel.Range cell = range.Cells;

                int x = 0;
                int y = 0;

                // A single cell with a value gets a 2×2 array, so it is read at the same 1-based
                // index [1,1] that get_Value uses for multi-cell ranges. Several cells are read in
                // one call. A sheet with only shapes gets an empty array. An empty sheet with no
                // shapes is released and skipped.
                if (cell.Count == 1 && range.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault) != null)
                {
                    arr = new object[2, 2];
                    arr[1, 1] = range.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault);
                    x = 1;
                    y = 1;
                }
                else if (1 < cell.Count)
                {
                    arr = (object[,])range.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault);
                    x = arr.GetLength(0);
                    y = arr.GetLength(1);
                }
                else if (0 < shps.Count)
                {
                    arr = new object[0, 0];
                    x = 0;
                    y = 0;
                }
                else
                {
                    Marshal.ReleaseComObject(cell);
                    Marshal.ReleaseComObject(range);
                    Marshal.ReleaseComObject(shps);
                    Marshal.ReleaseComObject(sht);
                    continue;
                }

                //非表示シートに見せる
                if (sht.Visible.Equals(Excel.XlSheetVisibility.xlSheetHidden))
                {
                    // Excel cannot select a hidden sheet, and Select is called just below.
                    sht.Visible = Excel.XlSheetVisibility.xlSheetVisible;
                }


                //最終ページ表示 -----------------------------
                sht.Select(Type.Missing);
                // The view and the last-row selection are set before HPageBreaks and VPageBreaks
                // are read below. The cell indexer is relative to the used range, so cell[r.Count,
                // 1] is the first cell of its last row.
                oXL.ActiveWindow.View = Excel.XlWindowView.xlPageBreakPreview;
                if (0 < cell.Count)
                {
                    Excel.Range r = range.Rows;
                    Excel.Range r2 = (Excel.Range)cell[r.Count, 1];
                    r2.Select();
                    Marshal.ReleaseComObject(r2);
                    Marshal.ReleaseComObject(r);
                }
                //改ページ ---------------------------------

                pages.Clear();

                // pages receives the row of each horizontal break in collection order, which
                // getPageOfList assumes is ascending; null entries are skipped.
                Excel.HPageBreaks hpbs = sht.HPageBreaks;
                Excel.VPageBreaks vpbs = sht.VPageBreaks;
                int hcnt = hpbs.Count;
                for (int i = 1; i <= hcnt; i++)
                {
                    Excel.HPageBreak hpb = hpbs[i];
                    if (hpb != null)
                    {
                        Excel.Range loc = hpb.Location;
                        pages.Add(loc.Row);
                        Marshal.ReleaseComObject(loc);
                    }
                    Marshal.ReleaseComObject(hpb);
                }

                //印刷プレビュー ---------------------------------
                if (0 < arr.GetLength(0) || 0 < shps.Count)
                {
                    // Pages are counted as a grid of horizontal by vertical bands; e.g. 2
                    // horizontal and 1 vertical break give 3 × 2 = 6. psDic records each distinct
                    // paper size once.
                    pageNum += (hcnt + 1) * (vpbs.Count + 1);
                    sheetNum++;
                    Excel.PageSetup ps = sht.PageSetup;
                    if (!psDic.ContainsKey(ps.PaperSize.ToString()))
                    {
                        psDic.Add(ps.PaperSize.ToString(), 1);
                    }
                    Marshal.ReleaseComObject(ps);
                }

                //文章取得 ---------------------------------
                if (arr != null)
                {

                    // Excelのセル情報を配列に保存
                    for (int i = 1; i <= x; i++)
                    {
                        // Each row's non-null values are joined with all whitespace removed, so a
                        // row yields at most one entry. E.g. on the first sheet, a used range
                        // starting at row 3 with a break at row 41 puts i = 1 on page 1001.
                        string tex = "";
                        for (int j = 1; j <= y; j++)
                        {
                            if (arr[i, j] != null)
                            {
                                tex += regexSpace.Replace(arr[i, j].ToString(),"");
                            }
                        }
                        if (tex != "")
                        {
                            cellTexts.Add(tex);

                            // i counts from the first row of UsedRange; page breaks are sheet rows.
                            int p = getPageOfList(pages, range.Row + i - 1);
                            cellPages.Add(page + p);
                        }

                    }
                }

                // Ungrouping first lets the second loop see each group member as its own shape, so
                // members are counted and their text is read.
                foreach (Excel.Shape shp in shps)
                {
                    unGroupShape(shp);
                    Marshal.ReleaseComObject(shp);
                }

                // セルの模様もテキスト
                foreach (Excel.Shape shp in shps)
                {
                    Excel.TextFrame tmpTextFrame = null;
                    // Pictures count only toward imgNum, and any remaining groups are skipped.
                    // Every other shape counts toward shapNum, whether or not it has text.
                    if (shp.Type.ToString().Equals("msoPicture"))
                    {
                        imgNum++;
                        Marshal.ReleaseComObject(shp);
                        continue;
                    }
                    else if (shp.Type.ToString().Equals("msoGroup"))
                    {
                        Marshal.ReleaseComObject(shp);
                        continue;
                    }
                    else
                    {
                        shapNum++;
                    }

                    try
                    {
                        // Shapes without a usable text frame throw here, and the empty catch skips
                        // them after shapNum was already counted. The emptiness test is made
                        // before whitespace is removed, so a frame holding only spaces adds an
                        // empty entry.
                        tmpTextFrame = shp.TextFrame;
                        shapText = getCharactersText(tmpTextFrame);
                        if (shapText != "")
                        {
                            shapTexts.Add(regexSpace.Replace(shapText,""));
                            Excel.Range loc = shp.TopLeftCell;
                            // The shape's page comes from the row of the cell under its top-left
                            // corner.
                            shapPages.Add(page + getPageOfList(pages, loc.Row));
                            Marshal.ReleaseComObject(loc);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (tmpTextFrame != null)
                        {
                            Marshal.ReleaseComObject(tmpTextFrame);
                        }

                        Marshal.ReleaseComObject(shp);
                    }
                }

                //-------------------------------------------

                Marshal.ReleaseComObject(hpbs);
                Marshal.ReleaseComObject(vpbs);
                Marshal.ReleaseComObject(cell);
                Marshal.ReleaseComObject(range);
                Marshal.ReleaseComObject(shps);
                Marshal.ReleaseComObject(sht);

                page = page + 1000;

            }

            Marshal.ReleaseComObject(shts);

            foreach (string key in psDic.Keys)
            {
                string val = "";
                // The key is the paper-size enum name, and Substring(7) drops its first seven
                // characters, e.g. "xlPaperA4" becomes "A4". A key of seven or fewer characters
                // contributes an empty value, and distinct sizes are joined with tabs.
                if (7 < key.Length)
                {
                    val = key.Substring(7);
                }
                if (printSize == "")
                {
                    printSize = val;
                }
                else
                {
                    printSize = printSize + "\t" + val;
                }
            }
        }

    }
}
