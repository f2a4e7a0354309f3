// Stand-in for the soundfont download site (FileManagerPlatform.URL_DOWNLOAD_SOUNDFONTS_APP), which can't be had:
// an HTTP server on 127.0.0.1, on a free port, that serves list.html (one file name a line) and the soundfonts it
// names. site/TestOrgan.sf2 holds one preset, "Test Organ" (bank 0, program 19), a looped tone made with a
// python script (RIFF sfbk: one 84-point cycle of fundamental, octave and twelfth, repeated 8 times).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Host
{
    public static class SoundfontSite
    {
        /// <summary>
        /// The environment variable the app reads the site's address from.
        /// </summary>
        public const string Setting = "WELTERIX_SOUNDFONT_SITE";

        /// <summary>
        /// The files the site serves, by name: site/list.html and site/TestOrgan.sf2.
        /// </summary>
        public static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        static HttpListener listener;

        /// <summary>
        /// The site's address, e.g. http://127.0.0.1:40123/ (null until started).
        /// </summary>
        public static string Url { get; private set; }

        /// <summary>
        /// Starts the site once, on a free port, and returns its address.
        /// </summary>
        public static string Start()
        {
            if (listener != null)
                return Url;
            Assembly assembly = typeof(SoundfontSite).Assembly;
            foreach (string name in new[] { "list.html", "TestOrgan.sf2" })
            {
                using (Stream stream = assembly.GetManifestResourceStream("SoundfontSite/" + name))
                using (MemoryStream data = new MemoryStream())
                {
                    stream.CopyTo(data);
                    Files[name] = data.ToArray();
                }
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(answer, null);
            return Url;
        }

        static void answer(IAsyncResult result)
        {
            HttpListenerContext context = listener.EndGetContext(result);
            listener.BeginGetContext(answer, null);
            HttpListenerResponse response = context.Response;
            if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out byte[] data))
            {
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            else
                response.StatusCode = 404;
            response.Close();
        }
    }
}
