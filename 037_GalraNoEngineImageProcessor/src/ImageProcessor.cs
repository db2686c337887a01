/*
 * Provides WCF service operations that check, split and convert document and image files.
 * ImageGear handles raster and PDF formats, Aspose.Words handles word-processing formats, and the
 * native HighEdit library turns HED files into RTF before Aspose loads them. The constructor sets
 * the ImageGear license and registers PDF and JPEG2000 filters, and VerifyImage and SplitImage
 * register them again for PDF input. ConvertFormat routes by input format to ConvertUsingAspose or
 * ConvertUsingIG, and each writes its result under a TempFiles folder in the application base
 * directory. The page-rendering and page-count operations copy the input stream to a temp file,
 * turn HED into RTF, and load the file with Aspose after FixPageSizes repairs negative page
 * setups.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ServiceModel;
using System.Collections.Generic;
using System.Text;

using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Core;
using GalraNo.Contract.ImageProcessor;
using GalraNo.Core;
using GalraNo.Core.Logging;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.JPEG2K;
using ImageGear.ART.Forms;
using ImageGear.Windows.Forms;
using ImageGear.ART;
using Aspose.Words;
using Aspose.Words.Saving;

namespace GalraNo.Engine.ImageProcessor
{
    /// <summary>
    /// Holds P/Invoke entry points into the native HighEdit DLL, with strings marshalled as ANSI.
    /// The private constructor keeps the class from being instantiated, so it serves only as a
    /// holder for these static externs.
    /// </summary>
    class HighEdit
    {
        /// <summary>
        /// Every HED conversion path in this class calls this with 1 before converting.
        /// ConvertUsingAspose calls it for every input format, not only HED.
        /// </summary>
        [DllImport("GalraNo.HighEdit.dll", CharSet = CharSet.Ansi)]
        public extern static bool NgHeInit(int index);

        [DllImport("GalraNo.HighEdit.dll", CharSet = CharSet.Ansi)]
        public extern static void NgHeShow(bool show);

        /// <summary>
        /// Takes source and destination paths. Callers treat a false return as failure, and the
        /// page methods also treat a missing destination file as failure.
        /// </summary>
        [DllImport("GalraNo.HighEdit.dll", CharSet = CharSet.Ansi)]
        public extern static bool NgHeConvertHedToRtf(string fileSrc, string fileDest);

        [DllImport("GalraNo.HighEdit.dll", CharSet = CharSet.Ansi)]
        public extern static bool NgHeLoadDoc(string printerName, string fileSrc);

        [DllImport("GalraNo.HighEdit.dll", CharSet = CharSet.Ansi)]
        public extern static bool NgHeConvertHedToPDF(string printerName, string fileSrc);

        private HighEdit()
        {
        }
    }

    /// <summary>
    /// The constructor runs SetIGLicense and then InitFormats, so the ImageGear license and format
    /// filters are in place before any operation on this instance runs.
    /// </summary>
    [InProcServiceBehavior]
    public class ImageProcessor : InProcServiceBase, IImageProcessor
    {
        

        /// <summary>
        /// Each call to ConvertUsingAspose or ConvertUsingIG replaces this field with a new object
        /// and returns that same object.
        /// </summary>
        ConversionOutput cOut;

        public ImageProcessor()
        {
            // Applies the ImageGear solution name, solution key and OEM key on every construction,
            // before any format filter is created or any file is loaded.
            SetIGLicense();
            InitFormats();
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public bool VerifyImage(string sourceFile)
        {
            // A missing file returns false instead of throwing; every other problem surfaces as an
            // exception from the load below.
            if (!File.Exists(sourceFile))
            {
                return false;
            }

            // For PDF input, InitFormats runs again so the PDF filter is inserted at the front of
            // the filter list and ImGearPDF is initialized. The ToUpper comparison makes the check
            // case-insensitive, so ".pdf" and ".Pdf" both match.
            if (Path.GetExtension(sourceFile).ToUpper() == ".PDF")
            {
                InitFormats();
            }

            bool validImage;
            try
            {
                // FileShare.Read lets other readers keep the file open while it is checked.
                using (FileStream fStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Run the LoadDocument and Detect methods to check if file is really an image.
                    ImGearFileFormats.LoadDocument(fStream, 0, -1);
                    // Detect runs on the stream as LoadDocument left it. validImage is set only
                    // when neither call throws, so for an existing file the method returns true or
                    // throws, never false.
                    ImGearFileFormats.Detect(fStream);
                    validImage = true;
                    fStream.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return validImage;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> SplitImage(string sourceFile, string destPath)
        {
            int pages = 0;
            ImGearDocument document;
            string sourceExtension = "";
            List<string> splitFileList;

            try
            {
                splitFileList = new List<string>();
                // The source extension is reused for every page file, even when non-PDF pages are
                // saved in TIFF format.
                sourceExtension = Path.GetExtension(sourceFile);
                string ss = Path.GetFileNameWithoutExtension(sourceFile);

                if (sourceExtension.ToUpper() == ".PDF")
                {
                    InitFormats();
                }

                document = new ImGearDocument();
                using (FileStream fStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // This replaces the ImGearDocument created on the line above. The arguments 0
                    // and -1 are the same ones VerifyImage passes.
                    document = ImGearFileFormats.LoadDocument(fStream, 0, -1);
                    fStream.Close();
                }

                pages = document.Pages.Count;

                // A single-page document is not copied: the list returns the original sourceFile
                // path, not a new file in destPath. A document with zero pages skips this branch
                // and the loop, so it returns an empty list.
                if (pages == 1)
                {
                    splitFileList.Add(sourceFile);
                    return splitFileList;
                }

                foreach (ImGearPage page in document.Pages)
                {
                    // Each page gets a new GUID-based name in destPath, so file names do not
                    // reflect the page index. Page order is kept only by the order of the returned
                    // list.
                    string outputFile = Path.Combine(destPath, Guid.NewGuid().ToString() + sourceExtension);
                    // FileMode.Create overwrites any file with the same name. FileShare.None
                    // blocks other access while the page is written.
                    using (FileStream fileStream = File.Open(outputFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        // PDF pages stay PDF; every other input format is written with the
                        // TIFF_None saving format.
                        if (sourceExtension.ToUpper() == ".PDF")
                        {
                            ImGearFileFormats.SavePage(page, fileStream, 1, ImGearSavingModes.FileSaving, ImGearSavingFormats.PDF);
                        }
                        else
                        { 
                            ImGearFileFormats.SavePage(page, fileStream, 1, ImGearSavingModes.FileSaving, ImGearSavingFormats.TIFF_None);
                        }
                        splitFileList.Add(outputFile);
                        
                    }
                }
                return splitFileList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public ConversionOutput ConvertFormat(ConversionInfo cInfo)
        {
            // Doc, DocX, Rtf and Hed go to Aspose and always come back as PDF, whatever
            // cInfo.OutputFormat says. Tiff and every other input go to ImageGear, which honours
            // OutputFormat but accepts only Pdf and JJ2000.
            switch (cInfo.InputFormat)
            {
                case FileFormat.Doc:
                case FileFormat.DocX:
                case FileFormat.Rtf:
                case FileFormat.Hed:
                    return ConvertUsingAspose(cInfo);
                case FileFormat.Tiff:                    
                default:
                    return ConvertUsingIG(cInfo);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public void ApplyICSAnnotations(ICSAnnotationInfo icsAnn)
        {
            // A null stream means no annotation blob matched the document and sequence number. In
            // that case the method returns without opening or changing the image file.
            Stream artStream = GetImageArt(icsAnn.DocumentID, icsAnn.SequenceNumber);
            
            if (artStream != null)
            {
                // The image page is always read at index 0, whatever SequenceNumber was used to
                // find the annotation.
                FileStream fStream = new FileStream(icsAnn.FilePath, FileMode.Open, FileAccess.Read);

                // Open image with blank ART content to display image
                ImGearPageView imageViewer = new ImGearPageView();
                imageViewer.Page = ImGearFileFormats.LoadPage(fStream, 0);
                fStream.Close();

                // The ART page comes from index 0 of the blob and is attached to the viewer's
                // display, so the marks sit over the loaded image page.
                ImGearARTForms artForm = new ImGearARTForms(imageViewer);
                artForm.Page = ImGearART.LoadPage(artStream, 0);
                imageViewer.Display.ARTPage = artForm.Page;
                
                // Burn in the ART and flatten the image
                ImGearPage tmppage = ImGearART.BurnIn(imageViewer.Page, artForm.Page, ImGearARTBurnInOptions.Visible, null);
                imageViewer.Page = tmppage;
                artForm.Page.RemoveMarks();
                imageViewer.Update();

                ImGearSaveOptions myOptions = new ImGearSaveOptions();
                // Uses the same filtered raster conversion mode as ConvertUsingIG.
                myOptions.ConversionMode = ImGearRasterConversionModes.Filtered;
                // FileMode.Create truncates the original file, so the flattened page replaces its
                // former contents at the same path.
                fStream = new FileStream(icsAnn.FilePath, FileMode.Create, FileAccess.Write);

                // save the images to it's format as selected by client
                switch (icsAnn.ImageFormat)
                {
                    // Doc, DocX, Rtf, Hed and Unknown throw ApplicationException. Tiff is saved as
                    // Group 4 TIFF, while Pdf, JJ2000 and NativeEncoder use the matching ImageGear
                    // saving formats.
                    case FileFormat.Doc:                        
                        throw (new ApplicationException("This format is not supported by ImageGear. Format requested: Doc"));                        
                    case FileFormat.DocX:                        
                        throw (new ApplicationException("This format is not supported by ImageGear. Format requested: DocX"));                        
                    case FileFormat.Rtf:                        
                        throw (new ApplicationException("This format is not supported by ImageGear. Format requested: Rtf"));                        
                    case FileFormat.Tiff:
                       ImGearFileFormats.SavePage(imageViewer.Page, fStream, 0, ImGearSavingModes.FileSaving, ImGearSavingFormats.TIFF_Group4, myOptions);
                       break;
                    case FileFormat.Hed:                        
                        throw (new ApplicationException("This format is not supported by ImageGear. Format requested: Hed"));
                    case FileFormat.Pdf:
                        ImGearFileFormats.SavePage(imageViewer.Page, fStream, 0, ImGearSavingModes.FileSaving, ImGearSavingFormats.PDF, myOptions);
                        break;
                    case FileFormat.JJ2000:
                        ImGearFileFormats.SavePage(imageViewer.Page, fStream, 0, ImGearSavingModes.FileSaving, ImGearSavingFormats.JJ2000, myOptions);
                        break;
                    case FileFormat.NativeEncoder:
                        ImGearFileFormats.SavePage(imageViewer.Page, fStream, 0, ImGearSavingModes.FileSaving, ImGearSavingFormats.NativeEncoder, myOptions);
                        break;
                    case FileFormat.Unknown:
                        throw (new ApplicationException("Unknown image format specified"));
                }
                
                artStream.Close();
                fStream.Close();
                fStream.Dispose();                
            }            
        }

        [OperationBehavior(TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public EHRDocumentPageOutput ConvertDocumentPageToImage(EHRDocumentPageConversionInfo convertInfo)
        {
            Logger.Trace("ConvertDocumentPageToImage using Aspose: Format = " + convertInfo.InputFormat.ToString());

            // The whole input stream is copied into a GUID-named file under TempFiles.
            string tempSource = CreateTempFile(convertInfo.InputFileStream);
            // CreateTempFile rethrows write failures, so this check covers only a file that is
            // absent after a copy that reported success.
            if (!File.Exists(tempSource))
            {
                Logger.Trace("The temp file " + tempSource + " is missing");
                throw new ApplicationException("The temp file " + tempSource + " is missing");
            }

            FileInfo fi = new FileInfo(tempSource);
            Logger.Trace("Temp file size: " + fi.Length );

            if (convertInfo.InputFormat == FileFormat.Hed)
            {
                //Convert to RTF first 
                Logger.Trace("Convert using Aspose: Highedit conversion file:" + tempSource);
                HighEdit.NgHeInit(1);
                // The RTF is written beside the temp file with ".RTF" appended, so
                // TempFiles\<guid> becomes TempFiles\<guid>.RTF.
                bool success = HighEdit.NgHeConvertHedToRtf(tempSource, tempSource + ".RTF");

                // Conversion counts as failed on a false return or when no RTF file appears.
                if (!success || !File.Exists(tempSource + ".RTF"))
                {
                    Logger.Trace("Failed to convert HED file " + tempSource + " to RTF");
                    if (File.Exists(tempSource + ".RTF"))
                    {
                        File.Delete(tempSource);
                    }

                    throw new ApplicationException("Failed to convert HED to RTF");
                }

                // The HED copy is removed, and from here tempSource points to the RTF that Aspose
                // loads below.
                File.Delete(tempSource);

                tempSource += ".RTF";
            }

            // The license file is expected in the application directory.
            Aspose.Words.License asl = new Aspose.Words.License();
            string licensePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aspose.Words.lic");
            
            // The Aspose license is applied on every call, before the document is built.
            asl.SetLicense(licensePath);

            LoadOptions loadOpts = new LoadOptions();
            // Auto lets Aspose detect the format from the content, which matters because the temp
            // file has no extension unless HED conversion added ".RTF".
            loadOpts.LoadFormat = LoadFormat.Auto;
            Aspose.Words.Document outDoc = new Aspose.Words.Document(tempSource, loadOpts);
            
            // Negative margins or page sizes are replaced before rendering, so layout and
            // PageCount are computed from valid dimensions.
            FixPageSizes(outDoc);
            // The JPEG goes beside the source, for example <guid>.jpg or <guid>.RTF.jpg. This
            // method deletes neither the JPEG nor the non-HED source copy.
            string outFileName = tempSource + ".jpg";

            EHRDocumentPageOutput outInfo = new EHRDocumentPageOutput();
            
            // PageIndex is zero-based while PageNumber is one-based: PageNumber 3 renders index 2.
            // PageCount 1 limits the output to that single page, at JPEG quality 95.
            ImageSaveOptions saveOptions = new ImageSaveOptions(SaveFormat.Jpeg) 
                                                { 
                                                    JpegQuality = 95, 
                                                    PageIndex = convertInfo.PageNumber - 1, 
                                                    PageCount = 1 
                                                };
                        
            outDoc.Save(outFileName, saveOptions);
            outInfo.OutputFilePath = outFileName;
            // TotalPages is the whole document's page count after layout, not the number of images
            // written, which is one.
            outInfo.TotalPages = outDoc.PageCount;

            return outInfo;
        }

        [OperationBehavior(TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public EHRDocumentPageCount GetDocumentPageCount(EHRDocumentPageConversionInfo convertInfo)
        {
            Logger.Trace("ConvertDocumentPageToImage using Aspose: Format = " + convertInfo.InputFormat.ToString());

            // Same copy and HED-to-RTF steps as ConvertDocumentPageToImage. Here, though, the temp
            // file is always removed before returning.
            string tempSource = CreateTempFile(convertInfo.InputFileStream);
            if (!File.Exists(tempSource))
            {
                Logger.Trace("The temp file " + tempSource + " is missing");
                throw new ApplicationException("The temp file " + tempSource + " is missing");
            }

            FileInfo fi = new FileInfo(tempSource);
            Logger.Trace("Temp file size: " + fi.Length);

            if (convertInfo.InputFormat == FileFormat.Hed)
            {
                //Convert to RTF first 
                Logger.Trace("Convert using Aspose: Highedit conversion file:" + tempSource);
                HighEdit.NgHeInit(1);
                bool success = HighEdit.NgHeConvertHedToRtf(tempSource, tempSource + ".RTF");

                if (!success || !File.Exists(tempSource + ".RTF"))
                {
                    Logger.Trace("Failed to convert HED file " + tempSource + " to RTF");
                    if (File.Exists(tempSource + ".RTF"))
                    {
                        File.Delete(tempSource);
                    }

                    throw new ApplicationException("Failed to convert HED to RTF");
                }

                // The HED copy is deleted only if it is still present, so a missing file does not
                // raise an exception here.
                if (File.Exists(tempSource))
                {
                    File.Delete(tempSource);
                }
                
                tempSource += ".RTF";
            }
            
            EHRDocumentPageCount outInfo = new EHRDocumentPageCount();
            
            // The finally block removes whichever temp file is current, the raw copy or the .RTF,
            // even when licensing or loading throws. A delete failure is logged and swallowed, so
            // it does not replace the page count or the original exception.
            try
            {
                // The license file is expected in the application directory.
                Aspose.Words.License asl = new Aspose.Words.License();
                asl.SetLicense(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aspose.Words.lic"));

                LoadOptions loadOpts = new LoadOptions();
                loadOpts.LoadFormat = LoadFormat.Auto;
                Aspose.Words.Document outDoc = new Aspose.Words.Document(tempSource, loadOpts);

                FixPageSizes(outDoc);

                // The count comes from Aspose's layout after FixPageSizes, so it matches what
                // ConvertDocumentPageToImage reports for the same input.
                outInfo.TotalPages = outDoc.PageCount;
            }
            finally 
            { 
                try
                {
                    File.Delete(tempSource);
                }
                catch (Exception ex2)
                {
                    Logger.Error("GetDocumentPageCount - failed to remove temp file '" + tempSource + "' error: " + ex2.Message);
                }
            }

            return outInfo;
        }



        #region Private Methods

        /// <summary>
        /// Since this is a static method object fields and properties will not be initialized or set.
        ///   Calling the following methods once to set in the service host will guarantee all instances also contain has the license.
        /// </summary>
        private static void SetIGLicense()
        {            
            try
            {
                bool useAccusoftLicense = false;
                if (useAccusoftLicense)
                {
                    if (IntPtr.Size == 8)
                    {
                        // 64 bit
                        ImGearLicense.SetSolutionName("AccuSoft 3-41-16");
                    }
                    else
                    {
                        // 32 bit
                        ImGearLicense.SetSolutionName("AccuSoft 3-40-16");
                    }
                }
                else
                {
                    // Registers the solution name, the solution key and the OEM license key with
                    // ImageGear. The method is static, so it touches no instance state.
                    ImGearLicense.SetSolutionName("GalraNo");
                    ImGearLicense.SetSolutionKey(0x00000000, 0x00000000, 0x00000000, 0x00000000);
                    ImGearLicense.SetOEMLicenseKey("YOUR-OEM-LICENSE-KEY");
                }
            }            
            catch (Exception ex1)
            {
                throw ex1;
            }
        }

        /// <summary>
        /// Inserts each filter at index 0 of ImGearFileFormats.Filters, so later inserts land in
        /// front of earlier ones. After one run the order is MJ2, JPX, JP2, PDF, followed by the
        /// filters that were already present. Each factory receives the ImageGear folder beside the
        /// executing assembly, which is created first if it is absent.
        /// </summary>
        private void InitFormats()
        {
            // Add extra formats
            string licenseDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ImageGear");
            
            try
            {
                // Create the ImageGear directory in BaseDirectory if it doesn't exist
                if (!Directory.Exists(licenseDir))
                {
                    Directory.CreateDirectory(licenseDir);
                }

                // Initializes PDF Format Filter 
                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat(licenseDir));
                // PDF initialization follows creation of the PDF filter. The catch below repeats
                // it when ImageGear reports that the files already exist.
                ImGearPDF.Initialize(licenseDir);

                //JPEG2000 - Initiates all JP2, JPX and MJ2 Format Filter 
                ImGearFileFormats.Filters.Insert(0, ImGearJPEG2K.CreateJP2Format(licenseDir));
                ImGearFileFormats.Filters.Insert(0, ImGearJPEG2K.CreateJPXFormat(licenseDir));
                ImGearFileFormats.Filters.Insert(0, ImGearJPEG2K.CreateMJ2Format(licenseDir));
            }
            catch (ImGearException imgex)
            {
                // Throw all exceptions except ImGearError 14, which relates to the file already exists issue.
                // This exception comes from ImageGear when this is called more than once for the same app domain.
                // For example... IE Inspect refresh calls the conversion several times.
                if (imgex.ErrorCode == ImGearErrorCodes.FileAlreadyExists)
                {
                    // The files exist already, just need to initialize for PDF                    
                    ImGearPDF.Initialize(licenseDir);
                }
                else
                {
                    throw imgex;
                }
            }
        }

        private ConversionOutput ConvertUsingAspose(ConversionInfo cInfo)
        {
            Logger.Trace("Convert using Aspose: Format = " + cInfo.InputFormat.ToString());

            // initialize HighEdit
            HighEdit.NgHeInit(1);

            // create temporary file names
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");
            // Both TempFiles and PDFFonts are created under the application base directory if they
            // are absent.
            string sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFFonts");
            string tempSource = Path.Combine(tempPath, Guid.NewGuid().ToString());

            // Since we need to use a file to convert to PDF, create one w/the source stream
            // sourceStream, now contains a stream for the file
            try
            {
                // create temp directories if they don't exist
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                if (!Directory.Exists(sourcePath))
                {
                    Directory.CreateDirectory(sourcePath);
                }

                // CreateNew refuses to overwrite an existing file of the same name. Any failure
                // while creating directories or copying is rethrown as an IOException that carries
                // only the message.
                using (FileStream outFile =
                    new FileStream(tempSource, FileMode.CreateNew, FileAccess.Write))
                {
                    int bufSize = 4096;
                    byte[] buffer = new byte[bufSize];
                    while (true)
                    {
                        // Copies in 4096-byte chunks until Read returns 0. A stream already at its
                        // end produces an empty temp file.
                        int numBytes = cInfo.InputFileStream.Read(buffer, 0, bufSize);
                        if (numBytes == 0)
                        {
                            break;
                        }
                        outFile.Write(buffer, 0, numBytes);
                    }
                    outFile.Close();
                }
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message);
            }

            if (cInfo.InputFormat == FileFormat.Hed)
            {
                //Convert to RTF first 
                Logger.Trace("Convert using Aspose: Highedit conversion file:" + tempSource);
                // Only the return value is checked here. A false result raises
                // ApplicationException before the HED copy is deleted.
                bool success = HighEdit.NgHeConvertHedToRtf(tempSource, tempSource + ".RTF");

                if (!success)
                {
                    throw new ApplicationException("Failed to convert HED to RTF");
                }
                File.Delete(tempSource);

                tempSource += ".RTF";
            }

            Aspose.Words.License asl = new Aspose.Words.License();
            asl.SetLicense(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Aspose.Words.lic"));
            LoadOptions loadOpts = new LoadOptions();
            loadOpts.LoadFormat = LoadFormat.Auto;
            Aspose.Words.Document outDoc = new Aspose.Words.Document(tempSource, loadOpts);

            FixPageSizes(outDoc);

            // The PDF path is the source path with ".PDF" appended, for example <guid>.PDF, or
            // <guid>.RTF.PDF for HED input.
            FileStream outStream = new FileStream(tempSource + ".PDF", FileMode.Create);

            outDoc.Save(outStream, SaveFormat.Pdf);
            // This is the number of pages after conversion.
            int pages = outDoc.PageCount;

            // The intermediate source, the raw copy or the RTF, is deleted once the PDF has been
            // saved to its separate file.
            File.Delete(tempSource);
            tempSource += ".PDF";
            outStream.Close();
            outStream.Dispose();

            cOut = new ConversionOutput();
            cOut.OutputFormat = FileFormat.Pdf;
            // The returned path is the only reference to the PDF; nothing in this method deletes
            // it.
            cOut.OutputFilePath = tempSource;

            return cOut;
        }
        /// <summary>
        /// Checks each section on its own. If any of the four margins, the width or the height is
        /// negative, all six are reset to 18-point margins on a 612 by 792 point page. For example,
        /// a section with TopMargin -5 and otherwise valid values gets all six replaced, while
        /// sections whose values are all zero or positive are left unchanged.
        /// </summary>
        private void FixPageSizes(Aspose.Words.Document wordDoc)
        {
            foreach (Section s in wordDoc.Sections)
            {
                if (s.PageSetup.TopMargin < 0 ||
                    s.PageSetup.BottomMargin < 0 ||
                    s.PageSetup.LeftMargin < 0 ||
                    s.PageSetup.RightMargin < 0 ||
                    s.PageSetup.PageWidth < 0 ||
                    s.PageSetup.PageHeight < 0)
                {

                    s.PageSetup.TopMargin = 18.0;
                    s.PageSetup.BottomMargin = 18.0;
                    s.PageSetup.LeftMargin = 18.0;
                    s.PageSetup.RightMargin = 18.0;
                    s.PageSetup.PageHeight = 792.0;
                    s.PageSetup.PageWidth = 612.0;
                }
            }
        }

        /// <summary>
        /// Returns a GUID-named path under TempFiles holding a copy of the stream from its current
        /// position to its end. Deleting the file is left to the caller. Errors are logged with the
        /// target path and then rethrown.
        /// </summary>
        private string CreateTempFile(Stream fileStream)
        {
            // create temporary file names
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");
            string tempSource = Path.Combine(tempPath, Guid.NewGuid().ToString());

            try
            {
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                using (FileStream outFile = new FileStream(tempSource, FileMode.CreateNew, FileAccess.Write))
                {
                    int bufSize = 4096;
                    byte[] buffer = new byte[bufSize];
                    while (true)
                    {
                        // Reads until Read returns 0, so an empty stream yields an empty file.
                        int numBytes = fileStream.Read(buffer, 0, bufSize);
                        if (numBytes == 0)
                        {
                            break;
                        }
                        outFile.Write(buffer, 0, numBytes);
                    }
                    outFile.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CreateTempFile - failed to write temporary file '" + tempSource + "' for conversion, error:", ex.Message);
                throw ex;
            }

            return tempSource;
        }

        private ConversionOutput ConvertUsingIG(ConversionInfo cInfo)
        {
            ImGearDocument document;
            // Loads the pages from the input stream's current position using the same 0 and -1
            // arguments as the other loads.
            document = ImGearFileFormats.LoadDocument(cInfo.InputFileStream, 0, -1);

            ImGearSaveOptions options = new ImGearSaveOptions();
            options.ConversionMode = ImGearRasterConversionModes.Filtered;

            string outputFile;

            try
            {
                string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                // The output file is GUID-named with no extension; callers learn its format from
                // OutputFormat.
                outputFile = Path.Combine(tempPath, Guid.NewGuid().ToString());
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message);
            }

            try
            {
                FileStream fStream = new FileStream(outputFile, FileMode.CreateNew, FileAccess.Write);

                // Pdf is saved with PDF_Group4 and JJ2000 with JJ2000. Any other output format
                // throws after the output file has already been created.
                switch (cInfo.OutputFormat)
                {
                    case FileFormat.Pdf:
                        ImGearFileFormats.SaveDocument(document, fStream, 0, ImGearSavingModes.FileSaving,
                            ImGearSavingFormats.PDF_Group4, options);
                        break;
                    case FileFormat.JJ2000:
                        ImGearFileFormats.SaveDocument(document, fStream, 0, ImGearSavingModes.FileSaving,
                            ImGearSavingFormats.JJ2000, options);
                        break;
                    default:
                        throw new ApplicationException("Output file format not supported");
                }
                fStream.Close();
            }
            catch (Exception ex)
            {
                // Every failure in this block, including IO errors and the unsupported-format
                // exception, leaves as an ApplicationException carrying only the inner message.
                throw new ApplicationException(ex.Message);
            }

            cOut = new ConversionOutput();
            cOut.OutputFormat = cInfo.OutputFormat;
            cOut.OutputFilePath = outputFile;

            return cOut;
        }
        
        private MemoryStream GetImageArt(Guid documentID, int seqNum)
        {
            try
            {
                // Joins document, page and ics_annotation on document_id and page_id to select the
                // annotation blob for one page of one document.
                StringBuilder sqlCommand = new StringBuilder();

                sqlCommand.Append(" select ia.annotation_blob from document d, page p, ics_annotation ia");
                sqlCommand.Append(" where d.document_id = '{0}'");
                sqlCommand.Append(" and d.document_id = p.document_id");
                sqlCommand.Append(" and p.sequence_nbr = {1}");
                sqlCommand.Append(" and ia.page_id = p.page_id");
                sqlCommand.Append(" and ia.document_id = d.document_id");

                // documentID fills the quoted {0} placeholder and seqNum fills the unquoted {1}
                // placeholder.
                string sqlQuery = string.Format(sqlCommand.ToString(), documentID, seqNum);

                MemoryStream imgArtMStream = null;
                // Connection settings come from Settings. The client and the command are both
                // disposed by their using blocks.
                using (GalraNo.Data.DatabaseClient dbc = new GalraNo.Data.DatabaseClient(GalraNo.Core.InstanceMgr.ProcessInstance,
                        Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (GalraNo.Data.DBCommand dbCommand = dbc.CreateDBCommand(sqlQuery.ToString()))
                    {
                        // The scalar result is cast to a byte array. A null result gives a null
                        // stream, which ApplyICSAnnotations treats as no annotation.
                        byte[] imgArtBytes = (byte[])dbCommand.ExecuteScalar();
                        if (imgArtBytes == null)
                        {
                            imgArtMStream = null;
                        }
                        else
                        {
                            imgArtMStream = new MemoryStream(imgArtBytes);
                        }
                    }
                }
                return imgArtMStream;
            }
            catch (Exception ex)
            {
                // Any failure, including opening the connection or the cast, is wrapped with the
                // original as the inner exception.
                throw new ApplicationException("Error getting ICS Annotation blob from DB", ex);
            }
        }
        #endregion
    }
}
