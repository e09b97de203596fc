/*
 * Runs a loopback HTTP server for the tests and sets it as the process's http_proxy at module
 * load. Start binds a free port and accepts each connection on a background thread, passing it to
 * a pool thread. Handle reads one request, picks a reply by its path, writes it and closes the
 * socket. Proxied requests carry absolute URLs, so Handle routes on host plus path; direct
 * requests carry only a path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

/// <summary>A small HTTP server on 127.0.0.1 for the network utilities' tests. It is also the proxy
/// (the http_proxy setting) that IPUtil's request to the IP tracer page goes through.</summary>
public static class LocalServer
{
    /// <summary>
    /// Set once by Start to the port the OS picked; tests build direct URLs from it.
    /// </summary>
    public static int Port;

    /// <summary>
    /// Canned reply for the tracer request: one table of IP and location rows, sent as the whole
    /// body.
    /// </summary>
    public const string TRACER_PAGE =
        "<html><table><tr><td id=\"ipinfo\" style=\"padding-right:10px;vertical-align:top;width:380px\"><table>\r\n" +
        "<tr><th>My IP address [<a href=\"/host/\" target=\"_self\">?</a>]:</th><td><span class=\"ip\">10.20.30.40</span></td></tr>\r\n" +
        "<tr><th>My IP country code:</th><td>NO</td></tr>\r\n" +
        "<tr><th>My IP address country:</th><td><span class=\"flag\">Norway</td></tr>\r\n" +
        "<tr><th>My IP address state:</th><td>Oslo County</td></tr>\r\n" +
        "<tr><th>My IP address city:</th><td>Oslo</td></tr>\r\n" +
        "</table></td></tr></table></html>";

    /// <summary>
    /// A module initializer runs before other code in the test assembly, so the proxy variable is
    /// set before any test makes a request.
    /// </summary>
    [ModuleInitializer]
    internal static void Start()
    {
        // Port 0 lets the OS choose a free port, so parallel test runs don't clash.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Only code reading http_proxy after this point sees the server.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
        // Background thread, so the endless accept loop never keeps the test process alive; each
        // client goes to the pool so one slow request doesn't stop accepting.
        new Thread(() => { while (true) { TcpClient c = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(_ => Handle(c)); } }) { IsBackground = true }.Start();
    }

    private static void Handle(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // Request line split on spaces: [0] is the method, [1] the target.
            string[] request = reader.ReadLine().Split(' ');
            int length = 0;
            string line;
            // Headers end at the blank line; only Content-Length is kept, so a request without it
            // has an empty body.
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
            char[] body = new char[length];
            // Read may return fewer chars than asked, so it loops until the whole body is in.
            for (int read = 0; read < length;) read += reader.Read(body, read, length - read);
            string path = request[1].StartsWith("http") ? new Uri(request[1]).Host + new Uri(request[1]).AbsolutePath : request[1];
            string status = "200 OK", text;
            // Exact match for the tracer page; otherwise by suffix, e.g. a POST to /hello gets
            // "hello POST", /echo returns the body, and anything else gets 404 "no".
            if (path == "www.ip-adress.com/ip_tracer/") text = TRACER_PAGE;
            else if (path.EndsWith("/hello")) text = "hello " + request[0];
            else if (path.EndsWith("/echo")) text = new string(body);
            else { status = "404 Not Found"; text = "no"; }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            // Length counts UTF-8 bytes, not chars; Connection: close matches the disposal of the
            // client after this one reply.
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
