/*
 * Reports crashes. The two handlers accept unhandled AppDomain exceptions and UI thread
 * exceptions, build a message from the exception, try writeFullErrorReport, show a shorter message
 * naming the report file if that succeeds, and close the main form. writeFullErrorReport appends a
 * plain-text report to a fixed file on the desktop. The report covers exception details, the
 * options file, main-instance state, the environment, open forms, loaded assemblies and the
 * network log. Each section that reads outside state catches its own errors and writes them into
 * the report, so one failing section does not lose the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Squad_Manager.UI;
using System.Threading;
using System.Collections;
using System.IO;

namespace Squad_Manager.Technical
{
    public static class ErrorHandling
    {
        /// <summary>
        /// The same name is used for writing the report and for the message shown to the user, so
        /// the message always points at the file that was written.
        /// </summary>
        public const String errorReportFileName = "SquadManagerErrorReport.txt";
        /// <summary>
        /// Versucht einen kompletten ErrorBericht auf dem Desktop zu speichern
        /// </summary>
        /// <param name="ex">Exception, die den Fehler verursacht hat</param>
        /// <returns>
        /// True wenn der Report geschrieben werden konnte (vermutlich), sonst false
        /// </returns>
        public static bool writeFullErrorReport(Exception ex)
        {
            bool bSuccess = false;
            FileStream errorFile = null;
            StreamWriter errorWriter = null;
            try
            {
                // This text is always added, making the file longer over time
                // if it is not deleted.
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                // The path joins the desktop folder, a separator and the fixed name; Append
                // creates the file when it is missing.
                errorFile = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + Path.DirectorySeparatorChar + errorReportFileName, FileMode.Append);
                errorWriter = new StreamWriter(errorFile);
                // AutoFlush pushes every line into errorFile at once. This keeps the order right
                // when the network log is later written straight to errorFile, bypassing the
                // writer.
                errorWriter.AutoFlush = true;
                errorWriter.WriteLine("SR SQUAD MANAGER ERROR REPORT");
                errorWriter.WriteLine("=============================");
                errorWriter.WriteLine("Created: {0}", DateTime.Now);
                errorWriter.WriteLine("Bitte überprüfen Sie diese Datei auf persönliche Informationen (Insbesondere Pfadnamen) und schicken Sie dann an errorreports@mail.example");
                errorWriter.WriteLine("Please check this file for personal information (especially path names) and send it to errorreports@mail.example");
                errorWriter.WriteLine("");
                errorWriter.WriteLine("Type: " + ex.GetType());
                errorWriter.WriteLine("Message: " + ex.Message);
                errorWriter.WriteLine("Source: " + ex.Source);
                errorWriter.WriteLine("Stack Trace: " + ex.StackTrace);
                errorWriter.WriteLine("TargetSite: " + ex.TargetSite);

                // Only the first inner exception is written; deeper chains are not followed.
                if (ex.InnerException != null)
                {
                    errorWriter.WriteLine("");
                    errorWriter.WriteLine("Inner Exception:");
                    errorWriter.WriteLine("\tType: " + ex.InnerException.GetType());
                    errorWriter.WriteLine("\tMessage: " + ex.InnerException.Message);
                    errorWriter.WriteLine("\tSource: " + ex.InnerException.Source);
                    errorWriter.WriteLine("\tStack Trace: " + ex.InnerException.StackTrace);
                    errorWriter.WriteLine("\tTargetSite: " + ex.InnerException.TargetSite);
                }

                if (ex.Data != null && ex.Data.Count > 0)
                {
                    errorWriter.WriteLine("");
                    errorWriter.WriteLine("Exception Data:");
                    foreach (Object o in ex.Data.Keys)
                    {
                        // Each Data entry is written as key (key type) --> value (value type). A
                        // null value makes GetType throw, which ends the report through the outer
                        // catch and returns false.
                        errorWriter.WriteLine("\t{1} ({0}) --> {3} ({2})", new Object[] { 
                            o.GetType(), o.ToString(), ex.Data[o].GetType(), ex.Data[o].ToString() });
                    }
                }

                // The options file is read from the roaming application data folder, and each line
                // is copied with a prefix.
                String optionsFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "SquadManagerOptions.xml";
                errorWriter.WriteLine("");
                errorWriter.WriteLine("Options ({0}):", optionsFileName);
                {

                    if (File.Exists(optionsFileName))
                    {
                        FileStream optionsStream = null;
                        StreamReader optionsReader = null;
                        // A read error is written into the report instead of ending it; the
                        // readers are closed after the catch either way.
                        try
                        {
                            optionsStream = new FileStream(optionsFileName, FileMode.Open);
                            optionsReader = new StreamReader(optionsStream);

                            while (!optionsReader.EndOfStream)
                            {
                                errorWriter.WriteLine("\tOPTIONS FILE: " + optionsReader.ReadLine());
                            }

                        }
                        catch (Exception ex1)
                        {
                            errorWriter.WriteLine("\tError reading: {0} -> {1}", ex1.GetType(), ex1.Message);
                        }

                        if (optionsReader != null)
                        {
                            optionsReader.Close();
                        }

                        if (optionsStream != null)
                        {
                            optionsStream.Close();
                        }
                    }
                    else
                    {
                        errorWriter.WriteLine("\t*not available*");
                    }

                    errorWriter.WriteLine("");
                    errorWriter.WriteLine("Main Instance:");
                    // Any exception from the main-form lookups is recorded instead of ending the
                    // report.
                    try
                    {
                        if (Form1.getInstance() == null)
                        {
                            errorWriter.WriteLine("\tis NULL!");
                        }
                        else
                        {
                            errorWriter.WriteLine("\tRoot dir: " + Form1.getRootDir());
                        }
                    }
                    catch (Exception ex1)
                    {
                        errorWriter.WriteLine("\tError reading: {0} -> {1}", ex1.GetType(), ex1.Message);
                    }

                    errorWriter.WriteLine("");
                    // Environment
                    errorWriter.WriteLine("Environment:");
                    errorWriter.WriteLine("\texecutable path: " + Application.ExecutablePath);
                    errorWriter.WriteLine("\tstartup path: " + Application.StartupPath);
                    errorWriter.WriteLine("\tcurrent culture: " + Application.CurrentCulture.ToString());
                    errorWriter.WriteLine("\tOS: " + Environment.OSVersion.VersionString);
                    errorWriter.WriteLine("\tCLR: " + Environment.Version);

                    // Lists the name and caption of each open form.
                    foreach (Form f in Application.OpenForms)
                    {
                        errorWriter.WriteLine("\t\topen form: {0} (\"{1}\")", f.Name, f.Text);
                    }

                    // Files & Versions
                    errorWriter.WriteLine("");
                    errorWriter.WriteLine("Files and Versions:");
                    errorWriter.WriteLine("\tthis: " + Application.ProductVersion);
                    errorWriter.WriteLine("\tloaded assemblies:");
                    {
                        // Names every assembly loaded in the current AppDomain, with its version.
                        System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
                        foreach (System.Reflection.Assembly assembly in assemblies)
                        {
                            errorWriter.WriteLine("\t\t{0} ({1})", assembly.GetName().Name, assembly.GetName().Version.ToString());
                        }
                    }

                    if (PresentationServer.Instance != null)
                    {
                        try
                        {
                            errorWriter.WriteLine("");
                            errorWriter.WriteLine("Network Log:"); ;
                            // The log is written to the raw stream, not through errorWriter, so it
                            // lands between the lines already flushed and those that follow.
                            PresentationServer.Instance.DumpNetworkLogToStream(errorFile);
                        }
                        catch (Exception ex1)
                        {
                            errorWriter.WriteLine("Error writing network log: {0} -> {1}", ex1.GetType(), ex1.Message);
                        }
                    }


                    errorWriter.WriteLine("");
                    errorWriter.WriteLine(" -=-=- END OF REPORT -=-=- ");
                    errorWriter.WriteLine("");
                    errorWriter.WriteLine("");
                    // Only reached when every section, including the end marker, was written.
                    bSuccess = true;
                }
            }
            catch
            {
                // Any failure reports false, though the lines written before it stay in the file.
                bSuccess = false;
            }
            finally
            {
                if (errorWriter != null)
                {
                    // Closing the writer also closes errorFile, so the second Close has nothing
                    // left to release.
                    errorWriter.Close();
                }
                if (errorFile != null)
                {
                    errorFile.Close();

                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds a long message with the exception type, message, source and stack trace, plus a
        /// closing hint chosen by IsTerminating. A non-Exception ExceptionObject fails the cast and
        /// goes straight to the fallback branch.
        /// </summary>
        public static void unhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            String message = "";
            try
            {
                Exception ex = (Exception)args.ExceptionObject;
                String header = Messages.ErrorReporting_UnhandledExceptionOccured + args.ExceptionObject.GetType();
                message = header;
                String exceptionMessage = "MESSAGE: " + ex.Message;
                exceptionMessage += "\nSOURCE: " + ex.Source;
                exceptionMessage += "\nSTACK TRACE: " + ex.StackTrace;
                message += "\n\n" + exceptionMessage;
                String closingHint;
                if (args.IsTerminating)
                {
                    closingHint = Messages.ErrorReporting_ApplicationWillBeClosed;
                }
                else
                {
                    closingHint = Messages.ErrorReporting_ApplicationWillNotBeClosedButShouldBeRestartet;
                }
                message += "\n\n" + closingHint;

                if (writeFullErrorReport(ex))
                {
                    // Once the report exists, the stack details are dropped from the dialog and
                    // replaced by the report file name.
                    message = header + "\n" + ex.Message + "\n" + closingHint;
                    message += "\n\n" + String.Format(Messages.ErrorReporting_ADetailedErrorReportWasSaved_0_, errorReportFileName);
                }

                MessageBox.Show(message, Messages.ErrorReporting_UnhandledException, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch
            {
                // The fallback shows whatever part of the message was built before the failure,
                // which may be empty, and closes the main form.
                MessageBox.Show(Messages.ErrorReporting_MultipleCriticalGlitchesCrash + message, Messages.ErrorReporting_CriticalError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Form1.getInstance().Close();
            }
            // The main form is closed only when the runtime is terminating; otherwise the
            // application keeps running after the dialog.
            if (args.IsTerminating)
            {
                Form1.getInstance().Close();
            }
        }

        /// <summary>
        /// Unlike the AppDomain handler, this one always says the application will close, and it
        /// always closes the main form.
        /// </summary>
        public static void unhandledThreadExceptionHandler(object sender, ThreadExceptionEventArgs args)
        {
            String message = "";
            try
            {
                Exception ex = args.Exception;
                String header = Messages.ErrorReporting_UnhandledThreadingExceptionOccured + args.Exception.GetType();
                message = header;
                string exMessage = "MESSAGE: " + ex.Message;
                exMessage += "\nSOURCE: " + ex.Source;
                exMessage += "\nSTACK TRACE: " + ex.StackTrace;
                message += "\n\n" + exMessage;
                message += "\n\n" + Messages.ErrorReporting_ApplicationWillBeClosed;

                if (writeFullErrorReport(ex))
                {
                    // The shortened message keeps the header and the exception message and adds
                    // the report file name, without a closing hint.
                    message = header + "\n" + ex.Message;
                    message += "\n\n" + String.Format(Messages.ErrorReporting_ADetailedErrorReportWasSaved_0_, errorReportFileName);
                }

                MessageBox.Show(message, Messages.ErrorReporting_UnhandledThreadingException, MessageBoxButtons.OK,MessageBoxIcon.Error);

            }
            catch
            {
                MessageBox.Show(Messages.ErrorReporting_MultipleCriticalGlitchesCrash + message, Messages.ErrorReporting_CriticalThreadingError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after both the normal path and the fallback, so the main form is closed whether
            // or not reporting worked.
            Form1.getInstance().Close();
        }
    }
}
