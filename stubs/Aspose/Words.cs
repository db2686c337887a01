// Stand-in for Aspose.Words, a paid library that is not to be used here. It declares only the
// members that the image processor (037) and the phone-call document engine (040) call. The
// licence check stays in force: License.SetLicense refuses every licence, and the callers set the
// licence before anything else, so nothing past it is reachable; those members say so if called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Aspose.Words.Saving;

namespace Aspose.Words
{
    /// <summary>
    /// Refuses every licence file: this stand-in has no licence to give.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Throws for every licence name. Aspose.Words applies a valid licence file instead.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The Aspose.Words licence '" + licenseName + "' is refused: the Aspose.Words stand-in accepts no licence.");
        }
    }

    internal static class StandIn
    {
        internal static Exception Unlicensed()
        {
            return new NotSupportedException("Aspose.Words is not available: its licence check refuses every licence.");
        }
    }

    public enum LoadFormat
    {
        Auto
    }

    public enum SaveFormat
    {
        Doc,
        Pdf,
        Jpeg
    }

    public enum NodeType
    {
        Run,
        FieldStart,
        FieldSeparator,
        FieldEnd
    }

    public class LoadOptions
    {
        public LoadFormat LoadFormat { get; set; }
    }

    /// <summary>
    /// Every member of Document and of the classes below throws NotSupportedException, where
    /// Aspose.Words loads, reads, merges and saves documents.
    /// </summary>
    public class Document
    {
        public Document(string fileName, LoadOptions loadOptions)
        {
            throw StandIn.Unlicensed();
        }

        public int PageCount
        {
            get { throw StandIn.Unlicensed(); }
        }

        public IEnumerable<Section> Sections
        {
            get { throw StandIn.Unlicensed(); }
        }

        public MailMerge MailMerge
        {
            get { throw StandIn.Unlicensed(); }
        }

        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
        {
            throw StandIn.Unlicensed();
        }

        public void Save(string fileName, SaveOptions saveOptions)
        {
            throw StandIn.Unlicensed();
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            throw StandIn.Unlicensed();
        }
    }

    public class Section
    {
        public PageSetup PageSetup
        {
            get { throw StandIn.Unlicensed(); }
        }
    }

    public class PageSetup
    {
        public double TopMargin { get; set; }

        public double BottomMargin { get; set; }

        public double LeftMargin { get; set; }

        public double RightMargin { get; set; }

        public double PageWidth { get; set; }

        public double PageHeight { get; set; }
    }

    public class MailMerge
    {
        public IDictionary<string, string> MappedDataFields
        {
            get { throw StandIn.Unlicensed(); }
        }

        public string[] GetFieldNames()
        {
            throw StandIn.Unlicensed();
        }

        public void Execute(string[] fieldNames, object[] values)
        {
            throw StandIn.Unlicensed();
        }
    }

    public class Node
    {
        public NodeType NodeType
        {
            get { throw StandIn.Unlicensed(); }
        }

        public Node NextSibling
        {
            get { throw StandIn.Unlicensed(); }
        }
    }

    public class Run : Node
    {
        public string Text { get; set; }

        public string GetText()
        {
            throw StandIn.Unlicensed();
        }
    }

    public class NodeCollection : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            throw StandIn.Unlicensed();
        }
    }
}

namespace Aspose.Words.Saving
{
    public class SaveOptions
    {
    }

    public class ImageSaveOptions : SaveOptions
    {
        /// <summary>
        /// The save format is ignored here. Aspose.Words records it as the options' save format.
        /// </summary>
        public ImageSaveOptions(SaveFormat saveFormat)
        {
        }

        public int JpegQuality { get; set; }

        public int PageIndex { get; set; }

        public int PageCount { get; set; }
    }
}

namespace Aspose.Words.Fields
{
    public enum FieldType
    {
        FieldDate,
        FieldTime
    }

    public class FieldStart : Node
    {
        public FieldType FieldType
        {
            get { throw StandIn.Unlicensed(); }
        }
    }
}
