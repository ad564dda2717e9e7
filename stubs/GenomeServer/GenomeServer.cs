// Stand-in of the servers the scripts call (genome-server.example, argv.example, 3dgv.example, genome-viewer.example,
// api.example, localhost:5000), written for this project: on 127.0.0.1 at the port given, it serves the files of the
// folder given, takes the email form, answers the gene-to-disease API from the folder's GeneDiseases.json and gives
// the sign-in a token. Usage: GenomeServer PORT FOLDER (port 0 picks a free one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GenomeServer
{
    public static class Server
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: GenomeServer PORT FOLDER");
                return 1;
            }
            WebApplication app = Start(port, args[1]);
            Console.WriteLine("Serving " + Path.GetFullPath(args[1]) + " at " + app.Urls.First());
            app.WaitForShutdown();
            return 0;
        }

        public static WebApplication Start(int port, string folder)
        {
            folder = Path.GetFullPath(folder);
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            app.MapGet("/api/diseases", (string genes) => Results.Json(new { diseases = Diseases(folder, genes ?? "") }));
            app.MapPost("/api/email/email.php", (HttpRequest request) => Email(folder, request));
            app.MapPost("/mobile/auth/login_register", () => Results.Json(new { access_token = Guid.NewGuid().ToString("N") }));
            app.MapGet("/{**path}", (string path) => Serve(folder, path ?? ""));
            app.Start();
            return app;
        }

        // A file of the folder; a database version's files (api/databases/VERSION/...) that the folder does not hold
        // there are those of its "Genome Database"
        static IResult Serve(string folder, string path)
        {
            string file = Inside(folder, path);
            Match version = Regex.Match(path, "^api/databases/[^/]+/(.+)$");
            if (!System.IO.File.Exists(file) && version.Success)
                file = Inside(folder, "Genome Database/" + version.Groups[1].Value);
            return System.IO.File.Exists(file) ? Results.File(file, "text/plain") : Results.NotFound();
        }

        static string Inside(string folder, string path)
        {
            string file = Path.GetFullPath(Path.Combine(folder, path));
            return file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? file : "";
        }

        // Each asked gene that has diseases, with their names as the list text the app takes apart:
        // {"Gene": "TPO", "DiseaseNames": "[\"Thyroid dyshormonogenesis 2A\"]"}
        static List<object> Diseases(string folder, string genes)
        {
            string file = Path.Combine(folder, "GeneDiseases.json");
            JsonObject diseaseGenes = System.IO.File.Exists(file) ? JsonNode.Parse(System.IO.File.ReadAllText(file))["DiseaseGenes"].AsObject() : new JsonObject();
            List<object> answer = new List<object>();
            foreach (string gene in genes.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                List<string> names = diseaseGenes.Where(d => d.Value.AsArray().Any(g => (string)g == gene)).Select(d => "\"" + d.Key + "\"").ToList();
                if (names.Count > 0)
                    answer.Add(new Dictionary<string, string> { ["Gene"] = gene, ["DiseaseNames"] = "[" + string.Join(", ", names) + "]" });
            }
            return answer;
        }

        // Keeps each email as Emails/N/ with its fields in message.txt and its attached files
        static async Task<IResult> Email(string folder, HttpRequest request)
        {
            IFormCollection form = await request.ReadFormAsync();
            string emails = Path.Combine(folder, "Emails");
            string message = Path.Combine(emails, (Directory.Exists(emails) ? Directory.GetDirectories(emails).Length + 1 : 1).ToString());
            Directory.CreateDirectory(message);
            await System.IO.File.WriteAllLinesAsync(Path.Combine(message, "message.txt"), form.Select(field => field.Key + ": " + field.Value));
            foreach (IFormFile attached in form.Files)
            {
                using FileStream stream = System.IO.File.Create(Path.Combine(message, Path.GetFileName(attached.FileName)));
                await attached.CopyToAsync(stream);
            }
            return Results.Text("Message sent");
        }
    }
}
