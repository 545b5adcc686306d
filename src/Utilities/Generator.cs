using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace PurchaseManager.Utilities
{
    public class Generator
    {
        #region Public Methods and Operators

        /// <summary>
        /// Loads template as <see cref="FixedDocument"/> or <see cref="FixedPage"/>
        /// </summary>
        /// <param name="templatePath">Fully qualified path to a XAML file that contains template</param>
        public static object LoadTemplate(string templatePath)
        {
            // Holds whichever root element the XAML declares, and callers cast it to FixedDocument
            // or FixedPage.
            object template;
            // We need full path to allow XAML parser to find all relative dependencies such as images
            string fullTemplatePath = Path.GetFullPath(templatePath);
            // XAML parser will need that directory to build full paths
            string workingDirectory = Path.GetDirectoryName(fullTemplatePath);


            using (FileStream stream = File.OpenRead(fullTemplatePath))
            {
                // This trick with directory set is needed to allow XAML parser locate all dependent XAMLs, Images, etc.
                ParserContext result = new ParserContext { BaseUri = new Uri(workingDirectory + "\\") };
                // The trailing backslash makes the directory itself the base. Without it,
                // "img.png" in C:\T would resolve to C:\img.png.
                template = XamlReader.Load(stream, result);
            }

            return template;
        }

        /// <summary>
        /// Injects data context into template and forces UI to update
        /// </summary>
        public static void InjectData(FixedDocument document, object dataSource)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the idle flush below
            // only waits for bindings when this runs on the thread that owns the document.
            document.DataContext = dataSource;

            // This is needed to make sure the UI was updated to display the correct content of just assigned DataContext
            Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
            currentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
        }

        /// <summary>
        /// Injects data context into template and forces UI to update
        /// </summary>
        public static void InjectData(FixedPage document, object dataSource)
        {
            document.DataContext = dataSource;

            // This is needed to make sure the UI was updated to display the correct content of just assigned DataContext
            Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
            currentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
        }

        public static void InjectData(FixedPage document, List<object> dataSources, List<string> dataSourceNames)
        {
            int count = 0;
            foreach (object obj in dataSources)
            {
                // dataSources and dataSourceNames pair by index, so names needs at least as many
                // entries. Each name must be an ObjectDataProvider resource reachable from the
                // page, or FindResource throws or the cast gives null.
                ObjectDataProvider objectDataProvider = document.FindResource(dataSourceNames[count++]) as ObjectDataProvider;
                objectDataProvider.ObjectInstance = obj;
            }

            // This is needed to make sure the UI was updated to display the correct content of just assigned DataContext
            Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
            currentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);

        }

        public static void ConvertToXps(FixedDocument fixedDoc, Stream outputStream)
        {
            Package package = Package.Open(outputStream, FileMode.Create);
            XpsDocument doc = new XpsDocument(package, CompressionOption.Normal);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);

            FixedDocumentSequence fixedDocSeq = new FixedDocumentSequence();

            DocumentReference docRef = new DocumentReference();
            docRef.BeginInit();
            docRef.SetDocument(fixedDoc);
            docRef.EndInit();

            ((IAddChild)fixedDocSeq).AddChild(docRef);

            writer.Write(fixedDocSeq.DocumentPaginator);
            // Closing doc before package flushes the XPS parts into the package first, and the
            // package is then written to outputStream.
            doc.Close();
            package.Close();
        }

        ///<summary>
        /// Takes a directory and rolls up all .xps files in that directory to a one returned file
        ///</summary>
        public static void Rollup(string newFile, string filesDirectory)
        {
            try
            {
                Package package = Package.Open(newFile, FileMode.Create);
                XpsDocument doc = new XpsDocument(package);
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);

                // Every file in the directory is opened as XPS regardless of extension, in the
                // order GetFiles returns, which doesn't promise any sort order.
                FixedDocumentSequence fixedDocSeq = new FixedDocumentSequence();

                //files inside directory
                DirectoryInfo dir = new DirectoryInfo(filesDirectory);

                //load each separate xps file and its fixedDocumentSequence
                foreach (FileInfo iFile in dir.GetFiles())
                {
                    //retrieves 1 xps file document
                    var iDoc = new XpsDocument(iFile.FullName, FileAccess.Read);

                    //original xpsdocument has 1 FixedDocumentSequence
                    FixedDocumentSequence docSeq = iDoc.GetFixedDocumentSequence();

                    //original document sequences has n DocumentReferences
                    foreach (DocumentReference iDocRef in docSeq.References)
                    {
                        FixedDocument iFixedDoc = iDocRef.GetDocument(false);
                        FixedDocument docCopy = new FixedDocument();

                        DocumentReference docRef = new DocumentReference();
                        docRef.SetDocument(docCopy);

                        //add each page from original document to the copy document
                        foreach (PageContent iFixedDocPage in iFixedDoc.Pages)
                        {
                            // A fresh PageContent is built because the original already belongs to
                            // the source document.
                            PageContent newPage = new PageContent();
                            newPage.Source = iFixedDocPage.Source;
                            ((IUriContext)newPage).BaseUri = ((IUriContext)iFixedDocPage).BaseUri;
                            // Loads the page now, while iDoc is still open, since after iDoc.Close
                            // below the source package can't supply it.
                            newPage.GetPageRoot(true);
                            docCopy.Pages.Add(newPage);
                        }

                        //add the document reference to the end of the running fixedDocSeq
                        fixedDocSeq.References.Add(docRef);
                    }

                    iDoc.Close();
                }




                // Write must come before package.Close, which commits everything to newFile.
                writer.Write(fixedDocSeq);
                package.Close();

            }
            catch (FileNotFoundException fnfex)
            {
                // Both handlers log and then rethrow, so callers still receive the original
                // exception.
                Console.WriteLine(fnfex.Message);
                throw;
            }
            catch (Exception x)
            {
                Console.WriteLine("Exception found: {0}", x.Message);
                throw;
            }
        }
        #endregion
    }
}
