// A stand-in for the account service, which cannot be had: an HTTP server on 127.0.0.1 that keeps
// users, tokens, folders (each account has an untitled default folder from its creation, listed
// first), uploaded files, short links, inbox messages, feedback and statistics in
// memory, for every endpoint the program's request classes call. Facebook sign-in is a plain
// stand-in: any code signs in the account named after it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garsatra.Stubs
{
    /// <summary>
    /// The account service. Every answer is JSON with "result"; a refusal carries a numeric
    /// "error" (one of the constants below) and an "error_description", with HTTP status 200.
    /// </summary>
    public sealed class AccountService : IDisposable
    {
        public const int BadRequest = 400, InvalidToken = 401, WrongCredentials = 403, NotFound = 404, NoQuota = 429;

        /// <summary>
        /// One piece of feedback: the message, the device line, the sender's e-mail when signed in,
        /// and the logs ("activity", "error").
        /// </summary>
        public class FeedbackEntry
        {
            public string Message, Device, Mail;
            public Dictionary<string, string> Log;
        }

        /// <summary>
        /// One batch of statistics as the program sent it.
        /// </summary>
        public class StatEntry
        {
            public string Device, Session, Type;
            public long Time;
            public JArray Events;
        }

        private class User
        {
            public string Id, Mail, Password, Name;
            public readonly Dictionary<string, string> Folders = new Dictionary<string, string>();
        }

        private class InboxMessage
        {
            public User Owner;
            public Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>();
        }

        private class StoredFile
        {
            public string Mime;
            public byte[] Data;
        }

        /// <summary>
        /// A request the service turns down; Handle answers it with its code and text.
        /// </summary>
        private class Refusal : Exception
        {
            public readonly int Code;

            public Refusal(int code, string description) : base(description)
            {
                Code = code;
            }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly Dictionary<string, User> codes = new Dictionary<string, User>();
        private readonly Dictionary<string, InboxMessage> inbox = new Dictionary<string, InboxMessage>();
        private readonly Dictionary<string, string> shortLinks = new Dictionary<string, string>();
        private readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();
        private readonly Dictionary<string, int> updateQuota = new Dictionary<string, int>();
        private readonly List<FeedbackEntry> feedback = new List<FeedbackEntry>();
        private readonly List<StatEntry> statistics = new List<StatEntry>();
        private int lastId;

        /// <summary>
        /// Starts listening on 127.0.0.1 at the port, or at a free one when it is 0.
        /// </summary>
        public AccountService(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "AccountService" }.Start();
        }

        /// <summary>
        /// "http://127.0.0.1:port/", the value for the library's ServiceAddress setting.
        /// </summary>
        public string BaseAddress { get; private set; }

        public void Dispose()
        {
            listener.Close();
        }

        #region Accounts and their data
        /// <summary>
        /// Adds an account that can sign in with this e-mail and password, with its default folder
        /// (a folder without a title); returns its id.
        /// </summary>
        public string AddUser(string mail, string password, string name = null)
        {
            lock (sync)
            {
                var user = new User { Id = NextId(), Mail = mail, Password = password, Name = name ?? mail.Split('@')[0] };
                user.Folders[NextId()] = null;
                users[mail] = user;
                return user.Id;
            }
        }

        /// <summary>
        /// Adds a folder to the account; returns its id.
        /// </summary>
        public string AddFolder(string mail, string title)
        {
            lock (sync)
            {
                string id = NextId();
                users[mail].Folders[id] = title;
                return id;
            }
        }

        /// <summary>
        /// Adds an inbox message for the account, or another language's text of message id;
        /// returns its id. The texts are "image_url", "title", "action_url" and "description".
        /// </summary>
        public string AddInboxMessage(string mail, string language, Dictionary<string, string> texts, string id = null)
        {
            lock (sync)
            {
                id = id ?? NextId();
                InboxMessage message;
                if (!inbox.TryGetValue(id, out message))
                    inbox[id] = message = new InboxMessage { Owner = users[mail] };
                message.Texts[language] = texts;
                return id;
            }
        }

        /// <summary>
        /// Lets update/get_quote grant the version this many more times. Versions with no quota
        /// set are always granted.
        /// </summary>
        public void SetUpdateQuota(string version, int grants)
        {
            lock (sync)
                updateQuota[version] = grants;
        }

        public FeedbackEntry[] Feedback
        {
            get { lock (sync) return feedback.ToArray(); }
        }

        public StatEntry[] Statistics
        {
            get { lock (sync) return statistics.ToArray(); }
        }
        #endregion

        #region Listening
        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (context.Request.HttpMethod == "GET")
                {
                    Serve(response, path);
                    return;
                }
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                object answer;
                try
                {
                    answer = path == "file/create" ? CreateFile(context.Request.ContentType, body) : Answer(path, ParseForm(body));
                }
                catch (Refusal refusal)
                {
                    answer = new Dictionary<string, object> { { "result", false }, { "error", refusal.Code }, { "error_description", refusal.Message } };
                }
                if (answer == null)
                    Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("No such endpoint"));
                else
                    Write(response, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
            }
            catch (Exception ex)
            {
                try
                {
                    Write(response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.ToString()));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// GET: a short link redirects to its address; a stored file is sent back as uploaded.
        /// </summary>
        private void Serve(HttpListenerResponse response, string path)
        {
            string target;
            StoredFile file;
            lock (sync)
            {
                shortLinks.TryGetValue(path, out target);
                files.TryGetValue(path, out file);
            }
            if (target != null)
            {
                response.Redirect(target);
                response.Close();
            }
            else if (file != null)
                Write(response, 200, file.Mime, file.Data);
            else
                Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] data)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }
        #endregion

        #region Endpoints
        /// <summary>
        /// The form endpoints; null for a path the service does not have.
        /// </summary>
        private object Answer(string path, Dictionary<string, string> form)
        {
            lock (sync)
            {
                switch (path)
                {
                    case "login":
                        User user;
                        if (!users.TryGetValue(Require(form, "mail"), out user) || user.Password != Require(form, "pass"))
                            throw new Refusal(WrongCredentials, "Wrong e-mail or password");
                        return SignIn(user);
                    case "facebook_login":
                        string mail = "facebook-" + Require(form, "code") + "@facebook.example";
                        if (!users.ContainsKey(mail))
                            AddUser(mail, Guid.NewGuid().ToString(), "Facebook user");
                        return SignIn(users[mail]);
                    case "folder/list":
                        return Ok("folders", UserOf(form).Folders.Select(f => f.Value == null ? new Dictionary<string, string> { { "id", f.Key } }
                                                                                              : new Dictionary<string, string> { { "id", f.Key }, { "title", f.Value } }).ToList());
                    case "rpc/login/token/generate_code":
                        string code = NewSecret();
                        codes[code] = UserOf(form);
                        return Ok("code", code);
                    case "rpc/user":
                        return Ok("user", Describe(UserOf(form)));
                    case "rpc/inbox_message":
                        return InboxMessageFor(UserOf(form), Require(form, "inbox_message_id"), Get(form, "language"));
                    case "short_link/create":
                        return ShortenLink(form);
                    case "update/get_quote":
                        return GrantUpdate(Require(form, "version"));
                    case "functions/feedback/app.php":
                        return TakeFeedback(form);
                    case "stat":
                        return TakeStatistics(form);
                    default:
                        return null;
                }
            }
        }

        private object SignIn(User user)
        {
            string token = NewSecret();
            tokens[token] = user;
            return Ok("access_token", token, "user", Describe(user));
        }

        private object InboxMessageFor(User user, string id, string language)
        {
            InboxMessage message;
            if (!inbox.TryGetValue(id, out message) || message.Owner != user)
                throw new Refusal(NotFound, "No such message");
            Dictionary<string, string> texts;
            if (language == null || !message.Texts.TryGetValue(language, out texts))
                texts = message.Texts.Values.First();
            return Ok("parameters", texts);
        }

        private object ShortenLink(Dictionary<string, string> form)
        {
            Uri url;
            if (!Uri.TryCreate(Require(form, "url"), UriKind.Absolute, out url) || (url.Scheme != "http" && url.Scheme != "https"))
                throw new Refusal(BadRequest, "Not a web address");
            if (form.ContainsKey("access_token"))
                UserOf(form);
            string path = "s/" + NextId();
            shortLinks[path] = url.AbsoluteUri;
            return Ok("short_url", BaseAddress + path);
        }

        private object GrantUpdate(string version)
        {
            int left;
            if (updateQuota.TryGetValue(version, out left))
            {
                if (left <= 0)
                    throw new Refusal(NoQuota, "No update quota left for " + version);
                updateQuota[version] = left - 1;
            }
            return Ok();
        }

        /// <summary>
        /// access_token is 0 when the sender is signed out.
        /// </summary>
        private object TakeFeedback(Dictionary<string, string> form)
        {
            var entry = new FeedbackEntry { Message = Require(form, "message"), Device = Get(form, "device_object") };
            string token = Get(form, "access_token");
            if (!string.IsNullOrEmpty(token) && token != "0")
                entry.Mail = UserOf(form).Mail;
            entry.Log = Parse(() => JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "log") ?? "{}"));
            feedback.Add(entry);
            return Ok();
        }

        private object TakeStatistics(Dictionary<string, string> form)
        {
            statistics.Add(new StatEntry
            {
                Device = Require(form, "device"),
                Session = Require(form, "session"),
                Type = Get(form, "type"),
                Time = Parse(() => long.Parse(Require(form, "time"))),
                Events = Parse(() => JArray.Parse(Require(form, "events")))
            });
            return Ok();
        }

        /// <summary>
        /// file/create: a multipart post of "query" (JSON: access_token, title, folder_id,
        /// width, height), an optional PNG "preview" and the "attachment". The file and its
        /// preview are then served at the links the answer gives.
        /// </summary>
        private object CreateFile(string contentType, byte[] body)
        {
            Dictionary<string, Part> parts = ParseMultipart(contentType ?? string.Empty, body);
            Part queryPart, attachment, preview;
            if (!parts.TryGetValue("query", out queryPart) || !parts.TryGetValue("attachment", out attachment))
                throw new Refusal(BadRequest, "query and attachment are required");
            JObject query = Parse(() => JObject.Parse(Encoding.UTF8.GetString(queryPart.Data)));
            lock (sync)
            {
                User user = UserOf((string)query["access_token"]);
                string folder = (string)query["folder_id"];
                if (folder != null && !user.Folders.ContainsKey(folder))
                    throw new Refusal(NotFound, "No such folder");
                string id = NextId();
                string path = "f/" + id + Path.GetExtension(attachment.FileName ?? string.Empty);
                files[path] = new StoredFile { Mime = attachment.ContentType ?? "application/octet-stream", Data = attachment.Data };
                string previewUrl = null;
                if (parts.TryGetValue("preview", out preview))
                {
                    files["f/" + id + "-preview.png"] = new StoredFile { Mime = "image/png", Data = preview.Data };
                    previewUrl = BaseAddress + "f/" + id + "-preview.png";
                }
                return Ok("id", id, "url", BaseAddress + path, "preview_url", previewUrl,
                          "title", (string)query["title"], "folder_id", folder, "size", attachment.Data.Length);
            }
        }
        #endregion

        #region Helpers
        private static Dictionary<string, object> Ok(params object[] fields)
        {
            var answer = new Dictionary<string, object> { { "result", true } };
            for (int i = 0; i + 1 < fields.Length; i += 2)
                answer[(string)fields[i]] = fields[i + 1];
            return answer;
        }

        private static Dictionary<string, string> Describe(User user)
        {
            return new Dictionary<string, string> { { "id", user.Id }, { "mail", user.Mail }, { "name", user.Name } };
        }

        private User UserOf(Dictionary<string, string> form)
        {
            return UserOf(Get(form, "access_token"));
        }

        private User UserOf(string token)
        {
            User user;
            if (token == null || !tokens.TryGetValue(token, out user))
                throw new Refusal(InvalidToken, "Invalid access token");
            return user;
        }

        private static string Get(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : null;
        }

        private static string Require(Dictionary<string, string> form, string key)
        {
            string value = Get(form, key);
            if (string.IsNullOrEmpty(value))
                throw new Refusal(BadRequest, key + " is required");
            return value;
        }

        private static T Parse<T>(Func<T> parse)
        {
            try
            {
                return parse();
            }
            catch (Refusal)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Refusal(BadRequest, ex.Message);
            }
        }

        private string NextId()
        {
            return Interlocked.Increment(ref lastId).ToString();
        }

        private static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// An application/x-www-form-urlencoded body: "a=1&amp;b=x%20y".
        /// </summary>
        private static Dictionary<string, string> ParseForm(byte[] body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    form[Decode(pair.Substring(0, equals))] = Decode(pair.Substring(equals + 1));
            }
            return form;
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private class Part
        {
            public string FileName, ContentType;
            public byte[] Data;
        }

        /// <summary>
        /// The parts of a multipart/form-data body by name. The body may end with a closing
        /// delimiter or a plain one.
        /// </summary>
        private static Dictionary<string, Part> ParseMultipart(string contentType, byte[] body)
        {
            Match boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)");
            if (!boundary.Success)
                throw new Refusal(BadRequest, "Not a multipart body");
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            var parts = new Dictionary<string, Part>();
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int from = start + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, from);
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), from);
                if (next < 0 || headersEnd < 0 || headersEnd > next)
                    break;
                string headers = Encoding.UTF8.GetString(body, from, headersEnd - from);
                var part = new Part { Data = new byte[next - 2 - (headersEnd + 4)] };
                Array.Copy(body, headersEnd + 4, part.Data, 0, part.Data.Length);
                Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                Match type = Regex.Match(headers, @"Content-Type:\s*(\S+)", RegexOptions.IgnoreCase);
                part.FileName = fileName.Success ? fileName.Groups[1].Value : null;
                part.ContentType = type.Success ? type.Groups[1].Value : null;
                parts[Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value] = part;
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
        #endregion
    }
}
