// Stand-in for the servers the app calls that can't be had here: the map/weather API
// (/reverse_geocoding/v3/, /weather/v1/, /weather_abroad/v1/) and the watch-face host (/ClockJL/...).
// Not rebuilt: a small HTTP server on 127.0.0.1 that computes each answer from its data files
// (districts.csv, weather.csv, the face folders under ClockJL/). The app reaches it as an HTTP
// proxy (http_proxy), so requests carry absolute URIs; it routes by path only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Briteren.Servers
{
    public class Server
    {
        // Keeps Chinese text as it is: the app searches the raw reply for it.
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly TcpListener listener;
        readonly string dataDir;
        readonly List<string[]> districts;
        readonly Dictionary<string, string[]> weather;

        public int Port { get; }

        Server(int port, string dataDir)
        {
            this.dataDir = Path.GetFullPath(dataDir);
            districts = ReadCsv("districts.csv");
            weather = ReadCsv("weather.csv").ToDictionary(r => r[0]);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Starts a server on 127.0.0.1 (port 0 picks a free one; see Port). dataDir defaults to the output's data folder.</summary>
        public static Server Start(int port, string dataDir = null)
        {
            var server = new Server(port, dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
            _ = server.AcceptLoop();
            return server;
        }

        public void Stop()
        {
            listener.Stop();
        }

        public static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("BRITEREN_SERVER_PORT");
            int port = string.IsNullOrEmpty(arg) ? 8765 : int.Parse(arg, CultureInfo.InvariantCulture);
            var server = Start(port);
            Console.WriteLine("Serving on http://127.0.0.1:" + server.Port + "/ from " + server.dataDir);
            Task.Delay(-1).Wait();
        }

        List<string[]> ReadCsv(string name)
        {
            return File.ReadAllLines(Path.Combine(dataDir, name), Encoding.UTF8)
                .Where(l => l.Trim() != "" && !l.StartsWith("#"))
                .Select(l => l.Split(','))
                .ToList();
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Handle(client));
            }
        }

        // Reads one request (request line and headers; GET has no body), answers it and closes.
        void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII, false, 1024, true);
                    string line = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string[] parts = (line ?? "").Split(' ');
                    int status;
                    string type;
                    byte[] body;
                    if (parts.Length < 3 || parts[0] != "GET")
                    {
                        (status, type, body) = (400, "text/plain", Encoding.ASCII.GetBytes("bad request"));
                    }
                    else
                    {
                        // An absolute URI (proxy request) or a plain path; the host is ignored.
                        var uri = new Uri(new Uri("http://localhost"), parts[1]);
                        (status, type, body) = Route(Uri.UnescapeDataString(uri.AbsolutePath), ParseQuery(uri.Query));
                    }
                    string head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request") + "\r\n"
                        + "Content-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(body);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Servers: " + e.Message);
                }
            }
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var map = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                map[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return map;
        }

        (int, string, byte[]) Route(string path, Dictionary<string, string> query)
        {
            if (path == "/reverse_geocoding/v3/")
                return JsonReply(ReverseGeocoding(query));
            if (path == "/weather/v1/" || path == "/weather_abroad/v1/")
                return JsonReply(Weather(query));
            if (path.StartsWith("/ClockJL/"))
                return Faces(path);
            return NotFound();
        }

        static (int, string, byte[]) JsonReply(object reply)
        {
            return (200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(reply, Json));
        }

        static (int, string, byte[]) NotFound()
        {
            return (404, "text/plain", Encoding.ASCII.GetBytes("not found"));
        }

        static object Error(int status, string message)
        {
            return new { status, message };
        }

        // Nearest district to location=lat,lng; needs ak and sn (the signature is not checked).
        object ReverseGeocoding(Dictionary<string, string> query)
        {
            if (!query.ContainsKey("ak") || query["ak"] == "")
                return Error(101, "AK missing");
            if (!query.ContainsKey("sn") || query["sn"] == "")
                return Error(211, "SN missing");
            string[] loc = query.TryGetValue("location", out string l) ? l.Split(',') : new string[0];
            if (loc.Length != 2
                || !double.TryParse(loc[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(loc[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
                return Error(2, "location invalid");

            // Columns: name, adcode, country, country_code_iso, province, city, lat, lng.
            string[] d = districts.OrderBy(r => Math.Pow(double.Parse(r[6], CultureInfo.InvariantCulture) - lat, 2)
                + Math.Pow(double.Parse(r[7], CultureInfo.InvariantCulture) - lng, 2)).First();
            return new
            {
                status = 0,
                result = new
                {
                    location = new { lng, lat },
                    formatted_address = d[4] == d[5] ? d[5] + d[0] : d[4] + d[5] + d[0],
                    addressComponent = new { country = d[2], country_code_iso = d[3], province = d[4], city = d[5], district = d[0], adcode = d[1] }
                }
            };
        }

        // Current weather by district_id (an adcode from districts.csv, with its row in weather.csv).
        object Weather(Dictionary<string, string> query)
        {
            query.TryGetValue("district_id", out string id);
            string[] d = districts.FirstOrDefault(r => r[1] == id);
            if (d == null || !weather.TryGetValue(id, out string[] w))
                return Error(1, "district_id invalid");

            // Columns: adcode, text, temp. "text" and "temp" come first in the reply, as the app reads the first of each.
            int temp = int.Parse(w[2], CultureInfo.InvariantCulture);
            return new
            {
                status = 0,
                result = new
                {
                    location = new { country = d[2], province = d[4], city = d[5], name = d[0], id = d[1] },
                    now = new { text = w[1], temp, feels_like = temp }
                },
                message = "success"
            };
        }

        // The face host: a folder path ending in / gets an Apache-style index of its sub-folders,
        // a file path gets the file's bytes; anything else is a 404.
        (int, string, byte[]) Faces(string path)
        {
            string full = Path.GetFullPath(Path.Combine(dataDir, path.TrimStart('/')));
            // The resolved path must stay inside dataDir. For example, /ClockJL/../../x resolves
            // above dataDir, fails this prefix check and gets a 404.
            if (!full.StartsWith(dataDir + Path.DirectorySeparatorChar))
                return NotFound();
            if (path.EndsWith("/") && Directory.Exists(full))
                return (200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(Index(path, full)));
            if (!path.EndsWith("/") && File.Exists(full))
                return (200, path.EndsWith(".jpg") ? "image/jpeg" : "application/octet-stream", File.ReadAllBytes(full));
            return NotFound();
        }

        static string Index(string path, string dir)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2 Final//EN\">\n<html>\n <head>\n  <title>Index of ")
                .Append(path).Append("</title>\n </head>\n <body>\n<h1>Index of ").Append(path).Append("</h1>\n  <table>\n")
                .Append("   <tr><th valign=\"top\"><img src=\"/icons/blank.gif\" alt=\"[ICO]\"></th><th>Name</th><th>Last modified</th><th>Size</th><th>Description</th></tr>\n")
                .Append("   <tr><th colspan=\"5\"><hr></th></tr>\n")
                .Append("<tr><td valign=\"top\"><img src=\"/icons/back.gif\" alt=\"[PARENTDIR]\"></td><td><a href=\"../\">Parent Directory</a></td><td>&nbsp;</td><td align=\"right\">  - </td><td>&nbsp;</td></tr>\n");
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(s => s, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(sub);
                string time = Directory.GetLastWriteTimeUtc(sub).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                html.Append("<tr><td valign=\"top\"><img src=\"/icons/folder.gif\" alt=\"[DIR]\"></td><td><a href=\"")
                    .Append(name).Append("/\">").Append(name).Append("/</a></td><td align=\"right\">").Append(time)
                    .Append("  </td><td align=\"right\">  - </td><td>&nbsp;</td></tr>\n");
            }
            html.Append("   <tr><th colspan=\"5\"><hr></th></tr>\n</table>\n</body></html>\n");
            return html.ToString();
        }
    }
}
