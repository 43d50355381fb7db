// Stand-in for the studio's web server, which receives the game's feedback and debug screenshots.
// Not the real server: it stores what arrives in a folder and answers "true" or "false".
// The game reaches it through http_proxy=http://127.0.0.1:PORT, so routes match on the path only.

int port = 8080;
string folder = "feedback-received";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--dir") folder = args[++i];
}

var app = FeedbackServerApp.Build(port, folder);
await app.StartAsync();
Console.WriteLine($"Feedback server stand-in listening on http://127.0.0.1:{port}, storing into {Path.GetFullPath(folder)}");
Console.Out.Flush();
await app.WaitForShutdownAsync();

public static class FeedbackServerApp
{
    private static int counter;

    public static WebApplication Build(int port, string folder)
    {
        folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(folder);

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(System.Net.IPAddress.Loopback, port));
        var app = builder.Build();

        app.MapPost("/feedback.php", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType || !(await request.ReadFormAsync()).ContainsKey("feedback"))
                return Answer("feedback.php: field 'feedback' missing", false);
            string name = $"feedback_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Interlocked.Increment(ref counter)}.txt";
            await File.WriteAllTextAsync(Path.Combine(folder, name), request.Form["feedback"].ToString());
            return Answer("feedback.php: stored " + name, true);
        });

        app.MapPost("/feedbackScreenshot.php", async (HttpRequest request) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.GetFile("feedbackScreenshot") : null;
            if (file == null)
                return Answer("feedbackScreenshot.php: file 'feedbackScreenshot' missing", false);
            string name = Path.GetFileName(file.FileName ?? "");
            if (name == "")
                name = $"screenshot_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Interlocked.Increment(ref counter)}.png";
            using (var stream = File.Create(Path.Combine(folder, name)))
                await file.CopyToAsync(stream);
            return Answer($"feedbackScreenshot.php: stored {name} ({file.Length} bytes)", true);
        });

        return app;
    }

    private static IResult Answer(string log, bool ok)
    {
        Console.WriteLine(log);
        Console.Out.Flush();
        return Results.Text(ok ? "true" : "false", "text/plain");
    }
}
