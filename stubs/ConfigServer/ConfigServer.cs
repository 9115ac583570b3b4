// Stand-in for the game's config server (config.example) and ad feeds (ads.example): a small HTTP
// server on 127.0.0.1, reached through the standard http_proxy setting so the game's URLs stay as written.
// get_config.php answers this machine's current time and the prices the code already holds as defaults
// (BoosterDataManager.boosterCosts, ResearchModel.gearBuyPrices, UIShopCoins.itemsCoins) in the 48-field
// layout that TimeManager.TryParseConfig reads; the ad feeds answer an empty list, which the code reads
// as "no ads", unless a test's own call has put an answer in ConfigServer.pages.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class ConfigServer
{
    static readonly int[] boosterCosts = { 70, 400, 2700, 300, 1800, 3000, 500, 2000 };
    static readonly int[] gearBuyPrices = { 99, 999 };
    static readonly int[] itemsCoins = { 200, 1000, 2000, 5000, 10000, 20000, 20, 60, 200, 399, 799, 2299, 4799, 10, 10, 10, 10, 10, 10, 10 };

    static TcpListener listener;

    /// <summary>Only a test sets these: answers for the ad feeds and their images, by a part of the path.</summary>
    public static readonly ConcurrentDictionary<string, string> pages = new ConcurrentDictionary<string, string>();

    public static void Main(string[] args)
    {
        int port = Start(args.Length > 0 ? int.Parse(args[0]) : 8790);
        Console.WriteLine("config server stand-in on 127.0.0.1:" + port);
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    /// <summary>Starts listening (port 0 picks a free one) and returns the port.</summary>
    public static int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static string Config()
    {
        var fields = new List<string> { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "1" };
        foreach (int cost in boosterCosts)
        {
            fields.Add("" + cost);
            fields.Add("0");
            fields.Add("0");
        }
        foreach (int price in gearBuyPrices)
        {
            fields.Add("" + price);
        }
        foreach (int coins in itemsCoins)
        {
            fields.Add("" + coins);
        }
        return string.Join("*", fields);
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            string requestLine = reader.ReadLine() ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string[] parts = requestLine.Split(' ');
            string target = parts.Length > 1 ? parts[1] : "/";
            string body = target.Contains("get_config.php") ? Config() : "";
            int status = target.Contains("get_config.php") || target.Contains(".php") ? 200 : 404;
            foreach (var page in pages)
            {
                if (target.Contains(page.Key))
                {
                    body = page.Value;
                    status = 200;
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
