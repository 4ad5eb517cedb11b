/*
 * Runs the site's tests inside a real ASP.NET application domain built from a temporary copy of
 * src, with fresh SQLite databases created from schema files. TestSite builds that domain once in
 * its static constructor, and Run sends each test delegate into it through the SiteHost proxy.
 * Inside that domain, Site seeds data through SQL, sets HttpContext.Current, and either loads a
 * page directly or pushes a request through HttpRuntime. TestWorkerRequest fakes the request and
 * captures the response. Every test shares the one host and its databases, so rows added by one
 * test stay visible to later ones, and test parallelization is switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using Mono.Data.Sqlite;
using PublicFunctions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MailServer.Tests
{
    /// <summary>测试站点：把 src/ 复制到临时目录，由结构文件建库，在 ASP.NET 宿主（ApplicationHost）中运行测试</summary>
    public static class TestSite
    {
        /// <summary>
        /// Created once by the static constructor. Every Run call goes to this same application
        /// domain.
        /// </summary>
        private static readonly SiteHost Host;
        public static readonly string Repo;
        /// <summary>
        /// The bash wrapper process started by StartLicenseServer. A non-null value makes later
        /// calls return at once.
        /// </summary>
        private static System.Diagnostics.Process licenseServer;

        static TestSite()
        {
            Repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until it finds the repository root. No other
            // condition stops the loop: past the file-system root, GetDirectoryName yields null
            // and the next Path.Combine throws.
            while (!File.Exists(Path.Combine(Repo, "src", "App_Data", "ApplicationSetting.sql")))
            {
                // BaseDirectory ends with '/', and GetDirectoryName of "/r/tests/bin/" would only
                // drop the slash. Trimming first makes each pass move up one level, e.g.
                // "/r/tests/bin/" becomes "/r/tests".
                Repo = Path.GetDirectoryName(Repo.TrimEnd('/'));
            }
            Host = CreateHost();
        }

        private static SiteHost CreateHost()
        {
            // The GUID gives each test run its own site directory.
            string site = Path.Combine(Path.GetTempPath(), "mailserver-tests-" + Guid.NewGuid().ToString("N"));
            string src = Path.Combine(Repo, "src");
            foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // Cuts off src plus the separator, e.g. "/r/src/App_Data/x.sql" becomes
                // "App_Data/x.sql".
                string relative = file.Substring(src.Length + 1);
                // Skips build folders, C# sources and existing .db files, since the databases are
                // rebuilt from schema below. The prefix checks use '/', so they only match
                // Unix-style paths.
                if (relative.StartsWith("bin/") || relative.StartsWith("obj/") || relative.EndsWith(".db") || relative.EndsWith(".cs"))
                {
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, relative)));
                File.Copy(file, Path.Combine(site, relative));
            }
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            // The site's bin receives the test output DLLs, so the new domain can load the test
            // assembly, including SiteHost and the test delegates.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            }
            Directory.CreateDirectory(Path.Combine(site, "App_Data"));
            // The application database comes from the schema under src. The CRM database comes
            // from the schema under stubs.
            CreateDatabase(Path.Combine(site, "App_Data", "ApplicationSetting.db"), Path.Combine(src, "App_Data", "ApplicationSetting.sql"));
            CreateDatabase(Path.Combine(site, "App_Data", "CRM.db"), Path.Combine(Repo, "stubs", "CRM.sql"));
            // Creates the hosted domain rooted at the copied site with virtual path "/", and
            // returns a proxy to a SiteHost living in that domain.
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
        }

        /// <summary>确保授权服务替身在运行（web.config 的 LicenseWebServiceURL 指向它）：没有时用 start.sh 启动站点，测试进程结束后停止</summary>
        public static void StartLicenseServer()
        {
            // Also skips the start when something already answers at the service address.
            if (licenseServer != null || Answers())
            {
                return;
            }
            // Runs start.sh in the background and polls once a second with kill -0 while this test
            // process is alive. When the test process is gone, it sends TERM to start.sh.
            string watch = "bash '" + Path.Combine(Repo, "start.sh") + "' & site=$!; while kill -0 " + System.Diagnostics.Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill -TERM $site";
            licenseServer = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", "-c \"" + watch + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits up to about 120 seconds for the service to answer. If it never does, the
            // method still returns without an error.
            for (int i = 0; i < 120 && !Answers(); i++)
            {
                Thread.Sleep(1000);
            }
        }

        private static bool Answers()
        {
            try
            {
                // HTTP error statuses also raise WebException, so only a successful response
                // counts as answering.
                new System.Net.WebClient().DownloadString("http://127.0.0.1:8080/LicenseWebService/LicenseWebService.svc");
                return true;
            }
            catch (System.Net.WebException)
            {
                return false;
            }
        }

        private static void CreateDatabase(string file, string schema)
        {
            // Opening the connection creates the database file. The whole schema text is then
            // passed as a single command.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(schema), conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>在站点的应用程序域中运行测试（test 不能捕获外部变量）</summary>
        public static void Run(Action test)
        {
            // The test runs in the site domain. Failures come back as exception text, so the xunit
            // message carries the stack trace from that domain.
            string error = Host.Invoke(test);
            if (error != null)
            {
                throw new Xunit.Sdk.XunitException(error);
            }
        }
    }

    /// <summary>站点应用程序域中的测试宿主：返回测试的异常文本</summary>
    public class SiteHost : MarshalByRefObject
    {
        public string Invoke(Action test)
        {
            try
            {
                test();
                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            finally
            {
                // Clears any request set by Site.Request so it does not carry over into the next
                // test on the same thread.
                HttpContext.Current = null;
            }
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the cross-domain proxy alive for the whole test run.
            return null;
        }
    }

    /// <summary>站点应用程序域中使用的测试工具：数据库、用户、邮件、请求</summary>
    public static class Site
    {
        private static string DataFile(string name)
        {
            // AppDomainAppPath points at the temporary site root only inside the hosted domain.
            return Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", name);
        }

        /// <summary>在应用数据库中执行SQL（@p0, @p1 ... 为参数），返回第一行第一列</summary>
        public static string Sql(string sql, params object[] values) => SqlOn("ApplicationSetting.db", sql, values);

        /// <summary>在指定数据库文件中执行SQL（bit 列按保存的文本返回）</summary>
        public static string SqlOn(string database, string sql, params object[] values)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + DataFile(database)))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                {
                    // Binds values by position to @p0, @p1 and so on. A null value is sent as
                    // DBNull.
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                    }
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        // Returns null when there is no row, when the statement returns no columns
                        // (as with INSERT), or when the first value is NULL. This lets Sql serve
                        // for inserts as well.
                        if (!reader.Read() || reader.FieldCount == 0 || reader.IsDBNull(0))
                        {
                            return null;
                        }
                        // A stored 'true' is returned as "true", where Convert.ToString on the
                        // bool would give "True".
                        return reader.GetFieldType(0) == typeof(bool) ? reader.GetString(0) : Convert.ToString(reader.GetValue(0));
                    }
                }
            }
        }

        /// <summary>建立邮件域名与有效的用户邮箱映射，返回已登录的用户身份</summary>
        public static UserInfoModel AddUser(string accountName, string password = "123456")
        {
            // The mail.test domain row is created only once. The application cache is cleared so
            // the new domain is seen.
            if (Sql("select ID from MailServerDomain where DomainName='mail.test'") == null)
            {
                Sql("insert into MailServerDomain (DomainName) values ('mail.test')");
                PublicFunctions.ApplicationCache.ClearApplicationCache();
            }
            string domainId = Sql("select ID from MailServerDomain where DomainName='mail.test'");
            string userGuid = Guid.NewGuid().ToString();
            // Each call adds a new mapping with a fresh UserGuid and MailServerAccountID 0.
            // IsValid is stored as the text 'true'.
            Sql("insert into UserMailServerAccountMapping (UserGuid, Name, MailServerAccountName, Password, MailServerDomainID, MailServerAccountID, IsValid) values (@p0, @p1, @p2, @p3, @p4, 0, 'true')",
                userGuid, accountName + "的名字", accountName, password, Convert.ToInt32(domainId));
            UserInfoModel user = new UserInfoModel
            {
                IsLoggin = true,
                UserGuid = userGuid,
                Username = accountName,
                Realname = accountName + "的名字",
                LastLoginDate = DateTime.Now.ToString(),
                RoleCodeDictionary = new Dictionary<string, string>(),
                MainJobDepartmentCodeDictionary = new Dictionary<string, string>()
            };
            user.CookieVerifyCode = user.GenerateCookieVerifyCode();
            return user;
        }

        /// <summary>以邮件服务器写入的方式放入一封邮件（table 为 Inbox 或 Sent），返回 MailGuid</summary>
        public static string AddMail(string table, UserInfoModel user, string from, string to, string subject, string folder = null, string body = "<p>正文</p>", string date = null)
        {
            string mailGuid = Guid.NewGuid().ToString();
            // The table name is spliced into the SQL text, while everything else is a parameter.
            // @p3 fills both MailFrom and FromAddress, and @p6 fills both HTMLBody and Body.
            // MailServerMessageID is a random number from 0 to 99999. The folder defaults to the
            // table name, and the date defaults to now.
            Sql("insert into " + table + " (MailGuid, UserGuid, MailServerMessageID, Folder, MailFrom, FromAddress, MailTo, CC, Subject, HTMLBody, Body, Size, Date, IsNew, IsRead, IsValid, IsApproved) values (@p0, @p1, abs(random() % 100000), @p2, @p3, @p3, @p4, '', @p5, @p6, @p6, 100, @p7, 'true', 'false', 'true', 'true')",
                mailGuid, user.UserGuid, folder ?? table, from, to, subject, body, date ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return mailGuid;
        }

        /// <summary>改变当前站点的一个 appSettings 值（只在内存中）</summary>
        public static void SetAppSetting(string key, string value)
        {
            System.Collections.Specialized.NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
            // AppSettings is read-only, so the indexer set would throw. Reflection clears the
            // non-public IsReadOnly flag first. The change then lasts for the rest of the hosted
            // domain's life.
            typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            settings[key] = value;
        }

        /// <summary>设置当前请求（HttpContext.Current），供直接调用页面所调用的代码</summary>
        public static void Request(string page, string query = "", Dictionary<string, string> form = null, UserInfoModel user = null, Dictionary<string, byte[]> files = null, string remoteAddress = "127.0.0.1")
        {
            HttpContext.Current = new HttpContext(new TestWorkerRequest(page, query, form, files, user, remoteAddress));
        }

        /// <summary>
        /// 在授权检查之后运行页面自身的 Page_Load（当前请求由 Request 设置），返回页面写出的内容；
        /// 由标记编译的页面（BuildManager.CreateInstanceFromVirtualPath）先建立控件和母版，最后写出页面主内容
        /// </summary>
        public static string Load(System.Web.UI.Page page, UserInfoModel user = null)
        {
            HttpContext context = HttpContext.Current;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            foreach (FieldInfo field in typeof(System.Web.UI.Page).GetFields(flags))
            {
                // The page is not run through the pipeline, so its private context, request and
                // response fields are filled from the current request by type.
                object value = field.FieldType == typeof(HttpContext) ? context : field.FieldType == typeof(HttpResponse) ? context.Response : field.FieldType == typeof(HttpRequest) ? (object)context.Request : null;
                if (value != null) field.SetValue(page, value);
            }
            // Pages compiled from markup live in an assembly other than App's. Only those pages
            // get a control tree and master page built first.
            bool markup = page.GetType().Assembly != typeof(App).Assembly;
            if (markup)
            {
                page.GetType().GetMethod("FrameworkInitialize", flags).Invoke(page, null);
                typeof(System.Web.UI.Page).GetMethod("ApplyMasterPage", flags).Invoke(page, null);
            }
            // Replaces the authorization objects, and uses an empty UserInfoModel when no user is
            // given.
            if (page is UserPageBaseClass)
            {
                ((UserPageBaseClass)page).CheckUserObject = new CheckUserClass();
                ((UserPageBaseClass)page).UserInfo = user ?? new UserInfoModel();
            }
            try
            {
                // Page_Load is called by reflection whatever its visibility.
                page.GetType().GetMethod("Page_Load", flags).Invoke(page, new object[] { page, EventArgs.Empty });
            }
            catch (TargetInvocationException ex) when (ex.InnerException is ThreadAbortException)
            {
                // Response.Redirect or End aborts the thread, and reflection wraps that abort.
                // ResetAbort cancels it so the output written so far can be returned.
                Thread.ResetAbort();
            }
            // Only the master's main content placeholder is rendered, not the whole page.
            if (markup) page.Master.FindControl("PageMainContentPlaceHolder").RenderControl(new System.Web.UI.HtmlTextWriter(context.Response.Output));
            // Flush pushes buffered output into SendResponseFromMemory, so Body holds it when it
            // is read next.
            context.Response.Flush();
            return ((TestWorkerRequest)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest))).Body;
        }

        /// <summary>经 ASP.NET 管道请求页面，返回响应</summary>
        public static TestWorkerRequest Page(string page, string query = "", Dictionary<string, string> form = null, UserInfoModel user = null)
        {
            TestWorkerRequest wr = new TestWorkerRequest(page, query, form, null, user, "127.0.0.1");
            // ProcessRequest can finish asynchronously. EndOfRequest sets Done, and the wait fails
            // the test after 120 seconds.
            HttpRuntime.ProcessRequest(wr);
            Assert.True(wr.Done.WaitOne(120000), "请求超时：" + page);
            return wr;
        }
    }

    /// <summary>模拟请求：GET、POST 表单、multipart 上传、登录 Cookie，并记录响应</summary>
    public class TestWorkerRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// A null body means the request is a GET.
        /// </summary>
        private readonly byte[] body;
        private readonly string contentType;
        private readonly string cookie;
        private readonly string remoteAddress;
        private readonly MemoryStream output = new MemoryStream();
        private readonly string path;

        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public TestWorkerRequest(string page, string query, Dictionary<string, string> form, Dictionary<string, byte[]> files, UserInfoModel user, string remoteAddress)
            : base(page, query ?? "", new StringWriter())
        {
            this.remoteAddress = remoteAddress;
            this.path = "/" + page;
            if (user != null)
            {
                // The login cookie is named by the CookieKey setting. Its value is the user
                // serialized to JSON, Base64-encoded with "unicode", then URL-encoded.
                this.cookie = System.Configuration.ConfigurationManager.AppSettings["CookieKey"] + "=" + HttpUtility.UrlEncode(Base64.EncodeBase64("unicode", new JavaScriptSerializer().Serialize(user)));
            }
            if (files != null)
            {
                string boundary = "----test" + Guid.NewGuid().ToString("N");
                MemoryStream ms = new MemoryStream();
                Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                // Form fields come first, then each file as a part named "file" whose filename is
                // the dictionary key. The closing boundary ends the body.
                foreach (KeyValuePair<string, string> kv in form ?? new Dictionary<string, string>())
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
                }
                foreach (KeyValuePair<string, byte[]> kv in files)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + kv.Key + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    ms.Write(kv.Value, 0, kv.Value.Length);
                    write("\r\n");
                }
                write("--" + boundary + "--\r\n");
                body = ms.ToArray();
                contentType = "multipart/form-data; boundary=" + boundary;
            }
            else if (form != null)
            {
                // Without files, the form is sent URL-encoded as key=value pairs joined by '&'.
                body = Encoding.UTF8.GetBytes(string.Join("&", form.Select(kv => HttpUtility.UrlEncode(kv.Key) + "=" + HttpUtility.UrlEncode(kv.Value))));
                contentType = "application/x-www-form-urlencoded";
            }
        }

        /// <summary>
        /// Decodes everything the runtime wrote so far as UTF-8.
        /// </summary>
        public string Body { get { return Encoding.UTF8.GetString(output.ToArray()); } }

        public string Location { get { string v; Headers.TryGetValue("Location", out v); return v; } }

        public override string GetUriPath() { return path; }

        public override string GetFilePath() { return path; }

        public override string GetPathInfo() { return ""; }

        public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

        public override string GetRemoteAddress() { return remoteAddress; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content type and length are reported only for POST bodies. The cookie is null when
            // no user was given.
            if (body != null && index == HeaderContentType) return contentType;
            if (body != null && index == HeaderContentLength) return body.Length.ToString();
            if (index == HeaderCookie) return cookie;
            if (index == HeaderHost) return "127.0.0.1";
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody() { return body; }

        /// <summary>
        /// The whole body is preloaded, so the runtime has nothing further to read.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        /// <summary>
        /// Header names compare case-insensitively. A repeated header keeps only its last value.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value) { Headers[GetKnownResponseHeaderName(index)] = value; }

        public override void SendUnknownResponseHeader(string name, string value) { Headers[name] = value; }

        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        /// <summary>
        /// Signals Site.Page that the request has finished.
        /// </summary>
        public override void EndOfRequest() { Done.Set(); }
    }
}
