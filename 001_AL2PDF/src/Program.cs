/*
 * Command-line entry point that checks two input files, a PDF and a tab-separated links file,
 * waits until the PDF can be opened exclusively, and has Worker write link annotations into it.
 * The outcome goes into a small XML status document at the third path, but only after the argument
 * and file checks pass; failures before that propagate to Main. At each reporting site, the
 * exception is first enriched with command-line and environment details in its Data dictionary and
 * then sent to Raygun.
 */
using Mindscape.Raygun4Net;
using Spire.Pdf;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace AL2PDF
{
    class Program
    {
        private static RaygunClient m_raygunClient = new RaygunClient("RAYGUN_API_KEY");

        static void Main(string[] args)
        {
            // Registered before the licence call, which sits outside the try below, so a failure
            // there is still reported.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Spire.Pdf.License.LicenseProvider.SetLicenseKey("SPIRE_PDF_LICENSE_KEY");

            try
            {
                StartProgram(args);
            }
            catch (Exception ex)
            {
                // Argument-count, missing-file and test exceptions thrown by StartProgram are
                // reported from here, and no status file is written for them.
                AttachDiagnostics(ex);
                m_raygunClient.Send(ex);
            }
        }
        /// <summary>
        /// Fills ex.Data but skips any key already present, so values set by the thrower win. Every
        /// failure inside is swallowed, so gathering diagnostics can never replace the exception
        /// being reported.
        /// </summary>
        private static void AttachDiagnostics(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            try
            {
                string[] lsargs = Environment.GetCommandLineArgs();
                if (!ex.Data.Contains("CommandLine"))
                {
                    ex.Data["CommandLine"] = Environment.CommandLine;
                }
                if (!ex.Data.Contains("Args"))
                {
                    // GetCommandLineArgs includes the executable as element 0, so one argument
                    // gives e.g. arg[0]=[AL2PDF.exe]  arg[1]=[a.pdf], joined by two spaces.
                    ex.Data["Args"] = string.Join("  ", lsargs.Select((a, i) => string.Format("arg[{0}]=[{1}]", i, a)));
                }
                if (!ex.Data.Contains("ArgCount"))
                {
                    ex.Data["ArgCount"] = lsargs.Length;
                }
                if (!ex.Data.Contains("CurrentDirectory"))
                {
                    ex.Data["CurrentDirectory"] = Environment.CurrentDirectory;
                }
                if (!ex.Data.Contains("AL2PDF.Version"))
                {
                    ex.Data["AL2PDF.Version"] = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds, but does not throw, an exception whose Data keys are prefixed with as_key, e.g.
        /// PdfFileArg, PdfFileDirectory and PdfFileDirectoryExists. Paths are bracketed so leading
        /// or trailing spaces stay visible.
        /// </summary>
        private static Exception FileNotFoundDiag(string as_message, string as_key, string as_path)
        {
            Exception ex = new Exception(as_message);
            ex.Data[as_key + "Arg"] = "[" + as_path + "]";
            // GetDirectoryName can throw on a malformed path; the Arg entry already set is kept
            // and the exception is still returned.
            try
            {
                string ldir = Path.GetDirectoryName(as_path);
                ex.Data[as_key + "Directory"] = "[" + ldir + "]";
                ex.Data[as_key + "DirectoryExists"] = !string.IsNullOrEmpty(ldir) && Directory.Exists(ldir);
            }
            catch
            {
            }
            return ex;
        }

        static void StartProgram(string[] args)
        {

            Helper.MyLog("start");

            if (args.Length != 3)
            {
                Exception argEx = new Exception(string.Format("Usage: AL2PDF <input1> <input2> <output>. Provided {0} argument(s).", args.Length));
                argEx.Data["ProvidedArguments"] = string.Join(", ", args);
                argEx.Data["ExpectedArgumentCount"] = 3;
                argEx.Data["command line"] = Environment.CommandLine;
                throw argEx;
            }

            Helper.MyLog("params ok");

            string ls_pdf_file = args[0];
            string ls_links_file = args[1];
            // Despite the usage text, the third argument is where the XML status document is
            // written, not an input.
            string ls_xml_file = args[2];

            if (!File.Exists(ls_pdf_file))
            {
                string ls_msg = "PDF file not found: " + ls_pdf_file;
                Console.WriteLine(ls_msg);
                throw FileNotFoundDiag(ls_msg, "PdfFile", ls_pdf_file);
            }
            if (!File.Exists(ls_links_file))
            {
                string ls_msg = "Links file not found: " + ls_links_file;
                Console.WriteLine(ls_msg);
                throw FileNotFoundDiag(ls_msg, "LinksFile", ls_links_file);
            }

            Helper.MyLog("files exist");

            // A deliberate failure triggered by the file name, for checking that error reporting
            // works end to end.
            if (ls_pdf_file.Contains("throw_exception"))
            {
                throw new Exception("Test exception because input file name contains 'throw_exception'");
            }

            bool lb_success = false;
            try
            {
                // Waiting sits inside the try so that a lock timeout is both reported and written
                // to the status file.
                WaitForFile(ls_pdf_file);

                lb_success = Worker.Add_Links_To_PDF(ls_pdf_file, ls_links_file);
            }
            catch (Exception ex)
            {
                AttachDiagnostics(ex);
                m_raygunClient.Send(ex);
                WriteToLogFileXml(ls_xml_file, ex.ToString() + " " + ex.StackTrace);
                lb_success = false;
            }
            // When Worker returns false without throwing, because the PDF was saved under a _new
            // name instead, no status file is written.
            if (lb_success)
            {
                WriteToLogFileXml(ls_xml_file, null);
            }

            Helper.MyLog("done");
        }
        /// <summary>
        /// Probes the file by opening it with FileShare.None; an IOException means another process
        /// holds it. The sixth IOException in a row throws, so there are at most six tries with
        /// five one-second sleeps between them. Any other exception ends the wait and processing
        /// continues.
        /// </summary>
        static void WaitForFile(string filePath)
        {
            int attempts = 0;
            bool fileLocked = false;

            while (!fileLocked)
            {
                try
                {
                    using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        fileLocked = true;
                        fs.Close();
                    }
                }
                catch (IOException ex)
                {
                    Console.WriteLine("File is in use by another process. Waiting...");
                    attempts++;

                    if (attempts > 5)
                    {
                        throw new Exception("File is in use by another process. Giving up.", ex);
                    }

                    System.Threading.Thread.Sleep(1000); // Wait for 1 second before retrying
                }
                catch (Exception ex)
                {
                    Console.WriteLine("An error occurred: " + ex.Message);
                    break;
                }
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;

            AttachDiagnostics(ex);
            m_raygunClient.Send(ex);
        }
        /// <summary>
        /// Writes &lt;msg&gt;&lt;status&gt;ok&lt;/status&gt;&lt;/msg&gt; when as_error is null or
        /// empty, otherwise the error text as the status; XmlWriter.Create replaces any existing
        /// file at as_path.
        /// </summary>
        static void WriteToLogFileXml(string as_path, string as_error)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            using (XmlWriter writer = XmlWriter.Create(as_path, settings))
            {
                writer.WriteStartElement("msg");

                writer.WriteElementString("status", (string.IsNullOrEmpty(as_error)) ? "ok" : as_error);

                writer.WriteEndElement();
            }
        }
    }
}
