// The example's host: stands in for the web server that SharePoint runs on, and does no more. It
// serves this folder on 127.0.0.1, handing .aspx pages to ASP.NET and sending other files as they are.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Evledex.SharePoint.Example
{
    public class Host : MarshalByRefObject
    {
        // A request whose end can be waited for.
        class WorkerRequest : SimpleWorkerRequest
        {
            public ManualResetEvent Ended = new ManualResetEvent(false);

            public WorkerRequest(string page, string query, TextWriter output) : base(page, query, output)
            {
            }

            public override void EndOfRequest()
            {
                Ended.Set();
            }
        }

        // Runs in ASP.NET's application domain: renders one page.
        public string ProcessPage(string page, string query)
        {
            StringWriter output = new StringWriter();
            WorkerRequest request = new WorkerRequest(page, query, output);
            HttpRuntime.ProcessRequest(request);
            request.Ended.WaitOne();
            return output.ToString();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8080";
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Open http://127.0.0.1:" + port + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string path = context.Request.Url.AbsolutePath.TrimStart('/');
                    if (path == "")
                        path = "default.aspx";
                    string file = Path.Combine(root, path);

                    byte[] body;
                    if (path.EndsWith(".aspx"))
                    {
                        context.Response.ContentType = "text/html; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(host.ProcessPage(path, context.Request.Url.Query.TrimStart('?')));
                    }
                    else if (File.Exists(file))
                    {
                        context.Response.ContentType = MimeMapping.GetMimeMapping(file);
                        body = File.ReadAllBytes(file);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                        body = Encoding.UTF8.GetBytes("Not found");
                    }
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    // A browser that hangs up mid-response ends that response, not the host.
                    Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
