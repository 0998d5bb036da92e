// Stand-in for Office's shared library (Microsoft.Office.Core): the types that the Excel, Word and
// PowerPoint stand-ins share, read from Office Open XML packages with DocumentFormat.OpenXml.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace Microsoft.Office.Core
{
    public enum MsoShapeType { msoAutoShape = 1, msoGroup = 6, msoPicture = 13, msoTextBox = 17 }

    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }

    public class DocumentProperty
    {
        public object Value { get; internal set; }
    }

    /// <summary>
    /// The built-in properties the project reads: "Revision Number" from the core properties and
    /// "Total Editing Time" (minutes) from the extended ones.
    /// </summary>
    public class DocumentProperties
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal DocumentProperties(OpenXmlPackage package)
        {
            values["Revision Number"] = package.PackageProperties.Revision;
            string time = Drawing.Extended(package)?.TotalTime?.Text;
            values["Total Editing Time"] = time == null ? null : (object)int.Parse(time);
        }

        public DocumentProperty this[object Index]
        {
            get { return new DocumentProperty { Value = values[(string)Index] }; }
        }
    }

    /// <summary>
    /// An Office collection: Count, Item from 1, and enumeration over a copy, so that a caller may
    /// change the list (Excel's Ungroup) while it walks it.
    /// </summary>
    public abstract class OpenXmlCollection<T> : IEnumerable
    {
        internal readonly List<T> list;

        internal OpenXmlCollection(List<T> list)
        {
            this.list = list;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public T Item(object Index)
        {
            return list[(int)Index - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// DrawingML shapes, read alike for the three programs by their element names.
    /// </summary>
    internal static class Drawing
    {
        private static readonly string[] shapeNames = { "sp", "pic", "grpSp", "graphicFrame", "cxnSp", "wsp", "wgp" };

        internal static DocumentFormat.OpenXml.ExtendedProperties.Properties Extended(OpenXmlPackage package)
        {
            return package.GetPartsOfType<ExtendedFilePropertiesPart>().FirstOrDefault()?.Properties;
        }

        internal static bool IsShape(OpenXmlElement e)
        {
            return shapeNames.Contains(e.LocalName);
        }

        internal static MsoShapeType TypeOf(OpenXmlElement e)
        {
            if (e.LocalName == "pic")
            {
                return MsoShapeType.msoPicture;
            }
            if (e.LocalName == "grpSp" || e.LocalName == "wgp")
            {
                return MsoShapeType.msoGroup;
            }
            bool textBox = e.Descendants().Any(d => d.LocalName == "cNvSpPr"
                && d.GetAttributes().Any(a => a.LocalName == "txBox" && (a.Value == "1" || a.Value == "true")));
            return textBox ? MsoShapeType.msoTextBox : MsoShapeType.msoAutoShape;
        }

        /// <summary>
        /// The shape's paragraphs joined by separator, or null when it has no text body.
        /// </summary>
        internal static string TextOf(OpenXmlElement e, string separator)
        {
            OpenXmlElement body = e.Elements().FirstOrDefault(c => c.LocalName == "txBody" || c.LocalName == "txbx");
            if (body == null)
            {
                return null;
            }
            return string.Join(separator, body.Descendants().Where(d => d.LocalName == "p")
                .Select(p => string.Concat(p.Descendants().Where(t => t.LocalName == "t").Select(t => t.InnerText))));
        }
    }
}
