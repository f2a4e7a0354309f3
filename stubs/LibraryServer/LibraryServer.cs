// Stand-in for the online library's server (it can't be had here): on 127.0.0.1, it signs users in against
// users.txt ("name password" a line), answers the subscription check (not active, unless a test sets it), lists
// the songs of its songs folder by search text, 15 to a page, and serves their files and 150x150 thumbnails.
// Its protocol, as BibliotekManager speaks it:
//   POST login (form user, password)        -> 200 the session token, or 401 the reason
//   GET subscription?session=T              -> 200 "active" or "inactive", or 401 the reason
//   GET songs?session=T&query=Q&page=N      -> 200 the number of pages, then one song file name a line
//   GET files/NAME?session=T                -> 200 the song (NAME.pelrira) or its thumbnail (NAME-150x150.png)
// songs and files need a session whose subscription is active (403 otherwise).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using SkiaSharp;

namespace Host
{
    public static class LibraryServer
    {
        const int SONGS_PER_PAGE = 15;
        const string THUMBNAIL = "-150x150.png";

        static readonly string folder = Path.Combine(AppContext.BaseDirectory, "LibraryServer");
        static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        static readonly HashSet<string> subscribers = new HashSet<string>();
        static string baseURL;

        /// <summary>
        /// Starts the server once, on a free port of 127.0.0.1, and returns its base address.
        /// </summary>
        public static string Start()
        {
            lock (sessions)
            {
                if (baseURL != null)
                    return baseURL;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                baseURL = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(baseURL);
                listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext context = await listener.GetContextAsync();
                        _ = Task.Run(() => answer(context));
                    }
                });
                return baseURL;
            }
        }

        /// <summary>
        /// Makes the user's subscription active or not; only a test does this.
        /// </summary>
        public static void SetSubscription(string user, bool active)
        {
            lock (sessions)
            {
                if (active)
                    subscribers.Add(user);
                else
                    subscribers.Remove(user);
            }
        }

        static void answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
            int status = 200;
            byte[] body;
            string user;
            bool subscribed;
            lock (sessions)
            {
                sessions.TryGetValue(request.QueryString["session"] ?? "", out user);
                subscribed = user != null && subscribers.Contains(user);
            }

            if (path == "login" && request.HttpMethod == "POST")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                if (checkPassword(form["user"], form["password"]))
                {
                    string token = Guid.NewGuid().ToString("N");
                    lock (sessions)
                        sessions[token] = form["user"];
                    body = text(token);
                }
                else
                {
                    status = 401;
                    body = text("Wrong email or password");
                }
            }
            else if (user == null)
            {
                status = 401;
                body = text("Not signed in");
            }
            else if (path == "subscription")
            {
                body = text(subscribed ? "active" : "inactive");
            }
            else if (!subscribed)
            {
                status = 403;
                body = text("Subscription not active");
            }
            else if (path == "songs")
            {
                string query = request.QueryString["query"] ?? "";
                List<string> songs = Directory.GetFiles(Path.Combine(folder, "songs"), "*.pelrira")
                    .Select(Path.GetFileName)
                    .Where(name => name.Contains(query, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(name => name, StringComparer.Ordinal)
                    .ToList();
                int pages = Math.Max(1, (songs.Count + SONGS_PER_PAGE - 1) / SONGS_PER_PAGE);
                int page = int.TryParse(request.QueryString["page"], out int n) ? n : 0;
                body = text(pages + "\n" + string.Join("\n", songs.Skip(page * SONGS_PER_PAGE).Take(SONGS_PER_PAGE)));
            }
            else
            {
                body = path.StartsWith("files/") ? file(Path.GetFileName(path)) : null;
                if (body == null)
                {
                    status = 404;
                    body = text("Not found");
                }
            }

            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static bool checkPassword(string user, string password)
        {
            return File.ReadAllLines(Path.Combine(folder, "users.txt"))
                .Select(line => line.Split(' '))
                .Any(words => words.Length == 2 && words[0] == user && words[1] == password);
        }

        static byte[] text(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// A song's bytes, or its thumbnail drawn from its name; null when there is no such song.
        /// </summary>
        static byte[] file(string name)
        {
            string song = Path.Combine(folder, "songs", name.EndsWith(THUMBNAIL) ? name.Substring(0, name.Length - THUMBNAIL.Length) + ".pelrira" : name);
            if (!File.Exists(song))
                return null;
            if (!name.EndsWith(THUMBNAIL))
                return File.ReadAllBytes(song);
            string title = Path.GetFileNameWithoutExtension(song);
            using (var bitmap = new SKBitmap(150, 150))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { Color = SKColors.White, TextSize = 16, IsAntialias = true, TextAlign = SKTextAlign.Center })
            {
                canvas.Clear(new SKColor(0x40, 0x60, 0x80));
                canvas.DrawText(title, 75, 80, paint);
                using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    return png.ToArray();
            }
        }
    }
}
