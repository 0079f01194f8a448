// Stand-in for the broker's verification server: a small working replacement of its api.php on a
// loopback port. "cmd=key" sends the "SMS" with a new 6-digit code by printing it on this terminal,
// for an account listed in accounts.txt beside this program; "cmd=check" takes the last code sent
// to that account, once. Run: mono Server.exe PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace CynoRen.Server
{
    public class VerificationServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> accounts;
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly Random random = new Random();
        readonly TextWriter sms;

        public VerificationServer(int port, string accountsFile, TextWriter sms)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            accounts = new HashSet<string>(File.ReadAllLines(accountsFile).Select(a => a.Trim()).Where(a => a != ""));
            this.sms = sms;
        }

        static void Main(string[] args)
        {
            var server = new VerificationServer(int.Parse(args[0]), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt"), Console.Out);
            server.Start();
            Console.WriteLine("Verification server on http://127.0.0.1:" + args[0] + "/api.php; Ctrl+C stops it.");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    Reply(context);
                }
            });
        }

        public void Stop() => listener.Stop();

        void Reply(HttpListenerContext context)
        {
            string reply = "not found";
            context.Response.StatusCode = 404;
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/api.php"))
            {
                using (var body = new StreamReader(context.Request.InputStream))
                    reply = Answer(HttpUtility.ParseQueryString(body.ReadToEnd()));
                context.Response.StatusCode = 200;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        string Answer(NameValueCollection form)
        {
            string account = form["account"] ?? "";
            lock (codes)
            {
                if (form["cmd"] == "key")
                {
                    if (!accounts.Contains(account))
                        return "unknown account";
                    codes[account] = random.Next(1000000).ToString("D6");
                    sms.WriteLine("SMS to account " + account + ": your one-time password is " + codes[account]);
                    return "success";
                }
                if (form["cmd"] == "check")
                {
                    if (!codes.TryGetValue(account, out string code) || code != form["code"])
                        return "invalid code";
                    codes.Remove(account);
                    return "success";
                }
            }
            return "unknown command";
        }
    }
}
