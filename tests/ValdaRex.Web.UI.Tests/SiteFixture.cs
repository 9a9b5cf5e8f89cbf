/*
 * Runs the example site as a live server for the page tests. The constructor copies the site and
 * the test pages into a new temporary folder, starts the site's start script through bash with the
 * folder and port in environment variables, and then polls until a page answers. Get and Post are
 * how the tests reach the server, and Post rebuilds a form from a page's hidden inputs. Dispose
 * stops the server and deletes the folder, and it also runs when start-up fails.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace ValdaRex.Web.UI.Tests
{
    /// <summary>
    /// Serves a copy of the example site, with the pages under Pages/ added, through the example's
    /// own start script on 127.0.0.1:8180, and stops it after the tests.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const string Root = "http://127.0.0.1:8180/";

        private readonly Process _server;
        /// <summary>
        /// Each fixture gets its own folder, so separate runs neither share nor overwrite each
        /// other's copied files.
        /// </summary>
        private readonly string _site = Path.Combine(Path.GetTempPath(), "valdarex-site-" + Guid.NewGuid().ToString("N"));

        public SiteFixture()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the folder of the test binaries until it finds one that contains
            // example/serve.sh, and takes that as the repository root.
            while (!File.Exists(Path.Combine(repo, "example", "serve.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));

            Copy(Path.Combine(repo, "example"), _site);
            // The test pages are copied after the example, so a test page with the same name
            // replaces the example's page.
            Copy(Path.Combine(repo, "tests", "ValdaRex.Web.UI.Tests", "Pages"), _site);

            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "example", "serve.sh") + "\"");
            start.UseShellExecute = false;
            start.EnvironmentVariables["SITE_DIR"] = _site;
            start.EnvironmentVariables["PORT"] = "8180";
            _server = Process.Start(start);

            // Retries once a second for up to three minutes, and a WebException means the site is
            // not ready yet; once the time is up or the process has exited, the fixture cleans up
            // and rethrows the last error.
            for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
            {
                try
                {
                    Get("Default.aspx");
                    return;
                }
                catch (WebException)
                {
                    if (DateTime.Now > end || _server.HasExited)
                    {
                        Dispose();
                        throw;
                    }
                }
            }
        }

        public string Get(string path)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString(Root + path);
        }

        /// <summary>
        /// Posts the page's hidden fields back, with the given fields added or replaced.
        /// </summary>
        public string Post(string path, string page, params string[] fields)
        {
            NameValueCollection form = new NameValueCollection();
            // The pattern expects type before name and name before value in each input tag; each
            // value is HTML-decoded, the way a browser would submit it.
            foreach (Match input in Regex.Matches(page, "<input type=\"hidden\"[^>]*?name=\"([^\"]*)\"[^>]*?value=\"([^\"]*)\""))
                form[input.Groups[1].Value] = HttpUtility.HtmlDecode(input.Groups[2].Value);
            // fields holds name, value pairs; a pair replaces a field taken from the page, and a
            // later pair replaces an earlier one.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];

            using (WebClient client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(Root + path, form));
        }

        public void Dispose()
        {
            if (!_server.HasExited)
            {
                // Runs kill with its default signal, then waits up to 30 seconds for the server
                // process to end.
                Process.Start("kill", _server.Id.ToString()).WaitForExit();
                _server.WaitForExit(30000);
            }
            // Removes the copied site and everything under it.
            Directory.Delete(_site, true);
        }

        /// <summary>
        /// Copies a folder and all its subfolders, overwriting any file that is already there.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(from))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
