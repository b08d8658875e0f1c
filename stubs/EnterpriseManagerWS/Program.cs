// Stand-in for the Central Management web service (EnterpriseManagerWS): only its UploadLogFile
// API, which writes each uploaded log file to destinationFolder/fileName.
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

UploadLogFilesApi.Build(args).Run();

public static class UploadLogFilesApi
{
    #region Public methods
    /// <summary>
    /// Serves the API at the root and under the EnterpriseManagerWS path that remote hosts use.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        app.MapPost("/api/UploadLogFilesApi/UploadLogFile", UploadLogFile);
        app.MapPost("/EnterpriseManagerWS/api/UploadLogFilesApi/UploadLogFile", UploadLogFile);
        return app;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// The multipart part named File has no file name, so it is read as raw bytes rather than as a
    /// form field.
    /// </summary>
    private static async Task<IResult> UploadLogFile(HttpRequest request, string fileName, string destinationFolder, string machineName)
    {
        MediaTypeHeaderValue contentType;
        if (!MediaTypeHeaderValue.TryParse(request.ContentType, out contentType) || !contentType.Boundary.HasValue)
        {
            return Results.BadRequest("A multipart body is expected; sent by " + machineName);
        }
        MultipartReader reader = new MultipartReader(HeaderUtilities.RemoveQuotes(contentType.Boundary).Value, request.Body);
        MultipartSection section;
        while ((section = await reader.ReadNextSectionAsync()) != null)
        {
            if (HeaderUtilities.RemoveQuotes(section.GetContentDispositionHeader()?.Name ?? "").Equals("File"))
            {
                Directory.CreateDirectory(destinationFolder);
                using (FileStream file = File.Create(Path.Combine(destinationFolder, fileName)))
                {
                    await section.Body.CopyToAsync(file);
                }
                return Results.Ok();
            }
        }
        return Results.BadRequest("The multipart part File is missing; sent by " + machineName);
    }
    #endregion
}
