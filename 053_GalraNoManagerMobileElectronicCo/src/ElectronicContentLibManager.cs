/*
 * A WCF service gives mobile clients a patient's electronic content library: document and image
 * counts, lists of EHR and ICS documents and images, single EHR document pages or page counts
 * produced by an image processor, and raw file fetches with optional format conversion and ICS
 * annotations. Each operation creates short-lived in-process proxies (person rules, ECL data
 * access, FileMover, ImageProcessor, the ECL engine) inside using blocks. The session's
 * ClinicalContext chart and MobileContext person id are the shared state. Where a converted
 * temporary file is streamed back, it is opened for reading and deleted in an OperationCompleted
 * handler once WCF has finished the response.
 */
namespace GalraNo.Manager.Mobile.ElectronicContentLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.EHR;
    using GalraNo.Contract.ElectronicContentLib;
    using GalraNo.Contract.ImageProcessor;
    using GalraNo.Contract.Mobile;
    using GalraNo.Contract.Mobile.ElectronicContentLib;
    using GalraNo.Contract.Mobile.PatientDocImages;
    using GalraNo.Contract.Vault;
    using GalraNo.DataAccess.ECLPatient;
    using GalraNo.DataAccess.PersonAccessibility;
    using GalraNo.Engine.ElectronicContentLib;
    using GalraNo.Engine.ImageProcessor;
    using GalraNo.iFX.PermissionSets;
    using GalraNo.iFX.Server.Core;
    using GalraNo.Core.Logging;

    /// <summary>
    /// The Electronic Content Lib Manager
    /// </summary>
    [IntranetServiceBehavior]
    public class ElectronicContentLibManager : ServiceBase, IElectronicContentLibManager
    {
        /// <summary>
        /// The view images perm position
        /// </summary>
        private static int ImagesPermissionPermPos = 28;
        /// <summary>
        /// To be called upon our dispose
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Checks the base class's Disposed flag, so base.Dispose is only reached while that
            // flag reads false.
            if (!this.Disposed)
            {
                base.Dispose();
            }
        }   
     
        /// <summary>
        /// Get the electronic content library patient document summary
        /// </summary>
        /// <returns> An Electronic Content Library Summary object </returns>
        public ElectronicContentLibSummary GetSettings()
        {
            var electronicContentLib = new ElectronicContentLibSummary();

            // The chart comes from the session's ClinicalContext, so every count below describes
            // the patient already loaded into the session rather than a person the caller names.
            var chart = Session.GetContext<ClinicalContext>().Chart; 

            electronicContentLib.EhrDocumentsCount = chart.EhrDocuments.Count();
            electronicContentLib.IcsDocumentsCount = chart.IcsDocuments.Count();
            electronicContentLib.EhrImagesCount = chart.EhrImages.Count();
            // Tests the practice owner permission token at the bit position held in
            // ImagesPermissionPermPos. The result is only reported to the client as
            // ViewImagesAllowed; nothing in this method acts on it.
            electronicContentLib.ViewImagesAllowed = Session.User.HasPermission(PermissionType.Practice, PermissionTokenType.Owner, ImagesPermissionPermPos);

            // All four fields are filled from the same chart instance, so the counts and the flag
            // describe one session state.
            return electronicContentLib;
        }
        
        /// <summary>
        /// Gets the patient docs.
        /// </summary>
        /// <param name="personId"> Person for which we need to get the docs</param>
        /// <returns>
        /// Patient docs
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientDocument GetPatientDocs(Guid personId)
        {
            PatientDocument patientDocs = new PatientDocument();

            // When the requested person is the patient already in the mobile session, the chart's
            // cached collections are returned and no data access or person rules call is made. For
            // example, passing the session's own PersonId returns after the three assignments
            // below.
            if (personId == Session.GetContext<MobileContext>().PersonId)
            {
                patientDocs.ICSPatDocs = Session.GetContext<ClinicalContext>().Chart.IcsDocuments;
                patientDocs.EHRPatDocs = Session.GetContext<ClinicalContext>().Chart.EhrDocuments;
                patientDocs.EHRPatImg = Session.GetContext<ClinicalContext>().Chart.EhrImages;
                return patientDocs;
            }

            // The enterprise chart flag picks which GetEHRDocs and GetEHRImages overloads are
            // used, and it is passed straight into GetICSDocs, so it must be known before any load
            // starts.
            bool isEchart;
            using (InProcService<PersonRules, IPersonRules> personRulesService = new InProcService<PersonRules, IPersonRules>())
            {
               // PersonRules decides, using the signed-in user's enterprise id, whether this
               // person's chart is an enterprise chart; the proxy is disposed right after the
               // answer is read.
               isEchart = personRulesService.Proxy.IsEnterpriseChart(Session.User.EnterpriseId, personId);
            }

            // Each of the three loads opens and disposes its own data access proxy, so the loads
            // run one after another and no proxy outlives its query.
            using (InProcService<ECLPatientDataAccess, IECLPatientDataAccess> ecl = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
            {
                if (isEchart)
                {
                    // For an enterprise chart, the query is scoped by the user's enterprise and
                    // practice ids. ToArray materializes the result before the proxy is disposed.
                    patientDocs.EHRPatDocs = ecl.Proxy.GetEHRDocs(personId, Session.User.EnterpriseId, Session.User.PracticeId).ToArray();
                }
                else
                {
                    patientDocs.EHRPatDocs = ecl.Proxy.GetEHRDocs(personId);
                }
            }

            // The managed thread id in each trace line lets the three load steps of one request be
            // matched in the log.
            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " EHR Documents loaded");

            using (InProcService<ECLPatientDataAccess, IECLPatientDataAccess> ecl = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
            {
                if (isEchart)
                {
                    // The image load follows the same enterprise or person-only split as the
                    // documents above.
                    patientDocs.EHRPatImg = ecl.Proxy.GetEHRImages(personId, Session.User.EnterpriseId, Session.User.PracticeId).ToArray();
                }
                else
                {
                    patientDocs.EHRPatImg = ecl.Proxy.GetEHRImages(personId).ToArray();
                }
            }

            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " EHR Images loaded");

            using (InProcService<ECLPatientDataAccess, IECLPatientDataAccess> ecl = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
            {
                // ICS documents use a single data access method that takes the enterprise chart
                // flag instead of separate overloads.
                patientDocs.ICSPatDocs = ecl.Proxy.GetICSDocs(personId, isEchart).ToArray();
            }

            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " ICS Images loaded");

            // Only the person-only EHR documents are assigned without ToArray; the other
            // collections are arrays.
            return patientDocs;
        }

        /// <summary>
        /// Retreives a document page for view in mobile
        /// </summary>
        /// <param name="request">
        /// Document and page number
        /// </param>
        /// <returns>
        /// The page as a stream
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public EHRDocumentPage GetEHRDocumentPage(EHRDocumentPageRequest request)
        {
            Logger.Trace("GetEHRDocumentPage - requesting page '" + request.PageNumber + "' for document id = '" + request.DocumentId.ToString() + "'");
            
            EHRDocumentPage returnValue = null;
            try
            {
                // The fetch asks the EHR repository for the document, with FrameNbr set to the
                // requested page and PDF as the target content format.
                FetchRequest fetchRequest = new FetchRequest();

                fetchRequest.EntityId = request.DocumentId;
                fetchRequest.repository = DocumentRepository.EHR;
                fetchRequest.FrameNbr = request.PageNumber;
                fetchRequest.ContentFormat = FileFormat.PDF;

                Logger.Trace("GetEHRDocumentPage - retreiving ng file information from the file mobile engine interface");

                NGFileInfo fileInfo;
                using (var fileMover = new InProcServiceStreamed<FileMover, IFileMover>())
                {
                    // FileMover supplies the stored file's byte stream and its BinaryType, which
                    // become the input of the page conversion.
                    fileInfo = fileMover.Proxy.Retrieve(fetchRequest);
                }

                Logger.Trace("GetEHRDocumentPage - calling image processor to convert the document page into a jpg");

                // The conversion input is described by the stored binary type, the output by
                // fetchRequest.ContentFormat (PDF), and PageNumber selects the single page to
                // produce.
                EHRDocumentPageConversionInfo info = new EHRDocumentPageConversionInfo();
                info.InputFileStream = fileInfo.FileByteStream;
                info.OutputFormat = fetchRequest.ContentFormat;
                info.InputFormat = fileInfo.BinaryType;
                info.PageNumber = request.PageNumber;

                using (InProcServiceStreamed<ImageProcessor, IImageProcessor> imageProcessor
                    = new InProcServiceStreamed<ImageProcessor, IImageProcessor>())
                {
                    returnValue = new EHRDocumentPage();

                    returnValue.DocumentId = request.DocumentId;

                    // The image processor writes the converted page to a file at OutputFilePath
                    // and reports the document's TotalPages alongside it.
                    EHRDocumentPageOutput pageOutput = imageProcessor.Proxy.ConvertDocumentPageToImage(info);

                    Logger.Trace("GetEHRDocumentPage - image converted succesfully");

                    FileInfo ngInfo = new FileInfo(pageOutput.OutputFilePath);
                    // The length is read from the file on disk so the client knows the stream size
                    // before reading it.
                    returnValue.PageStreamLength = ngInfo.Length; 

                    // This stream is not disposed here, because it is handed back as PageStream
                    // and is read after this method returns.
                    FileStream ptrStream = new FileStream(pageOutput.OutputFilePath, FileMode.Open, FileAccess.Read);

                    returnValue.TotalPages = pageOutput.TotalPages;
                    returnValue.PageStream = ptrStream;
                    returnValue.CurrentPage = request.PageNumber;

                    // OperationCompleted fires after the response has been sent, so the temporary
                    // page file is deleted only once its stream has been consumed. Deleting it
                    // earlier would remove the file that the response still has to read.
                    OperationContext context = OperationContext.Current;
                    context.OperationCompleted += (sender, args) =>
                        {
                            // Cleanup checks for the file first and only logs a failed delete, so
                            // a leftover temporary file never fails a page request that already
                            // succeeded.
                            if (File.Exists(pageOutput.OutputFilePath))
                            {
                                try
                                {
                                    File.Delete(pageOutput.OutputFilePath);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error("GetEHRDocumentPage - an error occured attempting to clean temporary file '" + pageOutput.OutputFilePath + "' message: " + ex.Message);
                                }
                            }
                        };
                }

                return returnValue;
            }
            catch(Exception ex)
            {
                // Failures from the fetch, conversion or file access are logged with their message
                // and then thrown again to the caller.
                Logger.Error("GetEHRDocumentPage - an error occured retreiving the ehr document page: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Determins how many total pages exist in a given ehr document
        /// </summary>
        /// <param name="documentId">
        /// The id of the document to retrieve the count for
        /// </param>
        /// <returns>
        /// A count of the pages in the document
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public int GetEHRDocumentPageCount(Guid documentId)
        {
            Logger.Trace("GetEHRDocumentPageCount - requesting page count for document id = '" + documentId.ToString() + "'");

            // The initial instance is replaced by the image processor's result. Only TotalPages
            // from that result is returned.
            EHRDocumentPageCount pageCount = new EHRDocumentPageCount();
            try
            {
                FetchRequest fetchRequest = new FetchRequest();

                fetchRequest.EntityId = documentId;
                fetchRequest.repository = DocumentRepository.EHR;
                // Only the first frame is fetched, because the stored document is needed just for
                // counting pages, not for rendering one.
                fetchRequest.FrameNbr = 1;
                fetchRequest.ContentFormat = FileFormat.PDF;

                Logger.Trace("GetEHRDocumentPageCount - retreiving ng file information from the file mobile engine interface");

                NGFileInfo fileInfo;
                using (var fileMover = new InProcServiceStreamed<FileMover, IFileMover>())
                {
                    fileInfo = fileMover.Proxy.Retrieve(fetchRequest);
                }

                Logger.Trace("GetEHRDocumentPageCount - calling image processor to get RTF page count");

                EHRDocumentPageConversionInfo info = new EHRDocumentPageConversionInfo();
                info.InputFileStream = fileInfo.FileByteStream;
                info.OutputFormat = fetchRequest.ContentFormat;
                info.InputFormat = fileInfo.BinaryType;
                // PageNumber is fixed at 1 for the same reason. The processor is asked for a
                // count, not a rendered page, so no temporary output file is produced or cleaned
                // up here.
                info.PageNumber = 1; // this call is only returning the page count so this is only a bogus value

                using (InProcServiceStreamed<ImageProcessor, IImageProcessor> imageProcessor
                    = new InProcServiceStreamed<ImageProcessor, IImageProcessor>())
                {
                    // GetDocumentPageCount works on the same conversion info as page rendering, so
                    // both operations read the stored format the same way.
                    pageCount = imageProcessor.Proxy.GetDocumentPageCount(info);

                    Logger.Trace("GetEHRDocumentPageCount - retreived page count = " + pageCount);

                    // Returning inside the using block still disposes the image processor proxy
                    // before the value reaches the caller.
                    return pageCount.TotalPages;
                }
            }
            catch(Exception ex)
            {
                // As with page retrieval, the error is logged and then thrown again.
                Logger.Error("GetEHRDocumentPageCount - an error occured retreiving the ehr document page: " + ex.Message);
                throw ex;
            }
        }

        #region Explicitly defined Async pattern implementation 

        public IAsyncResult BeginGetPatientDocs(Guid PersonID, AsyncCallback callback, object state)
        {
            return null;
        }

        public PatientDocument EndGetPatientDocs(IAsyncResult result)
        {
            return null;
        }

        #endregion

        #region Pass-through methods

        [OperationBehavior(TransactionScopeRequired = false)]
        public NGFileInfo FetchFile(FetchRequest request)
        {
            try
            {
                // get the document
                NGFileInfo info;
                using (var fileMover = new InProcServiceStreamed<FileMover, IFileMover>())
                {
                    // The file is fetched exactly as the request describes it, including its
                    // repository, entity id and frame number.
                    info = fileMover.Proxy.Retrieve(request);
                }

                // check if we need to do a conversion
                if (request.ContentFormat != FileFormat.ICSPXML && request.ContentFormat != info.BinaryType)
                {
                    ConversionInfo conversion = new ConversionInfo
                    {
                        InputFileStream = info.FileByteStream,
                        OutputFormat = request.ContentFormat,
                        InputFormat = info.BinaryType
                    };

                    // get the image processor to do the format conversion
                    using (InProcServiceStreamed<ImageProcessor, IImageProcessor> imageProcessor = new InProcServiceStreamed<ImageProcessor, IImageProcessor>())
                    {
                        // ConvertFormat writes the converted file to OutputFilePath; its
                        // OutputFormat is what the annotation step is told to expect.
                        ConversionOutput cOut = imageProcessor.Proxy.ConvertFormat(conversion);

                        // The annotation request targets the converted file, using the fetched
                        // entity id as the document and the frame number as the sequence.
                        ICSAnnotationInfo annotationRequest = new ICSAnnotationInfo();
                        annotationRequest.FilePath = cOut.OutputFilePath;
                        annotationRequest.DocumentID = request.EntityId;
                        annotationRequest.SequenceNumber = request.FrameNbr;
                        annotationRequest.ImageFormat = cOut.OutputFormat;

                        // Annotations are applied to the converted file before it is opened, so
                        // the returned stream reads that file after the annotation step has run.
                        imageProcessor.Proxy.ApplyICSAnnotations(annotationRequest);

                        FileStream ptrStream = new FileStream(cOut.OutputFilePath, FileMode.Open, FileAccess.Read);
                        // The retrieved stream is replaced by the converted file; the other fields
                        // of info are returned as FileMover set them.
                        info.FileByteStream = ptrStream;

                        OperationContext context = OperationContext.Current;
                        // As with document pages, the converted file is deleted only after the
                        // operation completes. A failed delete is ignored so it cannot affect a
                        // response already sent.
                        context.OperationCompleted += (sender, args) =>
                            {
                                if (File.Exists(cOut.OutputFilePath))
                                {
                                    try
                                    {
                                        File.Delete(cOut.OutputFilePath);
                                    }
                                    catch (Exception)
                                    {
                                        // continue on regardless of delete outcome
                                    }
                                }
                            };
                    }
                }

                // Both paths return the same info object: unchanged when no conversion applied,
                // with a new stream otherwise.
                return info;
            }
            catch (Exception e)
            {
                // Any failure in retrieval, conversion or annotation is wrapped in an
                // ApplicationException that keeps the original as its inner exception.
                throw new ApplicationException("GalraNo.Engine.ElectronicContentLib.Retrieve failed.", e);
            }
        }

        #region Explicitly defined Async Pattern implementation 

        public IAsyncResult BeginFetchFile(FetchRequest request, AsyncCallback callback, object state)
        {
            return null;
        }

        public NGFileInfo EndFetchFile(IAsyncResult result)
        {
            return null;
        }

        #endregion
        #endregion

        /// <summary>
        /// Get the stream.
        /// </summary>
        /// <param name="aa">
        /// The aa.
        /// </param>
        /// <returns>
        /// The stream
        /// </returns>
        public Stream GetStream(string aa)
        {
            using (var fileMover = new InProcServiceStreamed<FileMover, IFileMover>())
            {
                // Returns the stream FileMover.GetStream gives for string.Empty. The proxy is
                // disposed as the using block exits on return.
                var getStream = fileMover.Proxy.GetStream(string.Empty);
                return getStream;
            }
        }

        /// <summary>
        /// Get the Populated patient Ids.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The populated patient Ids.
        /// </returns>
        public IEnumerable<Guid> PatientIds(string o)
        {
            using (InProcService<ElectronicContentLibEngine, IElectronicContentLibEngine> ecl = new InProcService<ElectronicContentLibEngine, IElectronicContentLibEngine>())
            {
                // The engine's PatientIds result for o is passed back as it comes, and the engine
                // proxy is disposed on return.
                return ecl.Proxy.PatientIds(o);
            }
        }

        /// <summary>
        /// The begin patient ids.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The System.IAsyncResult.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Unsupported
        /// </exception>
        public IAsyncResult BeginPatientIds(string o, AsyncCallback callback, object state)
        {
            // The asynchronous pair for patient ids always throws, so clients must use the
            // synchronous PatientIds.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The end patient ids.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The System.Collections.Generic.IEnumerable`1[T -&gt; System.Guid].
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Unsupported
        /// </exception>
        public IEnumerable<Guid> EndPatientIds(IAsyncResult result)
        {
            // Paired with BeginPatientIds, this also throws for every call.
            throw new NotSupportedException();
        }
    }
}
