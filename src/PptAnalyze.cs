/*
 * Opens a PowerPoint presentation through Office automation and fills the inherited counters and
 * lists. It collects the slide count, picture and shape counts, shape texts with their slide
 * numbers, properties and slide size. Execute calls Init, OpenFileInfo, Open and Analyze in order
 * and always ends with Close. Analyze hands each slide's top-level shapes to AnalyzeShape, which
 * descends into groups.
 */
using System;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.Runtime.InteropServices;

namespace WindowsFormsApplication1
{
    public class PptAnalyze : FileAnalyze
    {
        private PowerPoint.Application oPP;
        private PowerPoint.Presentations oPRS;
        private PowerPoint.Presentation oPR;

        public override void Execute(string path)
        {
            try
            {
                Init("PowerPoint");
                OpenFileInfo(path);
                Open(path);
                Analyze();
            }
            catch (Exception e)
            {
                Console.WriteLine("pptAnalyze excute error!");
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
            // PowerPoint cannot be hidden, so the presentation is opened read-only without a window.
            oPP = new PowerPoint.Application();
            oPRS = oPP.Presentations;
            oPR = oPRS.Open(path, Office.MsoTriState.msoTrue, Office.MsoTriState.msoFalse, Office.MsoTriState.msoFalse);
        }

        /*
         * 終了処理
         */
        public override void Close()
        {
            // Each field is checked for null because Close runs from finally even when Open
            // stopped early; the presentation is closed before its collection and the application
            // are released.
            if (oPR != null)
            {
                oPR.Close();
                Marshal.ReleaseComObject(oPR);
            }

            if (oPRS != null)
            {
                Marshal.ReleaseComObject(oPRS);
            }

            if (oPP != null)
            {
                oPP.Quit();
                Marshal.ReleaseComObject(oPP);
            }
        }

        /*
         * Analyze
         */
        public override void Analyze()
        {
            pageNum = oPR.Slides.Count;
            foreach (PowerPoint.Slide sld in oPR.Slides)
            {
                foreach (PowerPoint.Shape shp in sld.Shapes)
                {
                    // SlideIndex is the slide's position counted from 1, recorded with every text
                    // found on that slide.
                    AnalyzeShape(shp, sld.SlideIndex);
                }
            }

            SetDocumentProperties(oPR.BuiltInDocumentProperties);
            // Drops the ppSlideSize prefix, so ppSlideSizeA4Paper becomes A4Paper.
            printSize = oPR.PageSetup.SlideSize.ToString().Substring("ppSlideSize".Length);

            SetStrCount();
            SetStepCount();
        }

        /// <summary>
        /// Counts a shape on slide page, a group's members one by one.
        /// </summary>
        public void AnalyzeShape(PowerPoint.Shape shp, int page)
        {
            // A group adds nothing itself; only its members are counted, at any depth of nesting.
            if (shp.Type == Office.MsoShapeType.msoGroup)
            {
                foreach (PowerPoint.Shape member in shp.GroupItems)
                {
                    AnalyzeShape(member, page);
                }
                return;
            }
            if (shp.Type == Office.MsoShapeType.msoPicture)
            {
                imgNum++;
                return;
            }
            shapNum++;
            if (shp.HasTextFrame == Office.MsoTriState.msoTrue)
            {
                string shapText = regexSpace.Replace(shp.TextFrame.TextRange.Text, "");
                if (shapText != "")
                {
                    // shapTexts and shapPages grow together, so the same index gives a text and
                    // its slide; a text box inside a group on slide 3 adds its text here and 3
                    // below.
                    shapTexts.Add(shapText);
                    shapPages.Add(page);
                }
            }
        }
    }
}
