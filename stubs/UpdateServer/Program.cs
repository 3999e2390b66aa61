// Stand-in for the maker's update server that Galtenex.Start's Downloader calls (Settings.Latest_Revision_URL).
// Serves from the folder given by --data: Ping answers 200; GetVersion sends the header ClientVersion read from version.txt;
// GetResource sends the sub-folder named by ResourceName packed as a zip, or 404 when there is none.
// Start: dotnet run --project stubs/UpdateServer -- --urls http://127.0.0.1:5080 --data <folder>
using System.IO.Compression;

var app = WebApplication.Create(args);
string dataFolder = app.Configuration["data"];

app.Map("/Ping", () => Results.Ok());

app.Map("/GetVersion", (HttpContext context) =>
{
    context.Response.Headers["ClientVersion"] = File.ReadAllText(Path.Combine(dataFolder, "version.txt")).Trim();
});

app.Map("/GetResource", (string resourceName) =>
{
    string folder = Path.Combine(dataFolder, resourceName);
    if (!Directory.Exists(folder))
    {
        return Results.NotFound();
    }

    var zip = new MemoryStream();
    ZipFile.CreateFromDirectory(folder, zip);
    zip.Position = 0;
    return Results.File(zip, "application/zip", resourceName + ".zip");
});

app.Run();
