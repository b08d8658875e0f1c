/*
 * Uploads the component's log files to a remote endpoint as multipart posts. It sends either all
 * files in fixed log subfolders or, for episodes, only files created within a date window. All
 * requests go through one static HttpClient that ClientInit replaces, so every instance shares it
 * and it must be set before any upload. Each file is sent under a name built from the machine
 * name, role and a suffix, and files of 11 MB or more are skipped with an error. The episode
 * methods return the UploadComponent with LastUploadDate set, or null when nothing was due.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CentralManagement.Common.Enums;
using log4net;
using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.util;
using AuthServer.Proxy;
using CentralManagement.Models;
using System.IO;
using Newtonsoft.Json;
using LogManager = Velneto.RISr2.Lib.LogWriter.LogManager;

namespace CentralManagement.CommonLogic
{
    public class UploadLogFilesLogic
    {
        public static readonly ILog log = LogManager.GetCachedLogger(CMLoggers.UploadComponent.DisplayName());
        public const string RIS_LOG_FILES_DIRECTORY = "RisLogFiles\\";
        /// <summary>
        /// Shared by all instances, and each ClientInit call replaces it, so the last base URL set
        /// applies to every instance.
        /// </summary>
        private static HttpClient client;

        public UploadLogFilesLogic()
        {
        }
        public UploadLogFilesLogic(String baseUrl)
        {
            ClientInit(baseUrl);
        }
        public static void ClientInit(String baseUrl)
        {
            // Every request passes through CustomDelegatingHandlerTokenRefresher, which wraps a
            // plain HttpClientHandler.
            var messageHandler = new CustomDelegatingHandlerTokenRefresher(new HttpClientHandler());
            client = new HttpClient(messageHandler);
            client.BaseAddress = new Uri(baseUrl);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        ///FOR RIS COMPONENTS
        public async Task UploadLogFilesAsync(String destinationFolder, String smLogs)
        {
            try
            {
                String uri = "/api/UploadLogFilesApi/UploadLogFile";
                String logFilesDirectoryPath = ComponentLogDirectoryLogic.getLogFilesDirectoryPath(ComponentIdentity.getInstance().ComponentRole); //The target folder
                // Relative URIs resolve against BaseAddress. The bare path's leading slash makes
                // it resolve from the host root, while the prefixed form becomes a path under the
                // base address.
                if(!client.BaseAddress.ToString().Contains("localhost"))
                {
                    uri = "EnterpriseManagerWS" + uri;
                }
                // The subfolders are uploaded one after another. A failure rethrown from one skips
                // the remaining ones and ends up in the log here.
                await UploadLogFilesFromFolderPathAsync(logFilesDirectoryPath + "/configured", uri, destinationFolder, "_Configured");
                await UploadLogFilesFromFolderPathAsync(logFilesDirectoryPath + "/core", uri, destinationFolder, "_Core");
                
                // Only the exact, case-sensitive string "Y" turns this on; a null smLogs throws
                // and is logged by the catch.
                if(smLogs.Equals("Y")) //SMLogs
                {
                     await UploadLogFilesFromFolderPathAsync(logFilesDirectoryPath + "/SpeechMagic", uri, destinationFolder, "_SpeechMagic");
                }
            }
            catch (Exception ex)
            {
                log.Error("UploadLogFilesAsync failed: " + ex.ToString());
            }
        }
        public async Task UploadLogFilesFromFolderPathAsync(String logFolderPath, String uri, String destinationFolder, String fileNameSuffix)
        {
            try
            {
                // A missing folder is skipped without error, and only files directly inside it are
                // sent, not those in subfolders.
                if (System.IO.Directory.Exists(logFolderPath))
                {
                    String[] filesToUpload = Directory.GetFiles(logFolderPath);
                    foreach (string fileName in filesToUpload)
                    {

                        await sendLogFileToDestination(fileName, uri, destinationFolder, fileNameSuffix);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("UploadLogFilesFromFolderPathAsync failed: " + ex.ToString());
                throw;
            }
        }

        private async Task sendLogFileToDestination(String fileName, String uri, String destinationFolder, String fileNameSuffix)
        {
            // Example: "app.log" on machine M1 in role RISClient with suffix "_Core" is sent as
            // "app_M1_RISClient_Core.txt". The original extension is always replaced by .txt.
            string fileDestinationName = Path.GetFileNameWithoutExtension(fileName) + "_" + ComponentIdentity.getInstance().MachineName + "_" + ComponentIdentity.getInstance().ComponentRole + fileNameSuffix + ".txt";
            // Sharing ReadWrite and Delete lets the file be read while another process still
            // writes to it or removes it.
            using (var fileStream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
            {
                //File must be smaller than 11MB
                if (fileStream.Length < 11534336)
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    {
                        // The int cast cannot overflow because the size check keeps the length
                        // under 11,534,336 bytes (11 × 1024 × 1024).
                        byte[] fileBytes = binaryReader.ReadBytes((int)fileStream.Length);
                        using (var multipartContent = new MultipartFormDataContent())
                        {
                            multipartContent.Add(new ByteArrayContent(fileBytes), "File");

                            HttpResponseMessage response = await client.PostAsync(uri + "?fileName=" + fileDestinationName + "&destinationFolder=" + destinationFolder + "&machineName=" + ComponentIdentity.getInstance().MachineName, multipartContent);
                            // A non-success status is logged but not thrown, so the remaining
                            // files are still sent and the caller still counts the upload as done.
                            if (!response.IsSuccessStatusCode)
                            {
                                log.Error("sendLogFileToDestination failed: Cannot copy file: " + fileName + ". " + response.ToString());
                            }
                        }
                    }
                }
                else
                {
                    log.Error("sendLogFileToDestination failed: File size is: " + fileStream.Length + ". It's Bigger than 11MB");
                }
            }

        }
        /// END FOR RIS COMPONENTS

        //FOR RIS CLIENT
        public async Task<UploadComponent> UploadEpisodeLogFiles(CmObjects obj, UploadComponent uploadComponent, String initUrl)
        {
            try
            {
                CurrentEpisode currentEpisode = JsonConvert.DeserializeObject<CurrentEpisode>(obj.Value.ToString());
                // The base URL ends with a slash so that relative upload paths resolve beneath the
                // episode's path.
                string baseURL = initUrl + currentEpisode.BaseURL + "/";
                ClientInit(baseURL);
                if (currentEpisode.End == null)   //Episode not ended
                {
                    return await EpisodeNotEnded(currentEpisode, uploadComponent);
                }
                else  //Episode ended
                {
                    return await EpisodeEnded(currentEpisode, uploadComponent);
                }
            }
            catch (Exception ex)
            {
                log.Error("UploadEpisodeLogFiles failed: " + ex.ToString());
                throw;
            }
        }

        public async Task<UploadComponent> EpisodeNotEnded(CurrentEpisode currentEpisode, UploadComponent uploadComponent)
        {
            try
            {
                ///Episode Not Ended - need to upload from last time that CM Save the file, till now
                DateTime? lastUploadDate = uploadComponent.LastUploadDate;    //When the CM really saved the file
                DateTime now = DateTime.Now;
                DateTime start = currentEpisode.Start;
                DateTime fromDate = DateTime.Now;

                if (!lastUploadDate.HasValue && now.Date > start.Date)  //There is no record of uploadLogFiles in SaveEpisodeLogFilesFile and the episode not started today - upload from the start day
                {
                    fromDate = start;
                }
                else if (lastUploadDate.HasValue && now.Date > lastUploadDate.Value.Date) //There is a record of uploadLogFiles in SaveEpisodeLogFilesFile and it's not from today
                {
                    fromDate = lastUploadDate.Value;
                }
                else
                    return null;
                // Only files created from fromDate's day through yesterday are sent, compared by
                // calendar day. Example: an episode started three days ago with no record sends
                // files from the start day to yesterday and stores now. A second call on the same
                // day then finds today's record and returns null.
                await EpisodeUploadLogFilesFromFolderPathAsync(currentEpisode, "/configured", "", fromDate, DateTime.Now.AddDays(-1));
                // If the folder walk throws, this line is skipped and the same window is tried
                // again on the next call.
                uploadComponent.LastUploadDate = now;   //Save file
                return uploadComponent;
            }
            catch (Exception ex)
            {
                log.Error("EpisodeNotEnded failed: " + ex.ToString());
                throw;
            }
        }

        public async Task<UploadComponent> EpisodeEnded(CurrentEpisode currentEpisode, UploadComponent uploadComponent)
        {
            try
            {
                ///Episode is Ended 
                ///If CM uploaded this file at least once - dont upload. 
                ///In addition, the last update is before end of episode, appending the new logs
                ///else: upload from start of episode date
                ///Dont update the log if 3 days passed after end of episode
                DateTime? lastUploadDate = uploadComponent.LastUploadDate;    //When the CM really saved the file

                DateTime now = DateTime.Now;
                DateTime start = currentEpisode.Start;
                DateTime end = currentEpisode.End.Value;
                DateTime fromDate = end;

                // Compared by calendar day: an episode that ended on day D is handled on D, D+1
                // and D+2, and skipped from then on.
                TimeSpan sinceEnd = now.Date - end.Date;
                if (sinceEnd.Days < 3)
                {
                    if (!lastUploadDate.HasValue) //Dont have record of saving file
                    {
                        fromDate = start;
                    }
                    else //Have record
                    {
                        // Example: the episode ended at 12:00. A last upload at 09:00 that day is
                        // earlier, so files from that day to the end day are sent; a last upload
                        // at 13:00 returns null.
                        if (lastUploadDate.Value < end)  //Last upload before episode ended- upload until now
                        {
                            fromDate = lastUploadDate.Value;
                        }
                        else //Last upload after episode ended - dont do anything
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
                // The window ends at the episode's end day, not at today.
                await EpisodeUploadLogFilesFromFolderPathAsync(currentEpisode, "/configured", "", fromDate, end);
                uploadComponent.LastUploadDate = now;   //Save file
                return uploadComponent;
            }
            catch (Exception ex)
            {
                log.Error("EpisodeEnded failed: " + ex.ToString());
                throw;
            }
        }

        private async Task EpisodeUploadLogFilesFromFolderPathAsync(CurrentEpisode currentEpisode, String logFolder, String fileNameSuffix, DateTime fromDate, DateTime toDate)
        {
            try
            {
                String logFilesDirectoryPath = ComponentLogDirectoryLogic.getLogFilesDirectoryPath(ComponentIdentity.getInstance().ComponentRole) + logFolder; //The target folder
                if (System.IO.Directory.Exists(logFilesDirectoryPath))
                {
                    string uri = "/api/UploadLogFilesApi/UploadLogFile";
                    if (!client.BaseAddress.ToString().Contains("localhost"))
                    {
                        uri = "EnterpriseManagerWS" + uri;
                    }

                    // Each episode gets its own server folder: its start time formatted as
                    // yyyyMMdd_HHmmss, appended directly to DestinationFolder.
                    var destinationFolder = currentEpisode.DestinationFolder + "Episode_" + currentEpisode.Start.ToString("yyyyMMdd_HHmmss");

                    String[] filesToUpload = Directory.GetFiles(logFilesDirectoryPath);
                    foreach (string fileName in filesToUpload)
                    {
                        // If the file is created in during the episode
                        System.IO.FileInfo file = new System.IO.FileInfo(fileName);
                        // Both bounds are inclusive and compare only the date parts, so the times
                        // within those days don't matter.
                        if (file.CreationTime.Date >= fromDate.Date && file.CreationTime.Date <= toDate.Date)
                        {
                            // Both callers pass an empty suffix, so these names end with the role
                            // followed by .txt.
                            await sendLogFileToDestination(fileName, uri, destinationFolder, fileNameSuffix);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("EpisodeUploadLogFilesFromFolderPathAsync failed: " + ex.ToString());
                throw;
            }
        }
    }
}
