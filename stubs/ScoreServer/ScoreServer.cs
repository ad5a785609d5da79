// Stand-in for the game's high-score server: the two score URLs that bl_GetScores and
// bl_PostScore call, on ASP.NET's own web server. The scores are kept while it runs. Not the real server.
using System.Text.Json;

ScoreServer.Create(args).Run();

public static class ScoreServer {
    public static WebApplication Create(string[] args) {
        WebApplication app = WebApplication.Create(args);
        List<(string username, int score)> scores = new List<(string, int)>();

        app.MapPost("/Games/LD46/bl_PostScore.php", async (HttpRequest request) => {
            IFormCollection form = await request.ReadFormAsync();
            string username = form["username"];
            if (string.IsNullOrEmpty(username) || !int.TryParse(form["score"], out int score))
                return "Error";
            lock (scores)
                scores.Add((username, score));
            return "Done";
        });

        // "Done", then the best ten on the next line as a JSON list.
        app.MapPost("/Games/LD46/bl_GetScores.php", () => {
            lock (scores)
                return "Done\n" + JsonSerializer.Serialize(scores.OrderByDescending(s => s.score).Take(10).Select(s => new { s.username, s.score }));
        });
        return app;
    }
}
