/*
 * Exercises UploadLogFilesLogic against the upload API running in-process on a loopback port. One
 * UploadServiceFixture is shared by the class, so each test's constructor clears its recorded
 * paths. Tests upload the component log folders with UploadLogFilesAsync or an episode with
 * UploadEpisodeLogFiles, then read what the API wrote under dest. Uploaded names are
 * base_machine_role, plus the source folder for folder uploads, with a .txt extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CentralManagement.Models;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Xunit;

namespace CentralManagement.CommonLogic.Tests
{
    /// <summary>
    /// Runs the upload service stand-in on a loopback port and records the paths it was called on.
    /// </summary>
    public sealed class UploadServiceFixture : IDisposable
    {
        public readonly List<string> Paths = new List<string>();
        public readonly int Port;
        private readonly WebApplication app;

        public UploadServiceFixture()
        {
            // Port 0 lets the system choose a free port, which is read back from app.Urls once
            // started; warning-level logging keeps test output short.
            app = UploadLogFilesApi.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            // Records each request's path so the tests can check which of the two routes the
            // client chose.
            app.Use((context, next) =>
            {
                Paths.Add(context.Request.Path);
                return next();
            });
            app.StartAsync().GetAwaiter().GetResult();
            Port = new Uri(app.Urls.First()).Port;
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    public class UploadLogFilesLogicTests : RisFolderTest, IClassFixture<UploadServiceFixture>
    {
        private readonly UploadServiceFixture service;
        private readonly string destination;

        public UploadLogFilesLogicTests(UploadServiceFixture service)
        {
            this.service = service;
            // The fixture outlives each test, so the previous test's paths are dropped here.
            service.Paths.Clear();
            destination = Path.Combine(Root, "dest") + Path.DirectorySeparatorChar;
        }

        private void WriteComponentLogs()
        {
            // Non-text bytes show that uploaded content arrives byte for byte.
            File.WriteAllBytes(WriteFile("WCF/log/configured/app.log", ""), new byte[] { 0, 1, 254, 255 });
            WriteFile("WCF/log/core/core.log", "core");
            WriteFile("WCF/log/SpeechMagic/sm.log", "sm");
        }

        private Task<UploadComponent> UploadEpisode(DateTime start, DateTime? end, DateTime? lastUploadDate)
        {
            CurrentEpisode episode = new CurrentEpisode { BaseURL = "localhost:" + service.Port, Start = start, End = end, DestinationFolder = destination };
            CmObjects cmObject = new CmObjects { Value = JsonConvert.SerializeObject(episode) };
            return new UploadLogFilesLogic().UploadEpisodeLogFiles(cmObject, new UploadComponent { LastUploadDate = lastUploadDate }, "http://");
        }

        private string EpisodeFolder(DateTime start)
        {
            // A start of 5 March 2020 14:30:00, for example, gives dest/Episode_20200305_143000.
            return destination + "Episode_" + start.ToString("yyyyMMdd_HHmmss");
        }

        [Fact]
        public async Task UploadsTheComponentLogFolders()
        {
            WriteComponentLogs();

            await new UploadLogFilesLogic("http://localhost:" + service.Port + "/").UploadLogFilesAsync(destination, "Y");

            Assert.Equal(new byte[] { 0, 1, 254, 255 }, File.ReadAllBytes(destination + "app_M1_VoiceRecognitionWCF_Configured.txt"));
            Assert.Equal("core", File.ReadAllText(destination + "core_M1_VoiceRecognitionWCF_Core.txt"));
            Assert.Equal("sm", File.ReadAllText(destination + "sm_M1_VoiceRecognitionWCF_SpeechMagic.txt"));
            // Calls through a localhost URL use the root route only.
            Assert.All(service.Paths, path => Assert.Equal("/api/UploadLogFilesApi/UploadLogFile", path));
        }

        [Fact]
        public async Task OtherHostsUseTheEnterpriseManagerWSPathAndSpeechMagicGoesOnlyForY()
        {
            WriteComponentLogs();

            await new UploadLogFilesLogic("http://127.0.0.1:" + service.Port + "/").UploadLogFilesAsync(destination, "N");

            Assert.Equal(new[] { "app_M1_VoiceRecognitionWCF_Configured.txt", "core_M1_VoiceRecognitionWCF_Core.txt" },
                Directory.GetFiles(destination).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal(2, service.Paths.Count(path => path == "/EnterpriseManagerWS/api/UploadLogFilesApi/UploadLogFile"));
        }

        [Fact]
        public async Task EndedEpisodeUploadsItsDaysAndReturnsTheNewUploadDate()
        {
            WriteFile("WCF/log/configured/episode.log", "episode");
            DateTime start = DateTime.Now.AddDays(-1);

            UploadComponent uploaded = await UploadEpisode(start, DateTime.Now, null);

            Assert.Equal("episode", File.ReadAllText(Path.Combine(EpisodeFolder(start), "episode_M1_VoiceRecognitionWCF.txt")));
            Assert.True(uploaded.LastUploadDate > start);
        }

        [Fact]
        public async Task RunningEpisodeUploadsFromItsStartDayUpToYesterday()
        {
            WriteFile("WCF/log/configured/before.log", "before", 4);
            WriteFile("WCF/log/configured/during.log", "during", 2);
            WriteFile("WCF/log/configured/today.log", "today");

            // An episode that starts today and has no end leaves no past day to upload, so null
            // comes back and dest is never created.
            Assert.Null(await UploadEpisode(DateTime.Now, null, null));
            Assert.False(Directory.Exists(destination));

            DateTime start = DateTime.Now.AddDays(-3);
            // The window runs from three days ago up to yesterday: during.log at two days is in,
            // while before.log at four days and today.log are out.
            Assert.NotNull(await UploadEpisode(start, null, null));
            Assert.Equal(new[] { "during_M1_VoiceRecognitionWCF.txt" }, Directory.GetFiles(EpisodeFolder(start)).Select(Path.GetFileName));
        }

        [Fact]
        public async Task EndedEpisodeIsNotUploadedThreeDaysAfterItsEndOrAfterALaterUpload()
        {
            WriteFile("WCF/log/configured/episode.log", "episode", 4);
            DateTime end = DateTime.Now.AddDays(-3);

            // The first episode ended three days ago and is skipped. The second ended yesterday
            // but was already uploaded now, after its end, so it is skipped too.
            Assert.Null(await UploadEpisode(end.AddDays(-1), end, null));
            Assert.Null(await UploadEpisode(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1), DateTime.Now));
            Assert.False(Directory.Exists(destination));
        }
    }
}
