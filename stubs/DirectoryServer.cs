// Stand-in for the Directory API server, which can't be had here: an HttpListener on a 127.0.0.1 address
// that its caller gives, answering the three list GETs of the Directory client from a JSON data file
// ({"mobiledevices": [...], "chromeosdevices": [...], "users": [...]}, as stubs/directory.json), a page at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class DirectoryServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public DirectoryServer(string address, string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(address);
            _listener.Start();
            Task.Run(Serve);
        }

        // The bearer token of the last request that carried one.
        public string LastToken { get; private set; }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    Answer(await _listener.GetContextAsync());
                }
                catch (Exception) when (!_listener.IsListening)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var authorization = request.Headers["Authorization"];
            var path = Regex.Match(request.Url.AbsolutePath, "^/admin/directory/v1/(?:customer/[^/]+/devices/(mobile|chromeos)|users)$");
            var collection = path.Groups[1].Success ? path.Groups[1].Value + "devices" : "users";
            JObject body;
            if (authorization == null || !authorization.StartsWith("Bearer "))
            {
                body = Error(context, 401, "Login Required.");
            }
            else if (!path.Success)
            {
                body = Error(context, 404, "Not Found");
            }
            else
            {
                LastToken = authorization.Substring("Bearer ".Length);
                IEnumerable<JToken> records = _data[collection];
                var orderBy = request.QueryString["orderBy"];
                if (orderBy != null)
                {
                    records = records.OrderBy(record => (string)record[orderBy == "email" ? "primaryEmail" : orderBy], StringComparer.Ordinal);
                }
                // A page token is the offset of the page's first record; a page holds 100 unless maxResults says less.
                int.TryParse(request.QueryString["pageToken"], out var start);
                if (!int.TryParse(request.QueryString["maxResults"], out var maxResults))
                {
                    maxResults = 100;
                }
                body = new JObject { [collection] = new JArray(records.Skip(start).Take(maxResults)) };
                if (start + maxResults < records.Count())
                {
                    body["nextPageToken"] = (start + maxResults).ToString();
                }
                // fields keeps only the top-level members that it names.
                var fields = request.QueryString["fields"]?.Split(',');
                foreach (var member in body.Properties().Where(member => fields != null && !fields.Contains(member.Name)).ToList())
                {
                    member.Remove();
                }
            }
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Error(HttpListenerContext context, int code, string message)
        {
            context.Response.StatusCode = code;
            return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };
        }

        public void Dispose() => _listener.Close();
    }
}
