// Stand-in for the servers of the cloud translation platforms the program imports from and uploads to
// (Crowdin, Smartcat, Transifex, Phrase TMS), at the addresses Soltenor.Utilities.Network.Urls builds
// under one root (crowdin/{organization}/api/v2/, smartcat/{region}/api/integration/v1/, transifex/api/,
// phrase/{region}/). It serves what a folder holds and writes what is uploaded back into that folder:
//   <folder>/<platform>/keys.txt   the accepted credentials, one a line: "user:password" (Basic sign-in,
//                                  Phrase login) or a token (Crowdin token, Phrase API token)
//   <folder>/<platform>/<project>/<source language>/<target language>/[<folders>/]<document>.<ext>
// <platform> is crowdin, smartcat, transifex or phrase. A document is kept as its export: XLIFF (.xliff),
// or for Transifex its strings as JSON (.json); its name is the file name less that extension.
// Start: mono CloudServer.exe <folder> [root], default root http://127.0.0.1:8085/ (the program's "ServerUrl").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class CloudStandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, byte[]> _blobs = new ConcurrentDictionary<string, byte[]>();
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private int _next;

        public CloudStandInServer(string folder, string root)
        {
            Folder = Path.GetFullPath(folder);
            Root = root.EndsWith("/") ? root : root + "/";
            _listener.Prefixes.Add(Root);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Root { get; }

        public string Folder { get; }

        /// <summary>A server on a free port of 127.0.0.1.</summary>
        public static CloudStandInServer OnFreePort(string folder)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new CloudStandInServer(folder, $"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            using (var server = new CloudStandInServer(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:8085/"))
            {
                Console.WriteLine($"Serving {server.Folder} at {server.Root}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var segments = context.Request.Url.AbsolutePath.TrimStart('/').Split('/');
                var call = new Call(context.Request);
                switch (segments[0])
                {
                    case "crowdin": reply = Crowdin(call.At(segments, 4)); break;
                    case "crowdin-downloads": reply = File(_blobs[segments[1]]); break;
                    case "smartcat": reply = Smartcat(call.At(segments, 5)); break;
                    case "transifex": reply = Transifex(call.At(segments, 2)); break;
                    case "phrase": reply = Phrase(call.At(segments, 2)); break;
                    default: reply = NotFound(); break;
                }
            }
            catch (Exception e) when (e is IOException || e is KeyNotFoundException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException)
            {
                reply = NotFound();
            }
            catch (Exception e)
            {
                reply = Json(new { error = e.Message }, 500);
            }

            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Type;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        // Crowdin API v2 (Bearer token).
        private Reply Crowdin(Call c)
        {
            if (!(c.Auth.StartsWith("Bearer ") && HasKey("crowdin", c.Auth.Substring(7)))) return Unauthorized();
            string[] g;
            int offset = int.Parse(c.Query("offset") ?? "0"), limit = int.Parse(c.Query("limit") ?? "25");
            if (c.Is("GET", "projects", out g))
                return Json(new
                {
                    data = Projects("crowdin").Skip(offset).Take(limit).Select(p => new
                    {
                        data = new { id = p.Index, identifier = p.Name, name = p.Name, sourceLanguageId = p.Source, targetLanguageIds = p.Targets }
                    }),
                    pagination = new { offset, limit }
                });
            if (c.Is("POST", "graphql", out g))
            {
                var query = (string)c.JsonBody["query"];
                var filter = Regex.Unescape(Regex.Match(query, @"contains:\s*""((?:[^""\\]|\\.)*)""").Groups[1].Value);
                var edges = Projects("crowdin").Where(p => p.Name.Contains(filter)).Select(p => new
                {
                    node = new { id = p.Index.ToString(), name = p.Name, identifier = p.Name, sourceLanguage = new { id = p.Source }, targetLanguages = p.Targets.Select(t => new { id = t }) }
                });
                return Json(new { data = new { viewer = new { projects = new { edges, pageInfo = new { hasNextPage = false, endCursor = (string)null } } } } });
            }
            if (c.Is("GET", "projects/([^/]+)/files", out g))
                return Json(new { data = DocNames(FindProject("crowdin", g[1])).Select((n, i) => new { data = new { id = i + 1, name = n } }).Skip(offset).Take(limit) });
            if (c.Is("POST", "projects/([^/]+)/translations/exports", out g))
            {
                // Without fileIds the whole project is exported in one file, as the platform does.
                var project = FindProject("crowdin", g[1]);
                var body = c.JsonBody;
                var names = DocNames(project);
                var ids = body["fileIds"] is JArray fileIds ? fileIds.Values<int>().ToArray() : Enumerable.Range(1, names.Length).ToArray();
                var token = Keep(Merge(ids.Select(id => DocPath(project, (string)body["targetLanguageId"], names[id - 1], ".xliff"))));
                return Json(new { data = new { url = Root + "crowdin-downloads/" + token } });
            }
            if (c.Is("POST", "storages", out g))
                return Json(new { data = new { id = long.Parse(Keep(c.Body)), fileName = Uri.UnescapeDataString(c.Header("Crowdin-API-FileName") ?? "") } }, 201);
            if (c.Is("POST", "projects/([^/]+)/translations/([^/]+)", out g))
            {
                var project = FindProject("crowdin", g[1]);
                var body = c.JsonBody;
                var name = DocNames(project)[(int)body["fileId"] - 1];
                Write(DocPath(project, g[2], name, ".xliff"), _blobs[(string)body["storageId"]]);
                return Json(new { data = new { projectId = project.Index, languageId = g[2], fileId = (int)body["fileId"] } }, 201);
            }
            return NotFound();
        }

        // Smartcat integration API v1 (Basic accountId:apiKey). Documents are one per target language.
        private Reply Smartcat(Call c)
        {
            if (!HasBasic(c, "smartcat")) return Unauthorized();
            string[] g;
            if (c.Is("GET", "project/list", out g))
                return Json(Projects("smartcat").Where(p => p.Name.Contains(c.Query("projectName") ?? "")).Select(SmartcatProject));
            if (c.Is("GET", "project/([^/]+)", out g))
                return Json(SmartcatProject(FindProject("smartcat", g[1])));
            if (c.Is("POST", "document/export", out g))
            {
                var task = Keep(System.IO.File.ReadAllBytes(SmartcatDocument(c.Query("documentIds")).Path));
                return Json(new { id = task, documentIds = new[] { c.Query("documentIds") } });
            }
            if (c.Is("GET", "document/export/([^/]+)/status", out g))
                return Json(new { id = g[1], isCompleted = _blobs.ContainsKey(g[1]), isFailed = !_blobs.ContainsKey(g[1]) });
            if (c.Is("GET", "document/export/([^/]+)", out g))
                return File(_blobs[g[1]]);
            if (c.Is("PUT", "document/translate", out g))
            {
                Write(SmartcatDocument(c.Query("documentId")).Path, c.Part("translationFile", out _));
                return Json(new { documentId = c.Query("documentId") });
            }
            return NotFound();
        }

        private object SmartcatProject(Project p) => new
        {
            id = p.Index.ToString(),
            name = p.Name,
            documents = Docs(p).Select(d => new { id = $"{p.Index}_{d.Index}", name = Path.GetFileName(d.Name), sourceLanguage = p.Source, targetLanguage = d.Target, fullPath = "/" + d.Name })
        };

        private Doc SmartcatDocument(string id)
        {
            var parts = id.Split('_');
            return Docs(FindProject("smartcat", parts[0]))[int.Parse(parts[1]) - 1];
        }

        // Transifex API v2 (Basic user:password). A resource's strings are its JSON file.
        private Reply Transifex(Call c)
        {
            if (!HasBasic(c, "transifex")) return Unauthorized();
            string[] g;
            if (c.Is("GET", "projects/([^/]+)", out g))
            {
                var project = FindProject("transifex", g[1]);
                return Json(new { slug = project.Name, name = project.Name });
            }
            if (c.Is("GET", "projects/([^/]+)/resources", out g))
                return Json(DocNames(FindProject("transifex", g[1])).Select(n => new { slug = n }));
            if (c.Is("GET", "projects/([^/]+)/resources/([^/]+)", out g))
            {
                var project = FindProject("transifex", g[1]);
                return Json(new { slug = g[2], name = g[2], source_language_code = project.Source, available_languages = new[] { project.Source }.Concat(project.Targets).Select(code => new { code }) });
            }
            if (c.Is("GET", "projects/([^/]+)/resources/([^/]+)/translations/([^/]+)/file", out g))
                return new Reply { Status = 200, Body = System.IO.File.ReadAllBytes(DocPath(FindProject("transifex", g[1]), g[3], g[2], ".json")), Type = "application/json" };
            if (c.Is("PUT", "projects/([^/]+)/resources/([^/]+)/translations/([^/]+)/file", out g))
            {
                var bytes = c.Part("file", out var fileName);
                Write(DocPath(FindProject("transifex", g[1]), g[3], g[2], Path.GetExtension(fileName)), bytes);
                return Json(new { translations_uploaded = true });
            }
            if (c.Is("PUT", "projects/([^/]+)/resources/([^/]+)/translations/([^/]+)", out g))
            {
                // Each string is named by md5("key:context"); its translation is replaced.
                var path = DocPath(FindProject("transifex", g[1]), g[3], g[2], ".json");
                var strings = JArray.Parse(System.IO.File.ReadAllText(path));
                var updated = 0;
                foreach (var change in (JArray)c.JsonBody)
                    foreach (var s in strings.Where(s => Md5((string)s["key"] + ":" + (string)s["context"]) == (string)change["source_entity_hash"]))
                    {
                        s["translation"] = change["translation"];
                        updated++;
                    }
                System.IO.File.WriteAllText(path, strings.ToString(Formatting.Indented));
                return Json(new { strings_updated = updated });
            }
            return NotFound();
        }

        // Phrase TMS API (login or API-token exchange, then "ApiToken"/"Bearer" tokens). A job is one
        // document in one target language; its uid is the m:job-uid its bilingual file carries.
        private Reply Phrase(Call c)
        {
            string[] g;
            if (c.Is("POST", "idm/oauth/token", out g))
            {
                var form = Encoding.UTF8.GetString(c.Body).Split('&').Select(kv => kv.Split('='))
                    .ToDictionary(kv => Uri.UnescapeDataString(kv[0]), kv => Uri.UnescapeDataString(kv[1].Replace('+', ' ')));
                if (!form.TryGetValue("subject_token", out var apiToken) || !HasKey("phrase", apiToken)) return Unauthorized();
                return Json(new { access_token = Session("api-token"), issued_token_type = "urn:ietf:params:oauth:token-type:access_token", token_type = "Bearer", expires_in = 14399 });
            }
            if (c.Is("POST", "web/api2/v1/auth/login", out g))
            {
                var body = c.JsonBody;
                if (!HasKey("phrase", (string)body["userName"] + ":" + (string)body["password"])) return Unauthorized();
                return Json(new { user = new { userName = (string)body["userName"] }, token = Session((string)body["userName"]), expires = DateTime.UtcNow.AddDays(1).ToString("o") });
            }
            var token = Regex.Match(c.Auth, "^(?:ApiToken|Bearer) (.+)$").Groups[1].Value;
            if (!_sessions.TryGetValue(token, out var user)) return Unauthorized();
            var pageNumber = int.Parse(c.Query("pageNumber") ?? "0");
            const int pageSize = 50;
            if (c.Is("GET", "web/api2/v1/auth/whoAmI", out g))
                return Json(new { user = new { userName = user } });
            if (c.Is("GET", "web/api2/v1/projects", out g))
            {
                var projects = Projects("phrase").Where(p => p.Name.Contains(c.Query("name") ?? "")).ToList();
                return Json(Page(projects.Select(p => new { uid = p.Index.ToString(), name = p.Name, sourceLang = p.Source, targetLangs = p.Targets }), pageNumber, pageSize));
            }
            if (c.Is("GET", "web/api2/v2/projects/([^/]+)/jobs", out g))
            {
                var project = FindProject("phrase", g[1]);
                return Json(Page(Docs(project).Select(d => new
                {
                    uid = JobUid(project, d), filename = Path.GetFileName(d.Name), status = "NEW", targetLang = d.Target,
                    project = new { uid = project.Index.ToString(), name = project.Name }
                }), pageNumber, pageSize));
            }
            if (c.Is("POST", "web/api2/v1/projects/([^/]+)/jobs/bilingualFile", out g))
            {
                var project = FindProject("phrase", g[1]);
                var uids = c.JsonBody["jobs"].Select(j => (string)j["uid"]).ToList();
                return File(Merge(uids.Select(uid => Docs(project).First(d => JobUid(project, d) == uid).Path)));
            }
            if (c.Is("POST", "web/api2/v2/bilingualFiles", out g))
            {
                var bytes = c.Part("file", out _);
                var document = XDocument.Load(new MemoryStream(bytes));
                var files = document.Root.Elements().Where(e => e.Name.LocalName == "file").ToList();
                var jobs = Projects("phrase").SelectMany(p => Docs(p).Select(d => new { uid = JobUid(p, d), d.Path })).ToList();
                foreach (var file in files)
                {
                    var uid = file.Attributes().FirstOrDefault(a => a.Name.LocalName == "job-uid")?.Value;
                    var job = jobs.FirstOrDefault(j => j.uid == uid) ?? throw new KeyNotFoundException(uid);
                    Write(job.Path, files.Count == 1 ? bytes : Encoding.UTF8.GetBytes(new XElement(document.Root.Name, document.Root.Attributes(), file).ToString()));
                }
                return Json(new { jobs = files.Select(f => new { uid = f.Attributes().First(a => a.Name.LocalName == "job-uid").Value }) });
            }
            return NotFound();
        }

        private static object Page<T>(IEnumerable<T> items, int pageNumber, int pageSize)
        {
            var all = items.ToList();
            return new
            {
                totalElements = all.Count, totalPages = (all.Count + pageSize - 1) / pageSize, pageSize, pageNumber,
                content = all.Skip(pageNumber * pageSize).Take(pageSize)
            };
        }

        private string JobUid(Project p, Doc d)
        {
            var file = XDocument.Load(d.Path).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "file");
            return file?.Attributes().FirstOrDefault(a => a.Name.LocalName == "job-uid")?.Value ?? $"{p.Index}_{d.Index}";
        }

        private string Session(string user)
        {
            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = user;
            return token;
        }

        // The folder's content.
        private sealed class Project
        {
            public int Index;
            public string Name, Dir, Source;
            public string[] Targets;
        }

        private sealed class Doc
        {
            public int Index;
            public string Target, Name, Path;
        }

        private IList<Project> Projects(string platform) =>
            Directory.GetDirectories(Path.Combine(Folder, platform)).OrderBy(d => d, StringComparer.Ordinal).Select((dir, i) =>
            {
                var source = Directory.GetDirectories(dir).Single();
                return new Project
                {
                    Index = i + 1, Name = Path.GetFileName(dir), Dir = dir, Source = Path.GetFileName(source),
                    Targets = Directory.GetDirectories(source).Select(Path.GetFileName).OrderBy(t => t, StringComparer.Ordinal).ToArray()
                };
            }).ToList();

        private Project FindProject(string platform, string id) =>
            Projects(platform).FirstOrDefault(p => p.Index.ToString() == id || p.Name == id) ?? throw new KeyNotFoundException(id);

        private static IList<Doc> Docs(Project p) => p.Targets.SelectMany(t =>
        {
            var dir = Path.Combine(p.Dir, p.Source, t);
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(f => new Doc
            {
                Target = t, Path = f, Name = f.Substring(dir.Length + 1, f.Length - dir.Length - 1 - Path.GetExtension(f).Length).Replace('\\', '/')
            });
        }).Select((d, i) => { d.Index = i + 1; return d; }).ToList();

        private static string[] DocNames(Project p) => Docs(p).Select(d => d.Name).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray();

        private static string DocPath(Project p, string target, string name, string extension) =>
            Path.Combine(p.Dir, p.Source, target, name.Replace('/', Path.DirectorySeparatorChar) + extension);

        private static void Write(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, bytes);
        }

        /// <summary>One file as it is; several as one XLIFF holding every file element.</summary>
        private static byte[] Merge(IEnumerable<string> paths)
        {
            var list = paths.ToList();
            if (list.Count == 1) return System.IO.File.ReadAllBytes(list[0]);
            var merged = XDocument.Load(list[0]);
            foreach (var path in list.Skip(1))
                merged.Root.Add(XDocument.Load(path).Root.Elements().Where(e => e.Name.LocalName == "file"));
            return Encoding.UTF8.GetBytes(merged.Declaration + merged.ToString());
        }

        private string Keep(byte[] bytes)
        {
            var id = Interlocked.Increment(ref _next).ToString();
            _blobs[id] = bytes;
            return id;
        }

        private bool HasKey(string platform, string key)
        {
            var path = Path.Combine(Folder, platform, "keys.txt");
            return !string.IsNullOrEmpty(key) && System.IO.File.Exists(path) && System.IO.File.ReadAllLines(path).Any(l => l.Trim() == key);
        }

        private bool HasBasic(Call c, string platform) =>
            c.Auth.StartsWith("Basic ") && HasKey(platform, Encoding.UTF8.GetString(Convert.FromBase64String(c.Auth.Substring(6))));

        private static string Md5(string text) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

        // Requests and replies.
        private sealed class Reply
        {
            public int Status;
            public byte[] Body;
            public string Type;
        }

        private static Reply Json(object value, int status = 200) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), Type = "application/json" };

        private static Reply File(byte[] bytes) => new Reply { Status = 200, Body = bytes, Type = "application/octet-stream" };

        private static Reply NotFound() => Json(new { error = "Not found" }, 404);

        private static Reply Unauthorized() => Json(new { error = "Unauthorized" }, 401);

        private sealed class Call
        {
            private readonly HttpListenerRequest _request;
            private byte[] _body;

            public Call(HttpListenerRequest request) => _request = request;

            /// <summary>The path below the platform's API root.</summary>
            public string Path { get; private set; }

            public string Auth => _request.Headers["Authorization"] ?? "";

            public byte[] Body
            {
                get
                {
                    if (_body != null) return _body;
                    using (var buffer = new MemoryStream())
                    {
                        _request.InputStream.CopyTo(buffer);
                        return _body = buffer.ToArray();
                    }
                }
            }

            public JToken JsonBody => JToken.Parse(Encoding.UTF8.GetString(Body));

            public Call At(string[] segments, int skip)
            {
                Path = string.Join("/", segments.Skip(skip).Select(Uri.UnescapeDataString));
                return this;
            }

            public string Query(string name) => _request.QueryString[name];

            public string Header(string name) => _request.Headers[name];

            public bool Is(string method, string pattern, out string[] groups)
            {
                var match = Regex.Match(Path, "^" + pattern + "$");
                groups = match.Groups.Cast<Group>().Select(x => x.Value).ToArray();
                return _request.HttpMethod == method && match.Success;
            }

            /// <summary>The named part of a multipart/form-data body.</summary>
            public byte[] Part(string name, out string fileName)
            {
                var boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(_request.ContentType ?? "", "boundary=\"?([^\";]+)\"?").Groups[1].Value);
                var body = Body;
                for (var start = IndexOf(body, boundary, 0); start >= 0;)
                {
                    var next = IndexOf(body, boundary, start + boundary.Length);
                    if (next < 0) break;
                    var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                    var headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                    if (Regex.IsMatch(headers, "name=\"?" + Regex.Escape(name) + "\"?(;|\r|$)"))
                    {
                        fileName = Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?").Groups[1].Value;
                        return body.Skip(headersEnd + 4).Take(next - 2 - headersEnd - 4).ToArray();
                    }
                    start = next;
                }
                throw new KeyNotFoundException(name);
            }

            private static int IndexOf(byte[] data, byte[] pattern, int from)
            {
                for (var i = from; i <= data.Length - pattern.Length; i++)
                {
                    var j = 0;
                    while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                    if (j == pattern.Length) return i;
                }
                return -1;
            }
        }
    }
}
