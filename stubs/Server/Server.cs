// Stand-in for the game's server: listens on 127.0.0.1 and answers what LevelLoader posts.
// "userinfo" (id, phone, channel) is kept; "buyhf" (id, phone) answers {"id":"…","key":"…"}, a
// phone-credit card's id and key made for that request. Start: dotnet run --project stubs/Server [port]
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public class Server
{
    /// <summary>The user info posted, by user id.</summary>
    public readonly ConcurrentDictionary<string, NameValueCollection> users = new ConcurrentDictionary<string, NameValueCollection>();
    readonly HttpListener listener = new HttpListener();

    public Server(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            NameValueCollection fields = HttpUtility.ParseQueryString(body);
            string answer;
            switch (context.Request.Url.AbsolutePath.Trim('/'))
            {
                case "userinfo":
                    users[fields["id"] ?? ""] = fields;
                    answer = "ok";
                    break;
                case "buyhf":
                    answer = JsonSerializer.Serialize(new { id = Digits(12), key = Digits(16) });
                    break;
                default:
                    context.Response.StatusCode = 404;
                    answer = "";
                    break;
            }
            Console.WriteLine(context.Request.Url.AbsolutePath + " " + body + " -> " + answer);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static string Digits(int count)
    {
        var s = new StringBuilder();
        for (int i = 0; i < count; i++)
            s.Append(RandomNumberGenerator.GetInt32(10));
        return s.ToString();
    }

    public void Stop() { listener.Close(); }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8650;
        new Server(port);
        Console.WriteLine("game server stand-in on 127.0.0.1:" + port);
        Task.Delay(-1).Wait();
    }
}
