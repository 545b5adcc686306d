/*
 * Moves files between the local machine and an SFTP server with SSH.NET's SftpClient, and checks,
 * creates or deletes remote files and directories. Each method builds its own SftpClient from the
 * host, port, user name and password in SFTPCredentials, connects, does one operation, and lets
 * the using block dispose the client, so calls share no connection or state. Synchronous variants
 * catch failures and turn them into a false return, a console line or a WPF message box. Async
 * variants run the blocking SSH.NET calls on the thread pool with Task.Run and show any message
 * box through the UI dispatcher. A set of private static string fields at the end derives a value
 * named salt from a base string.
 */
using Renci.SshNet;
using System;
using System.Windows;
using PurchaseManager.DataStructures;
using System.Threading.Tasks;
using System.IO;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// Static helper with no instance state. The methods read only their arguments, so they can be
    /// called in any order.
    /// </summary>
    public class GTPWEBSRV1
    {
        /// <summary>
        /// Downloads SourcePath + filename into a staging file under the local application data
        /// folder, copies it to DestinationPath + filename, then removes the staging copy. It
        /// returns true only when the copy succeeds. Both paths are joined by plain concatenation,
        /// so they need a trailing separator: DestinationPath "C:\Out\" with filename "a.pdf" gives
        /// "C:\Out\a.pdf", while "C:\Out" would give "C:\Outa.pdf".
        /// </summary>
        public static bool SFTPDownloadFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                // Forces a full, blocking garbage collection on the calling thread before any work
                // starts. It affects timing only, not the result.
                GC.Collect();

                // Check directories
                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                // Create temporary location (avoid long local path names (>128))
                var spTemp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The format string has no placeholders, so it returns the literal unchanged,
                // giving "<LocalApplicationData>\Temp\".
                var spDir = spTemp + string.Format(@"\Temp\");
                // The staging folder is fixed, so two downloads of the same filename at the same
                // time write to the same staging file.
                var spFinalDir = spDir + @"PlayDesigner\";

                var spFile = spFinalDir + filename;

                if (!Directory.Exists(spDir))
                    Directory.CreateDirectory(spDir);

                if (!Directory.Exists(spFinalDir))
                    Directory.CreateDirectory(spFinalDir);

                // Download over sftp
                using (var file = new FileStream(spFile, FileMode.Create))
                {
                    // The local stream is opened before connecting. If the connect or download
                    // fails, a zero-length or partial staging file is left behind, and the next
                    // call with the same name overwrites it.
                    using (var sftpclient = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        sftpclient.Connect();
                        // The remote path is also plain concatenation, so SourcePath must end with
                        // the server's separator.
                        sftpclient.DownloadFile(SourcePath + filename, file);
                    }
                }

                // File exists after download? Delete it
                if (File.Exists(DestinationPath + filename))
                {
                    // If the old destination file cannot be deleted, the error is ignored here.
                    // The check below then still sees the file, and the method returns false.
                    try
                    {
                        File.Delete(DestinationPath + filename);
                    }
                    catch { }
                }

                // Copy to destination
                if (File.Exists(spFile) && !File.Exists(DestinationPath + filename))
                {
                    // File.Copy without the overwrite flag throws if a destination file appears
                    // between the check and the copy. The inner catch turns that into false.
                    try
                    {
                        File.Copy(spFile, DestinationPath + filename);

                        // Delete temporary
                        if (File.Exists(spFile) && File.Exists(DestinationPath + filename))
                        {
                            // A failure to remove the staging file is ignored. The method still
                            // returns true because the destination copy exists.
                            try
                            {
                                File.Delete(spFile);
                            }
                            catch { }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error only reaches the console. The caller sees just the false
                        // result.
                        Console.WriteLine(ex.Message);
                        return false;
                    }
                }
                else
                    return false;
            }
            catch
            {
                // Any failure in creating directories, connecting or downloading ends here
                // silently. Unlike SFTPDownloadSpecLink, no message box is shown.
                return false;
            }

            // Reached only after the staging file was copied to the destination.
            return true;
        }

        /// <summary>
        /// Streams SourcePath + filename straight into DestinationPath + filename, with no staging
        /// folder. It returns true on success. On any exception it shows a "Download Error" message
        /// box and returns false. Because the local file is opened with FileMode.Create before
        /// connecting, an existing file at that path is truncated even when the download then
        /// fails.
        /// </summary>
        public static bool SFTPDownloadSpecLink(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                // Check directories
                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                // Download over sftp
                using (var file = new FileStream(DestinationPath + filename, FileMode.Create))
                {
                    using (var sftpclient = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        sftpclient.Connect();
                        sftpclient.DownloadFile(SourcePath + filename, file);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // An exception with an empty message falls back to the "File not found" text.
                if (e.Message != string.Empty)
                    MessageBox.Show(e.Message, "Download Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    MessageBox.Show("File not found", "Download Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }
        }
        /// <summary>
        /// Downloads one file on a thread-pool thread and reports progress as an integer
        /// percentage. The percentage goes to the optional progress callback and to progressWindow.
        /// progress may be null because it is used with ?. but progressWindow is dereferenced
        /// unconditionally, so it must not be null. The window is closed on both success and
        /// failure. The local target is Path.Combine(DestinationPath, filename), so DestinationPath
        /// needs no trailing separator.
        /// </summary>
        public static async Task<bool> SFTPDownloadFileAsync(
            SFTPCredentials creds,
            string filename,
            string SourcePath,
            string DestinationPath,
            IProgress<int> progress,
            UI.Helpers.ProgressWindow progressWindow)
        {
            try
            {
                using (var sftpClient = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        // Connect, OpenRead, the read loop and Disconnect are all blocking SSH.NET
                        // calls. Running them inside Task.Run keeps the awaiting caller's thread
                        // free.
                        sftpClient.Connect();
                        
                        // The remote path is plain concatenation, so SourcePath must end with "/".
                        var remoteFile = sftpClient.OpenRead(SourcePath + filename);
                        lock ((object)progress ?? new object()) // Use lock for thread safety
                        {
                            using (var localFile = new FileStream(Path.Combine(DestinationPath, filename), FileMode.Create))
                            {
                                // Each read is at most one SFTP buffer, so progress is reported
                                // once per chunk.
                                byte[] buffer = new byte[sftpClient.BufferSize];
                                int bytesRead;
                                long totalBytesDownloaded = 0;
                                // The size is read once up front and used as the denominator. For
                                // an empty remote file, the first Read returns 0, the loop body
                                // never runs, and no percentage is reported.
                                long fileSize = remoteFile.Length;

                                while ((bytesRead = remoteFile.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    localFile.Write(buffer, 0, bytesRead);
                                    totalBytesDownloaded += bytesRead;

                                    // Calculate and report progress
                                    int progressPercentage = (int)((double)totalBytesDownloaded / fileSize * 100);
                                    // Worked case: after 5,000 of 20,000 bytes, 0.25 * 100 gives
                                    // 25. The cast truncates, so 19,999 of 20,000 reports 99, and
                                    // only the final chunk reports 100.
                                    progress?.Report(progressPercentage);
                                    // This is called from the thread-pool thread, not the UI
                                    // thread, so UpdateProgress must tolerate being called off the
                                    // UI thread.
                                    progressWindow.UpdateProgress(progressPercentage);
                                }
                            }
                        }
                        // Disconnect runs inside the task, before the client is disposed at the
                        // end of the using block.
                        sftpClient.Disconnect();
                    });
                    // Runs after the await, on the caller's captured synchronization context if
                    // one exists, so the window is closed from the context that started the
                    // download.
                    progressWindow.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                // Handle exception
                progressWindow.Close();
                // Every failure, including a missing remote file or a failed connect, becomes
                // false with no message shown.
                return false;
            }
        }

        /// <summary>
        /// Reads the whole local file into memory on the caller's thread, then starts a dedicated
        /// thread that connects and uploads, and returns at once. The caller gets no result or
        /// completion signal. Upload errors only reach the console. Only local read errors, such as
        /// a missing file, reach the message box. Both paths are joined by concatenation and need
        /// trailing separators.
        /// </summary>
        public static void SFTPUploadFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                var uploadPath = DestinationPath + filename;
                // File.ReadAllBytes loads the entire file before the thread starts. Errors here
                // are the ones caught by the outer handler.
                var ms = new MemoryStream(File.ReadAllBytes(SourcePath + filename));
                var t = new System.Threading.Thread(() =>
                        {
                            try
                            {
                                // The memory stream is owned by the worker thread and disposed
                                // there once the upload finishes.
                                using (ms)
                                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                                {
                                    sftp.Connect();
                                    sftp.UploadFile(ms, uploadPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        });
                // A thread created this way is a foreground thread, so the process stays alive
                // until the upload ends.
                t.Start();
            }
            catch (Exception e)
            {
                // An exception with an empty message falls back to "Unknown Error".
                if (e.Message != string.Empty)
                    MessageBox.Show(e.Message, "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    MessageBox.Show("Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Same fire-and-forget upload as SFTPUploadFile, but the local file is read as
        /// sourcefilename and stored remotely as filename. The remote path is DestinationPath +
        /// filename, so DestinationPath needs a trailing separator.
        /// </summary>
        public static void UploadKCDToVault(SFTPCredentials creds, string sourcefilename, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                var uploadPath = DestinationPath + filename;

                var s = @"\";
                if (SourcePath.Substring(SourcePath.Length - 1, 0) != s)
                    SourcePath += s;

                // The local file is read synchronously before the worker thread starts, so read
                // failures surface in the message box below.
                var ms = new MemoryStream(File.ReadAllBytes(SourcePath + sourcefilename));
                var t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (ms)
                        using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                        {
                            sftp.Connect();
                            sftp.UploadFile(ms, uploadPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                });
                // Returns without waiting. Connect and upload errors only go to the console.
                t.Start();
            }
            catch (Exception e)
            {
                if (e.Message != string.Empty)
                    MessageBox.Show(e.Message, "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    MessageBox.Show("Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Async form of the five-argument overload. It reads the local file asynchronously into
        /// memory, then connects and uploads on the thread pool. Failures are shown in a message
        /// box on the UI dispatcher, and the returned task still completes normally. The remote
        /// path uses Path.Combine without converting backslashes, unlike the four-argument async
        /// overload.
        /// </summary>
        public static async Task UploadKCDToVaultAsync(SFTPCredentials creds, string sourcefilename, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                var uploadPath = Path.Combine(DestinationPath, filename);

                // Ensure SourcePath has proper directory separator handling
                if (!SourcePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Appends the separator only when it is missing, so "C:\In" becomes "C:\In\"
                    // and "C:\In\" is left as is.
                    SourcePath += Path.DirectorySeparatorChar;
                }

                // useAsync opens the file for asynchronous I/O so CopyToAsync does not block.
                // FileShare.Read lets other readers open the file meanwhile.
                using (var fileStream = new FileStream(Path.Combine(SourcePath, sourcefilename), FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
                using (var stream = new MemoryStream())
                {
                    await fileStream.CopyToAsync(stream);
                    // CopyToAsync leaves the position at the end of the copied data. Without
                    // rewinding, UploadFile would read nothing and create an empty remote file.
                    stream.Seek(0, SeekOrigin.Begin); // Ensure stream position is reset

                    // Perform SFTP operation
                    using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        // The client is disposed only after this task completes, because the using
                        // block encloses the await.
                        await Task.Run(() =>
                        {
                            sftp.Connect();
                            sftp.UploadFile(stream, uploadPath);
                            sftp.Disconnect(); // Explicitly disconnect
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Application.Current must be a running WPF application, otherwise this line
                // itself throws out of the catch. InvokeAsync shows the box on the UI thread
                // whichever thread the catch runs on.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                    MessageBox.Show(!string.IsNullOrEmpty(e.Message) ? e.Message : "Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand)
                );
            }
        }

        /// <summary>
        /// Uploads an in-memory byte array synchronously, blocking the caller for the whole connect
        /// and transfer. It shows a message box directly on failure. The MemoryStream wraps the
        /// given array rather than copying it, so the caller should not change the array until this
        /// returns.
        /// </summary>
        public static void UploadByteArray(SFTPCredentials creds, byte[] fileBytes, string filename, string destinationPath)
        {
            try
            {
                GC.Collect();

                // Construct the full upload path
                var uploadPath = Path.Combine(destinationPath, filename);

                // Create a memory stream from the byte array
                using (var memoryStream = new MemoryStream(fileBytes))
                {
                    // A MemoryStream built from an array already starts at position 0.
                    memoryStream.Seek(0, SeekOrigin.Begin); // Ensure the stream position is reset to the beginning

                    // Initialize the SFTP client and perform the upload
                    using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        // Connect and upload run on the calling thread, so calling this from the
                        // UI thread freezes the interface until the transfer ends.
                        sftp.Connect();
                        sftp.UploadFile(memoryStream, uploadPath); // Upload the memory stream to the SFTP server
                        sftp.Disconnect(); // Explicitly disconnect after the upload
                    }
                }
            }
            catch (Exception e)
            {
                // Show an error message if an exception occurs
                MessageBox.Show(!string.IsNullOrEmpty(e.Message) ? e.Message : "Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Async form of UploadByteArray. Only Connect, UploadFile and Disconnect move to the
        /// thread pool. Failures are shown through the UI dispatcher and are not rethrown.
        /// </summary>
        public static async Task UploadByteArrayAsync(SFTPCredentials creds, byte[] fileBytes, string filename, string destinationPath)
        {
            try
            {
                GC.Collect();

                var uploadPath = Path.Combine(destinationPath, filename);

                using (var stream = new MemoryStream(fileBytes))
                {
                    stream.Seek(0, SeekOrigin.Begin);

                    using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        // The stream and client are disposed after the awaited task finishes,
                        // because both using blocks enclose the await.
                        await Task.Run(() =>
                        {
                            sftp.Connect();
                            sftp.UploadFile(stream, uploadPath);
                            sftp.Disconnect();
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Requires Application.Current, like the other async upload handlers.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                    MessageBox.Show(!string.IsNullOrEmpty(e.Message) ? e.Message : "Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand));
            }
        }

        /// <summary>
        /// Same as the five-argument UploadKCDToVault, with the same name used for the local file
        /// and the remote file.
        /// </summary>
        public static void UploadKCDToVault(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                var uploadPath = DestinationPath + filename;

                var s = @"\";
                if (SourcePath.Substring(SourcePath.Length - 1, 0) != s)
                    SourcePath += s;

                // Read on the caller's thread, so a missing local file is reported by the message
                // box below, not by the worker thread.
                var ms = new MemoryStream(File.ReadAllBytes(SourcePath + filename));
                var t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (ms)
                        using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                        {
                            sftp.Connect();
                            sftp.UploadFile(ms, uploadPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                });
                // Returns immediately. The caller cannot tell whether the upload succeeded.
                t.Start();
            }
            catch (Exception e)
            {
                if (e.Message != string.Empty)
                    MessageBox.Show(e.Message, "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    MessageBox.Show("Unknown Error", "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Async upload that keeps one name for the local and remote file. Backslashes in the
        /// remote path are turned into forward slashes. For example, Path.Combine("/vault/in",
        /// "a.pdf") on Windows gives "/vault/in\a.pdf", which becomes "/vault/in/a.pdf". Errors are
        /// logged to the console with their type and shown in a message box. The returned task does
        /// not fault.
        /// </summary>
        public static async Task UploadKCDToVaultAsync(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                // Construct the destination path on the SFTP server
                string uploadPath = Path.Combine(DestinationPath, filename).Replace("\\", "/");

                // Ensure the source path has a valid directory separator
                if (!SourcePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Adds a trailing separator when missing. Path.Combine would accept either
                    // form.
                    SourcePath += Path.DirectorySeparatorChar;
                }

                // Ensure the local source file exists before attempting to upload
                string sourceFilePath = Path.Combine(SourcePath, filename);
                if (!File.Exists(sourceFilePath))
                {
                    // Throwing here sends a missing file through the same logging and message box
                    // path as network errors.
                    throw new FileNotFoundException("Source file not found: " + sourceFilePath);
                }

                // Load the file content into a memory stream for upload
                using (var stream = new MemoryStream(File.ReadAllBytes(sourceFilePath)))
                {
                    // Initialize SFTP client and perform the upload asynchronously
                    using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        // The whole file is already in memory, so only the network steps run on
                        // the pool thread.
                        await Task.Run(() =>
                        {
                            sftp.Connect();
                            sftp.UploadFile(stream, uploadPath);
                            sftp.Disconnect(); // Explicitly disconnect after the upload
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Log detailed error information to the console for debugging
                string errorMessage = $"Upload failed: {e.Message}\nType: {e.GetType().FullName}";
                // For socket failures, the socket error code is added to the log line to tell
                // refused, unreachable and timed-out connections apart.
                if (e is System.Net.Sockets.SocketException socketEx)
                {
                    errorMessage += $"\nSocket ErrorCode: {socketEx.ErrorCode}";
                }
                // The console log is written before the message box, so it is recorded even if
                // showing the box fails.
                Console.WriteLine(errorMessage);

                // Show an error message box in the UI thread
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Shown on the UI thread through the dispatcher. An empty message falls back
                    // to "Unknown Error".
                    MessageBox.Show(string.IsNullOrEmpty(e.Message) ? "Unknown Error" : e.Message, "Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }
        }

        /// <summary>
        /// Returns true only when the connection succeeds and DestinationPath + filename exists. A
        /// missing file and any failure, such as bad credentials or no network, both give false, so
        /// the caller cannot tell them apart.
        /// </summary>
        public static bool ExistsSFTPFile(SFTPCredentials creds, string filename, string DestinationPath)
        {
            var i = false;

            try
            {
                GC.Collect();

                var spRemote = DestinationPath + filename;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();
                    if (sftp.Exists(spRemote))
                        i = true;
                }
            }
            catch (Exception)
            {
            }

            return i;
        }

        /// <summary>
        /// Async existence check. It first validates its inputs: an empty host, user name,
        /// password, filename or path, or a port of 0 or less, throws ArgumentException. That
        /// exception is caught below and returns false. The remote path is built with Path.Combine,
        /// and backslashes become "/".
        /// </summary>
        public static async Task<bool> ExistsSFTPFileAsync(SFTPCredentials creds, string filename, string DestinationPath)
        {
            try
            {
                if (string.IsNullOrEmpty(creds.Host) || creds.Port <= 0 || string.IsNullOrEmpty(creds.UserName) || string.IsNullOrEmpty(creds.Password))
                    throw new ArgumentException("Invalid SFTP credentials provided.");

                if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(DestinationPath))
                    throw new ArgumentException("Filename or destination path cannot be empty.");

                // Correct path handling for Linux-based SFTP servers
                string filePath = Path.Combine(DestinationPath, filename).Replace("\\", "/");

                bool exists = false;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        sftp.Connect();
                        // exists is captured by the lambda and written on the pool thread. The
                        // await makes that write visible before it is returned.
                        exists = sftp.Exists(filePath); // Check if file exists
                        sftp.Disconnect();
                    });

                    return exists;
                }
            }
            catch (Exception e)
            {
                // Detailed error logging for debugging
                string errorMessage = $"ExistsSFTPFile failed: {e.Message}\nType: {e.GetType().FullName}";
                if (e is System.Net.Sockets.SocketException socketEx)
                    errorMessage += $"\nSocket ErrorCode: {socketEx.ErrorCode}";

                Console.WriteLine(errorMessage);
                // Any failure is logged to the console and reported as false, not rethrown.
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the connection succeeds and sftp.Exists reports directoryPath.
        /// Connection errors are swallowed and give false.
        /// </summary>
        public static bool ExistsSFTPDirectory(SFTPCredentials creds, string directoryPath)
        {
            bool directoryExists = false;

            try
            {
                GC.Collect();

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();

                    // Check if the directory exists
                    if (sftp.Exists(directoryPath))
                    {
                        directoryExists = true;
                    }
                }
            }
            catch (Exception)
            {
                // Handle any exceptions, e.g., connection issues
            }

            return directoryExists;
        }

        /// <summary>
        /// Async directory check with the same input validation as ExistsSFTPFileAsync.
        /// directoryPath is passed through unchanged, so the caller must supply it in the server's
        /// form.
        /// </summary>
        public static async Task<bool> ExistsSFTPDirectoryAsync(SFTPCredentials creds, string directoryPath)
        {
            try
            {
                // Validate credentials and input parameters
                if (string.IsNullOrEmpty(creds.Host) || creds.Port <= 0 || string.IsNullOrEmpty(creds.UserName) || string.IsNullOrEmpty(creds.Password))
                    throw new ArgumentException("Invalid SFTP credentials provided.");

                if (string.IsNullOrEmpty(directoryPath))
                    throw new ArgumentException("Directory path cannot be empty.");

                bool directoryExists = false;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        sftp.Connect();
                        // The result is captured by the lambda and read after the await.
                        directoryExists = sftp.Exists(directoryPath); // Check if the directory exists
                        sftp.Disconnect();
                    });

                    return directoryExists;
                }
            }
            catch (Exception e)
            {
                // Log the exception for debugging
                string errorMessage = $"ExistsSFTPDirectory failed: {e.Message}\nType: {e.GetType().FullName}";
                if (e is System.Net.Sockets.SocketException socketEx)
                    errorMessage += $"\nSocket ErrorCode: {socketEx.ErrorCode}";

                Console.WriteLine(errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when this call created the directory. If it already exists the result
        /// is false, the same as for a failure, so false does not mean the directory is missing.
        /// SuppressMessage only controls the console line for the already-exists case.
        /// </summary>
        public static bool CreateSFTPDirectory(SFTPCredentials creds, string directoryPath, bool SuppressMessage = false)
        {
            bool success = false;

            try
            {
                GC.Collect();

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();

                    // Check if the directory already exists
                    if (!sftp.Exists(directoryPath))
                    {
                        // If the directory doesn't exist, create it
                        sftp.CreateDirectory(directoryPath);
                        success = true;
                    }
                    else
                    {
                        // Only this console line depends on SuppressMessage. The return value is
                        // false either way.
                        if (!SuppressMessage)
                            Console.WriteLine($"The remote directory {directoryPath} already exists.");
                    }
                }
            }
            catch (Exception)
            {
                // Handle any exceptions
            }

            return success;
        }
        /// <summary>
        /// Async form of CreateSFTPDirectory with input validation. Here SuppressMessage has no
        /// default and must be passed explicitly. Invalid input, an existing directory and
        /// connection errors all return false.
        /// </summary>
        public static async Task<bool> CreateSFTPDirectoryAsync(SFTPCredentials creds, string directoryPath, bool SuppressMessage)
        {
            try
            {
                // Validate credentials and input parameters
                if (string.IsNullOrEmpty(creds.Host) || creds.Port <= 0 || string.IsNullOrEmpty(creds.UserName) || string.IsNullOrEmpty(creds.Password))
                    throw new ArgumentException("Invalid SFTP credentials provided.");

                if (string.IsNullOrEmpty(directoryPath))
                    throw new ArgumentException("Directory path cannot be empty.");

                bool success = false;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        sftp.Connect();

                        // Check if the directory already exists
                        if (!sftp.Exists(directoryPath))
                        {
                            sftp.CreateDirectory(directoryPath);
                            // success is set only when CreateDirectory returns without throwing.
                            // If it throws, the catch returns false.
                            success = true;
                        }
                        else if (!SuppressMessage)
                        {
                            Console.WriteLine($"The remote directory {directoryPath} already exists.");
                        }

                        sftp.Disconnect();
                    });

                    return success;
                }
            }
            catch (Exception e)
            {
                // Log detailed error information to the console
                string errorMessage = $"CreateSFTPDirectory failed: {e.Message}\nType: {e.GetType().FullName}";
                if (e is System.Net.Sockets.SocketException socketEx)
                    errorMessage += $"\nSocket ErrorCode: {socketEx.ErrorCode}";

                Console.WriteLine(errorMessage);

                return false;
            }
        }

        /// <summary>
        /// Returns true only when directoryPath existed and DeleteDirectory returned without
        /// throwing. A missing directory and any exception both give false.
        /// </summary>
        public static bool DeleteSFTPDirectory(SFTPCredentials creds, string directoryPath)
        {
            bool success = false;

            try
            {
                GC.Collect();

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();

                    // Check if the directory exists before attempting to delete it
                    if (sftp.Exists(directoryPath))
                    {
                        // Delete the directory
                        sftp.DeleteDirectory(directoryPath);
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
                // Handle any exceptions
            }

            return success;
        }
        /// <summary>
        /// Async form of DeleteSFTPDirectory with the same input validation as the other async
        /// helpers. Every failure is logged to the console and returned as false.
        /// </summary>
        public static async Task<bool> DeleteSFTPDirectoryAsync(SFTPCredentials creds, string directoryPath)
        {
            try
            {
                // Validate credentials and input parameters
                if (string.IsNullOrEmpty(creds.Host) || creds.Port <= 0 || string.IsNullOrEmpty(creds.UserName) || string.IsNullOrEmpty(creds.Password))
                    throw new ArgumentException("Invalid SFTP credentials provided.");

                if (string.IsNullOrEmpty(directoryPath))
                    throw new ArgumentException("Directory path cannot be empty.");

                bool success = false;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        sftp.Connect();

                        // Check if the directory exists before attempting to delete it
                        if (sftp.Exists(directoryPath))
                        {
                            sftp.DeleteDirectory(directoryPath);
                            // success is set only after DeleteDirectory returns. A server refusal
                            // throws and is caught below.
                            success = true;
                        }

                        sftp.Disconnect();
                    });

                    return success;
                }
            }
            catch (Exception e)
            {
                // Log detailed error information to the console
                string errorMessage = $"DeleteSFTPDirectory failed: {e.Message}\nType: {e.GetType().FullName}";
                if (e is System.Net.Sockets.SocketException socketEx)
                    errorMessage += $"\nSocket ErrorCode: {socketEx.ErrorCode}";

                Console.WriteLine(errorMessage);

                return false;
            }
        }

        /// <summary>
        /// Deletes DestinationPath + filename if it exists. It returns false for a missing file and
        /// for any failure, because errors are swallowed.
        /// </summary>
        public static bool DeleteSFTPFile(SFTPCredentials creds, string filename, string DestinationPath)
        {
            bool success = false;

            try
            {
                GC.Collect();

                var spRemote = DestinationPath + filename;

                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();
                    if (sftp.Exists(spRemote))
                    {
                        // The existence check runs before the delete, so a missing file gives
                        // false rather than an exception.
                        sftp.DeleteFile(spRemote);
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
            }


            return success;
        }
        /// <summary>
        /// Static field initializers run in textual order. Each field below reads the ones above
        /// it, so moving them around would make them read null.
        /// </summary>
        private static string sbase = "SALT_PLACEHOLDER!SALT_PLACEHOLDER!";
        /// <summary>
        /// Splitting on '!' yields one element per separated part. Only the first two elements are
        /// used below.
        /// </summary>
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Puts 'k' in front of the first part with its first character dropped. That part must not
        /// be empty, otherwise Substring throws in the type initializer and every member of this
        /// class fails on first use.
        /// </summary>
        private static string sb2 = 'k' + sb1[0].Substring(1, sb1[0].Length - 1);
        /// <summary>
        /// In the format string, {1} is 'c' and {0} is the second part without its first character,
        /// so 'c' replaces that first character.
        /// </summary>
        private static string sb3 = string.Format("{1}{0}", sb1[1].Substring(1, sb1[1].Length - 1), 'c');
        /// <summary>
        /// The result is sb2 followed by sb3, since {1} comes first in the format string.
        /// </summary>
        private static string salt = string.Format("{1}{0}", sb3, sb2);
    }
}
