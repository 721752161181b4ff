// The settings control's preview page and the report manager's subscription page, through the
// running web host that ./run.sh starts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Evvinix.GARBEREX.Tests
{
    /// <summary>
    /// One client with a cookie container per test, so the session cookie carries from the GET to
    /// the POST and any later GET.
    /// </summary>
    public class WebHostTests
    {
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        {
            BaseAddress = new Uri("http://127.0.0.1:8080/")
        };

        private string Get(string page)
        {
            // Blocks on the task so that tests can stay synchronous.
            return _client.GetStringAsync(page).Result;
        }

        // Posts the page back with its hidden fields and the given controls, named by their IDs.
        private string PostBack(string page, Dictionary<string, string> fields)
        {
            // A GET comes first to collect the hidden fields and the full control names the page
            // generates.
            string html = Get(page);
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            // The pattern relies on the host rendering attributes in the order type, name, id,
            // value.
            foreach (Match hidden in Regex.Matches(html, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                form.Add(new KeyValuePair<string, string>(hidden.Groups[1].Value, hidden.Groups[2].Value));
            }
            foreach (KeyValuePair<string, string> field in fields)
            {
                // Names are matched by their ending, since prefixes may come before the control
                // ID. Only the first match is used, and if nothing matches the field is posted
                // with an empty name.
                string name = Regex.Match(html, "name=\"([^\"]*" + field.Key + ")\"").Groups[1].Value;
                form.Add(new KeyValuePair<string, string>(name, field.Value));
            }
            return _client.PostAsync(page, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void PreviewShowsTheTypedFolderEncoded()
        {
            string html = PostBack("Default.aspx", new Dictionary<string, string>
            {
                { "txtWindowsFolder", "/srv/reports & \"Q1\"" },
                { "btnClick", "Show folder" }
            });
            // The ampersand and quotes must come back HTML-encoded inside the label.
            Assert.Contains(">Folder Path is /srv/reports &amp; &quot;Q1&quot;</span>", html);
        }

        [Fact]
        public void SubscriptionSettingsAreSavedAndReopened()
        {
            // The spaces around the folder test that saving trims it.
            string html = PostBack("Subscription.aspx", new Dictionary<string, string>
            {
                { "txtWindowsFolder", " /srv/share " },
                { "dropDownRenderFormat", ".pdf" },
                { "btnSave", "Save" }
            });
            // The saved list shows the trimmed folder and a format of PDF, derived from the chosen
            // ".pdf" option.
            Assert.Contains("WindowFolderLocation = /srv/share<br />RenderFormat = PDF<br />RenderExtension = .pdf<br />", html);

            // A fresh GET in the same session must show the saved values restored in the controls.
            html = Get("Subscription.aspx");
            Assert.Matches("value=\"/srv/share\" name=\"[^\"]*txtWindowsFolder\"", html);
            Assert.Contains("<option selected=\"selected\" value=\".pdf\">PDF</option>", html);
        }
    }
}
