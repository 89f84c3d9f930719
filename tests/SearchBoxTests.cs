/*
 * Tests the site-context search box and its web part by rendering each inside a real ASP.NET page
 * and inspecting the HTML. Render builds a page whose Build callback places the controls, with a
 * web set as the request's context web. Portal webs are expected to emit a scope select and a
 * SubmitPortalSearch script, and other webs a plain site search. Search pulls that script out of
 * the HTML and runs it with Jint against minimal window and document objects to learn the URL it
 * navigates to.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Evledex.SharePoint.WebControls;
using Evledex.SharePoint.WebPartPages;
using Jint;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace Evledex.SharePoint.Tests
{
    public class SearchBoxTests
    {
        static SearchBoxTests()
        {
            // Lets ASP.NET make pages outside an application domain of its own.
            AppDomain.CurrentDomain.SetData(".appDomain", "*");
            // The application path is the test's base directory and its virtual root is "/", so
            // the worker requests below resolve against them.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        class TestPage : Page
        {
            public Action<TestPage, HtmlForm> Build;

            protected override void OnInit(EventArgs e)
            {
                HtmlForm form = new HtmlForm();
                Controls.Add(form);
                // Build runs before base.OnInit, so the controls it adds are already in the tree
                // when Init and the later stages reach them.
                Build(this, form);
                base.OnInit(e);
            }
        }

        // Runs a page through its lifecycle with the web as its context web, and returns the HTML.
        static string Render(SPWeb web, Action<TestPage, HtmlForm> build)
        {
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new SimpleWorkerRequest("default.aspx", "", output));
            // Code that reads HttpContext.Current while the page renders sees this request and the
            // web set on the next line.
            HttpContext.Current = context;
            SPControl.SetContextWeb(context, web);
            TestPage page = new TestPage();
            page.Build = build;
            page.ProcessRequest(context);
            // Without the flush, buffered response text may not have reached the writer yet.
            context.Response.Flush();
            // CRLF becomes LF so that the "\n" in the patterns used by Clause and Search match.
            return output.ToString().Replace("\r\n", "\n");
        }

        static SPWeb PortalWeb(string siteUrl, string webUrl)
        {
            SPWeb web = new SPSite(siteUrl).OpenWeb(webUrl);
            web.PortalUrl = "http://localhost/portal/";
            return web;
        }

        static string Id(string html, string tag)
        {
            // Returns the id of the first such tag, or an empty string when there is none. For
            // example, `<select name="n" id="x_s"` gives x_s.
            return Regex.Match(html, "<" + tag + " name=\"[^\"]*\" id=\"([^\"]*)\"").Groups[1].Value;
        }

        // The select's and text box's rendered ids, as the script calls take them.
        static string Ids(string html)
        {
            // For example, "'x_s', 'x_t'".
            return "'" + Id(html, "select") + "', '" + Id(html, "input") + "'";
        }

        // The clause that the script adds for a scope, URL-decoded.
        static string Clause(string html, string scope)
        {
            // When the script has no case for the scope, this is empty, which gives "" after
            // unescaping.
            string encoded = Regex.Match(html, "case '" + scope + "':\n searchUrl\\+=\"([^\"]*)\"").Groups[1].Value;
            // An apostrophe from the URL, such as in /sites/a'b, must arrive percent-encoded in
            // the script.
            Assert.DoesNotContain("'", encoded);
            return Uri.UnescapeDataString(encoded);
        }

        // Runs the page's SubmitPortalSearch for Go with the words typed in the box, and returns the
        // URL it takes the browser to.
        static string Search(string html, string words)
        {
            // Takes the script from the opening "<!--\n" through the first "// -->" that follows.
            string script = Regex.Match(html, "<!--\n(function SubmitPortalSearch[\\s\\S]*?)// -->").Groups[1].Value;
            Engine engine = new Engine();
            engine.SetValue("words", words);
            // getElementById returns this one element for every id, so it serves as both the
            // select, with 'ALL' chosen, and the text box.
            engine.Execute("var event = null, window = { top: {} }, element = { value: words, options: [{ value: 'ALL' }], selectedIndex: 0 };");
            engine.Execute("var document = { getElementById: function (id) { return element; } }; window.top.window = window;");
            engine.Execute(script + "SubmitPortalSearch('go', 'scopes', 'words');");
            // Reads whatever the script assigned to window.location.
            return engine.Evaluate("window.location").AsString();
        }

        static int Count(string html, string text)
        {
            return Regex.Matches(html, Regex.Escape(text)).Count;
        }

        [Fact]
        public void PortalSubsiteWebPartInFormSearchesWithScopes()
        {
            // The whole output is HTML-decoded, so entity-encoded attributes and script compare as
            // plain text.
            string html = HttpUtility.HtmlDecode(Render(PortalWeb("/sites/a'b", "/sites/a'b/sub"), (page, form) => form.Controls.Add(new SiteContextSearchBoxWebPart())));

            Assert.Matches("<option value=\"ALL\">All Sources</option>\\s*<option value=\"ROOT\">Site Collection</option>\\s*<option selected=\"selected\" value=\"THIS\">This Site</option>", html);
            // The plus signs and the non-ASCII letter check that the words survive the query
            // encoding and come back unchanged under k.
            string url = Search(html, "c++ straße");
            Assert.StartsWith("http://localhost/portal/search.aspx?k=", url);
            Assert.Equal("c++ straße", HttpUtility.ParseQueryString(new Uri(url).Query)["k"]);
            // The apostrophe in the URL appears doubled inside the quoted clause.
            Assert.Equal("&w=CONTAINS(\"DAV:href\",'\"/sites/a''b/sub\"')AND(\"DAV:href\"LIKE'%/sites/a''b/sub/%')", Clause(html, "THIS"));
            Assert.Equal("&w=CONTAINS(\"DAV:href\",'\"/sites/a''b\"')AND(\"DAV:href\"LIKE'%/sites/a''b/%')", Clause(html, "ROOT"));

            string ids = Ids(html);
            Assert.Contains("href=\"javascript:SubmitPortalSearch('advanced', " + ids + ");\"", html);
            Assert.Contains("href=\"javascript:SubmitPortalSearch('go', " + ids + ");\"", html);
            // In this attribute the ids are expected with no space after the comma.
            Assert.Contains("onKeyDown=\"return CustomSearchKeyDown(event, " + ids.Replace(", ", ",") + ");\"", html);
        }

        [Fact]
        public void PortalRootWebHasNoSiteCollectionScope()
        {
            // The web's URL equals the site's, so it is the root web.
            string html = Render(PortalWeb("/sites/a", "/sites/a"), (page, form) => form.Controls.Add(new SiteContextSearchBox()));

            Assert.Contains("<option selected=\"selected\" value=\"THIS\">This Site</option>", html);
            Assert.DoesNotContain("value=\"ROOT\"", html);
            Assert.Equal("", Clause(html, "ROOT"));
        }

        [Fact]
        public void PortalBoxOutsideFormRendersItsOwnForm()
        {
            string html = HttpUtility.HtmlDecode(Render(PortalWeb("/", "/sub"), (page, form) => page.Controls.Add(new SiteContextSearchBox())));

            string ids = Ids(html);
            // Outside the server form, the box is expected to render a GET form whose action runs
            // SubmitPortalSearch with 'form'.
            Assert.Matches("<form id=\"[^\"]*\" method=\"GET\" action=\"javascript:SubmitPortalSearch\\('form', " + Regex.Escape(ids) + "\\);\"><select [\\s\\S]*</select><input [^>]*/></form>", html);
            Assert.DoesNotContain("onKeyDown", html);
        }

        [Fact]
        public void WebOutsidePortalGetsSiteSearch()
        {
            // No PortalUrl is set, so PortalMember is false.
            string html = Render(new SPSite("/sites/a").OpenWeb("/sites/a/sub"), (page, form) => form.Controls.Add(new SiteContextSearchBoxWebPart()));

            Assert.Contains(">Search this site</label>", html);
            Assert.Contains("value=\"Go\"", html);
            Assert.Contains("searchresults.aspx?SearchString=", html);
            Assert.DoesNotContain("SubmitPortalSearch", html);
            Assert.DoesNotContain("<select", html);
        }

        [Fact]
        public void TwoBoxesShareEachScriptBlock()
        {
            // One box sits outside the server form and one web part sits inside it, so each script
            // block must appear once even though there are two boxes.
            string html = Render(PortalWeb("/", "/sub"), (page, form) =>
            {
                page.Controls.Add(new SiteContextSearchBox());
                form.Controls.Add(new SiteContextSearchBoxWebPart());
            });

            Assert.Equal(2, Count(html, "<select"));
            Assert.Equal(1, Count(html, "function SubmitPortalSearch("));
            Assert.Equal(1, Count(html, "function newImage("));
        }

        [Fact]
        public void WebPartDesignTimeHtmlIsTheBoxHtml()
        {
            SiteContextSearchBoxWebPart webPart = new SiteContextSearchBoxWebPart();
            // The web part is rendered in a page first, so it has a context and client ids when
            // GetDesignTimeHtml renders it again.
            string html = Render(PortalWeb("/", "/sub"), (page, form) =>
            {
                form.Controls.Add(webPart);
            });

            string designTimeHtml = webPart.GetDesignTimeHtml();
            Assert.StartsWith("<td class=\"ms-searchform\"", designTimeHtml);
            Assert.Contains("<select", designTimeHtml);
            // The design-time render must match the web part's part of the page exactly.
            Assert.Contains(designTimeHtml, html);
        }
    }
}
