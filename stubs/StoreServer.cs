// Stand-in for the book store's API (POST /<host>/itbook/), the download bucket and the version catalog
// (GET /<host>/<path> served from <folder>/<host>/<path>). The billing side answers unpaid: a customer has
// no order lines unless a test adds one. Replies of the API are AES-encrypted as AgeSelectorScript.AES_Decrypt reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public class StoreServer
{
    const string Salt = "SALT_PLACEHOLDER";

    class Account { public int id; public string email, password; }

    class OrderLine
    {
        public int id, customer;
        public string isbn, book;
        public long expiration;
        public List<string> devices = new List<string>();
    }

    readonly object sync = new object();
    readonly List<Account> accounts = new List<Account>();
    readonly List<OrderLine> orders = new List<OrderLine>();
    readonly HttpListener listener = new HttpListener();
    readonly string folder;
    int nextCustomer = 1, nextOrder = 100;

    public StoreServer(int port, string folder)
    {
        this.folder = Path.GetFullPath(folder);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    public int AddAccount(string email, string password)
    {
        lock (sync)
        {
            accounts.Add(new Account { id = nextCustomer, email = email, password = password });
            return nextCustomer++;
        }
    }

    /// <summary>Test-only: a paid order line for the customer, already on the given devices. Returns id_order_detail.</summary>
    public int AddOrderLine(int customer, string isbn, string book, long expiration, params string[] devices)
    {
        lock (sync)
        {
            var line = new OrderLine { id = nextOrder++, customer = customer, isbn = isbn, book = book, expiration = expiration };
            line.devices.AddRange(devices);
            orders.Add(line);
            return line.id;
        }
    }

    /// <summary>The devices now registered on an order line.</summary>
    public string[] Devices(int orderLine)
    {
        lock (sync) return orders.First(o => o.id == orderLine).devices.ToArray();
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        try
        {
            string[] parts = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/').Split('/', 2);
            byte[] body = null;
            if (context.Request.HttpMethod == "POST" && parts.Length == 2 && parts[1] == "itbook/")
            {
                string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                var form = text.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                    .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
                lock (sync) body = Encrypt(Api(form));
            }
            else if (context.Request.HttpMethod == "GET" && parts.Length == 2)
            {
                string path = Path.GetFullPath(Path.Combine(folder, parts[0], parts[1]));
                if (path.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(path)) body = File.ReadAllBytes(path);
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }
        catch (Exception) { context.Response.Abort(); }
    }

    string Api(Dictionary<string, string> f)
    {
        string Get(string key) => f.TryGetValue(key, out var v) ? v : "";
        string token = Get("token");
        switch (Get("function"))
        {
            case "getUser":
                var account = accounts.FirstOrDefault(a => a.email == Get("user") && Md5(Salt + a.password) == Get("passwd"));
                if (account == null || token != Md5(Salt + Get("user") + Get("passwd"))) return "[]";
                return "[{\"id_customer\":\"" + account.id + "\"}]";
            case "getBooksBought":
                if (token != Md5(Salt + Get("id_customer"))) return "[]";
                return JsonSerializer.Serialize(orders.Where(o => o.customer.ToString() == Get("id_customer")).Select(o => new
                {
                    id_order_detail = o.id.ToString(), id_product = o.id.ToString(), isbn = o.isbn, book = o.book,
                    expiration = o.expiration.ToString(), quantity = "1", devices = o.devices
                }));
            case "setDevice":
            case "delDevice":
                bool set = Get("function") == "setDevice";
                var line = orders.FirstOrDefault(o => o.id.ToString() == Get("id_order_detail"));
                if (line == null || token != Md5(Salt + Get("id_order_detail") + (set ? "" : Get("device")))) return "[]";
                line.devices.Remove(Get("device"));
                if (set) line.devices.Add(Get("device"));
                return "[{\"result\":\"ok\"}]";
        }
        return "[]";
    }

    static string Md5(string s)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(s))).ToLower();
    }

    static byte[] Encrypt(string s)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
            aes.IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
            aes.Mode = CipherMode.CBC;
            byte[] bytes = Encoding.ASCII.GetBytes(s);
            return aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
        }
    }
}
