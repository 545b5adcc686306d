/*
 * Supports WPF fixed-document output. LoadTemplate parses a XAML file into objects, and the
 * InjectData overloads attach data to a FixedDocument or FixedPage, then wait for the dispatcher
 * to go idle so bindings have applied. ConvertToXps writes one FixedDocument to a stream as XPS,
 * and Rollup merges the XPS files of one folder into a single file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Markup;
using System.IO;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace PurchaseManager.Utilities
{
    public class Printing
    {
        /// <summary>
        /// Returns whatever root object the XAML holds, so the caller casts it. The parser's
        /// BaseUri is the template's own folder with a trailing backslash, so relative references
        /// inside the XAML resolve next to the template rather than the working directory.
        /// </summary>
        public static object LoadTemplate(string templatePath)
        {
            object doc;
            string fullTemplatePath = System.IO.Path.GetFullPath(templatePath);
            string dir = System.IO.Path.GetDirectoryName(fullTemplatePath);

            using (FileStream fs = File.OpenRead(fullTemplatePath))
            {
                ParserContext parser = new ParserContext() { BaseUri = new Uri(dir + @"\") };
                doc = XamlReader.Load(fs, parser);
            }

            return doc;
        }

        public static void InjectData(FixedDocument document, object dataSource)
        {
            document.DataContext = dataSource;
            Dispatcher dp = Dispatcher.CurrentDispatcher;
            // Invoking an empty callback at SystemIdle blocks until the dispatcher has run all
            // queued work of higher priority, including the binding and layout passes raised by
            // the new DataContext.
            dp.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
        }
        public static void InjectData(FixedPage document, object dataSource)
        {
            document.DataContext = dataSource;
            Dispatcher dp = Dispatcher.CurrentDispatcher;
            dp.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
        }
        /// <summary>
        /// Pairs data sources with resource names by index, so dataSourceNames needs at least as
        /// many entries as dataSources. An unknown name makes FindResource throw, and a resource
        /// that is not an ObjectDataProvider becomes null and throws on assignment.
        /// </summary>
        public static void InjectData(FixedPage document, List<object> dataSources, List<string> dataSourceNames)
        {
            int cnt = 0;
            foreach (object ds in dataSources)
            {
                var resource = document.FindResource(dataSourceNames[cnt]) as ObjectDataProvider;
                resource.ObjectInstance = ds;
                cnt++;
            }
            Dispatcher dp = Dispatcher.CurrentDispatcher;
            dp.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
        }

        public static void ConvertToXps(FixedDocument fixedDoc, Stream outputStream)
        {
            // FileMode.Create makes the package start empty on the given stream; xpsDoc is closed
            // before the package it wraps.
            Package package = Package.Open(outputStream, FileMode.Create);
            XpsDocument xpsDoc = new XpsDocument(package, CompressionOption.Normal);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDoc);

            // fixedDoc is wrapped as the only reference of a new sequence and written through that
            // sequence's paginator.
            FixedDocumentSequence fixedDocSeq = new FixedDocumentSequence();
            DocumentReference docRef = new DocumentReference();
            docRef.BeginInit();
            docRef.SetDocument(fixedDoc);
            docRef.EndInit();
            ((IAddChild)fixedDocSeq).AddChild(docRef);

            writer.Write(fixedDocSeq.DocumentPaginator);

            xpsDoc.Close();
            package.Close();
        }

        /// <summary>
        /// Merges every file in filesDirectory, in the order GetFiles returns them, into one XPS
        /// file. Each file is opened as XPS, so a non-XPS file throws, aborts the merge and is
        /// passed on to the caller after a console message.
        /// </summary>
        public static void Rollup(string newFile, string filesDirectory)
        {
            try
            {
                Package pkge = Package.Open(newFile, FileMode.Create);
                XpsDocumentWriter xdw = XpsDocument.CreateXpsDocumentWriter(new XpsDocument(pkge));
                FixedDocumentSequence fds = new FixedDocumentSequence();

                DirectoryInfo DI = new DirectoryInfo(filesDirectory);
                foreach (FileInfo FI in DI.GetFiles())
                {
                    // Each source file is opened read-only and closed once all of its pages have
                    // been copied.
                    XpsDocument xpsdoc = new XpsDocument(FI.FullName, FileAccess.Read);
                    FixedDocumentSequence tempFDS = xpsdoc.GetFixedDocumentSequence();

                    foreach (DocumentReference tempDoc in tempFDS.References)
                    {
                        FixedDocument fd = tempDoc.GetDocument(false);
                        FixedDocument fd_new = new FixedDocument();
                        DocumentReference dr = new DocumentReference();
                        dr.SetDocument(fd_new);
                        foreach (PageContent pc in fd.Pages)
                        {
                            // Pages are copied by source URI and base URI, and GetPageRoot(true)
                            // loads each one right away, before xpsdoc is closed at the end of
                            // this file's loop.
                            PageContent pageContentClone = new PageContent();
                            pageContentClone.Source = pc.Source;
                            ((IUriContext)pageContentClone).BaseUri = ((IUriContext)pc).BaseUri;
                            pageContentClone.GetPageRoot(true);
                            fd_new.Pages.Add(pageContentClone);
                        }
                        fds.References.Add(dr);
                    }
                    xpsdoc.Close();
                }

                xdw.Write(fds);
                pkge.Close();
            }
            catch (FileNotFoundException ex)
            {
                // A FileNotFoundException ends the merge with only a console message and is not
                // passed on to the caller.
                Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception found: {0}", ex.Message);
                throw;
            }
        }

    }
}
