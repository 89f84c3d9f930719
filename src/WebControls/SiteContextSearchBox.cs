using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
namespace Evledex.SharePoint.WebControls
{
    /// <summary>
    /// Renders as a row of table cells: the portal search box when the web belongs to a portal,
    /// otherwise a plain site search form.
    /// </summary>
    [Guid("D0B4E209-69FE-48a3-AEFB-D087F424EFBE")]
    [ToolboxData("<{0}:SiteContextSearchBox runat=server></{0}:SiteContextSearchBox>")]
    public class SiteContextSearchBox : SPControl, INamingContainer
    {
        TableCell _cellOne;
        TableCell _cellTwo;
        TableCell _cellThree;
        TableCell _cellFour;
        TableCell _cellFive;

        SPWeb _currentWeb;

        // used in non-publishing sites
        ViewSearchForm viewSearchForm;

        protected override void Render(HtmlTextWriter output)
        {
            // Ensures the cells exist before rendering, since Render may run before anything else
            // has built the child controls.
            this.EnsureChildControls();
            try
            {
                // Any exception while rendering becomes an inline message, so a failing box does
                // not break the rest of the page.
                this.RenderChildren(output);
            }
            catch (Exception ex)
            {
                output.WriteLine("The following error occurred in this Web Part.  Please contact your administrator for further assistance. \n" + ex.Message);
            }
        }

        /// <summary>
        /// Registers the client script shared by all portal search boxes on the page. Element ids
        /// are passed in as arguments, so one copy of the script serves every instance.
        /// </summary>
        protected void RenderSearchOptions()
        {
            string thisSearchUrl = "";
            string scopeThisString = "";
            string scopeRootString = "";

            thisSearchUrl = _currentWeb.PortalUrl + "search.aspx?k=";

            // Builds the "This Site" restriction from the web's server-relative URL. Single quotes
            // are doubled for the query literal, then the whole clause is URL-encoded. For
            // example, "/sites/a'b" becomes "/sites/a''b" before encoding.
            scopeThisString = "&w=" + SPEncode.UrlEncode("CONTAINS(\"DAV:href\",'\"" + _currentWeb.ServerRelativeUrl.Replace("'", "''") + "\"')AND(\"DAV:href\"LIKE'%" + _currentWeb.ServerRelativeUrl.Replace("'", "''") + "/%')");

            // A root web gets no "Site Collection" restriction and no ROOT option in the dropdown,
            // so the ROOT case in the script is only reachable when this string is set.
            if (!_currentWeb.IsRootWeb)
                scopeRootString = "&w=" + SPEncode.UrlEncode("CONTAINS(\"DAV:href\",'\"" + _currentWeb.Site.RootWeb.ServerRelativeUrl.Replace("'", "''") + "\"')AND(\"DAV:href\"LIKE'%" + _currentWeb.Site.RootWeb.ServerRelativeUrl.Replace("'", "''") + "/%')");


            StringBuilder sb = new StringBuilder();
            sb.Append("<SCRIPT language=JavaScript>\n");
            sb.Append("<!--\n");
            sb.Append("function SubmitPortalSearch(arg, scopesId, searchStringId) {\n");

            sb.Append("  var searchKeyword = document.getElementById(searchStringId).value;\n");
            sb.Append("  if(searchKeyword == '')\n");
            sb.Append("  {");
            sb.Append("    alert('Please enter one or more search words.');\n");
            sb.Append("\t\t if(null != event) event.returnValue = false;\n");
            sb.Append("\t\t return;\n");
            sb.Append("\t }\n");

            // The keyword is appended after the base URL "…search.aspx?k=", so the scope clauses
            // below follow as extra query parameters.
            sb.Append("\tvar searchUrl = \"" + thisSearchUrl + "\" + encodeURIComponent(searchKeyword);\n");

            // The advanced link adds pt=all to the same search URL.
            sb.Append(" if(arg=='advanced') searchUrl+='&pt=all';\n");

            sb.Append("  var dd = document.getElementById(scopesId);\n");
            sb.Append("  var scope = dd.options[dd.selectedIndex].value;\n");

            sb.Append("  switch(scope){\n");
            // ALL adds no restriction and searches the whole portal.
            sb.Append("    case 'ALL':\n break;\n");
            // The C# strings are script-encoded because they are embedded inside a double-quoted
            // JavaScript literal.
            sb.Append("    case 'THIS':\n searchUrl+=\"" + SPEncode.ScriptEncode(scopeThisString) + "\";\n break;\n");
            sb.Append("    case 'ROOT':\n searchUrl+=\"" + SPEncode.ScriptEncode(scopeRootString) + "\";\n break;\n");
            sb.Append("    default:break;}\n");

            // Navigates the top window, so the search leaves any frame the box sits in.
            sb.Append("\twindow.top.window.location = searchUrl;\n");

            sb.Append(" if(null != event) event.returnValue = false;\n");

            sb.Append(" return;\n");
            sb.Append("}\n");

            sb.Append(" function CustomSearchKeyDown(event, scopesId, searchStringId){\n");

            sb.Append(" if (IsKeyDownSubmit(event)){\n");
            sb.Append("\t\tSubmitPortalSearch('form',scopesId,searchStringId);\n");
            sb.Append("\t\treturn false;}\n");
            sb.Append("\t\treturn true;}\n");

            sb.Append("// -->\n");
            sb.Append("</SCRIPT>");

            // Registration is keyed, so a second box on the page reuses the first one's script
            // instead of emitting a duplicate.
            if (!Page.IsClientScriptBlockRegistered("searchPortal"))
            {
                Page.RegisterClientScriptBlock("searchPortal", sb.ToString());
            }
        }

        /// <summary>
        /// Preloads the hover and pressed images for the go button, so swapping them on mouse
        /// events needs no fetch.
        /// </summary>
        protected void RenderSPSFunctions()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<SCRIPT language=JavaScript>\n");
            sb.Append("<!--\n");
            sb.Append("function newImage(arg) {\n");
            sb.Append("\tvar\trslt = new Image();\n");
            sb.Append("\trslt.src = arg;\n");
            sb.Append("\treturn rslt;\n");
            sb.Append("}\n");
            sb.Append("function changeImages(a, b)\t{\n");
            sb.Append("\ta.src =\tb;\n");
            sb.Append("}\n");

            sb.Append("newImage(\"\\/_layouts\\/images\\/icongo02.gif\");\n");
            sb.Append("newImage(\"\\/_layouts\\/images\\/icongo03.gif\");\n");

            sb.Append("// -->\n");
            sb.Append("</SCRIPT>");


            if (!Page.IsClientScriptBlockRegistered("imageHover"))
            {
                Page.RegisterClientScriptBlock("imageHover", sb.ToString());

            }
        }

        protected override void CreateChildControls()
        {
            // The web comes from the current request context and decides which of the two layouts
            // is built.
            _currentWeb = SPControl.GetContextWeb(Context);

            // only rendering search portal search box if the web is in a portal
            if (_currentWeb.PortalMember)
            {
                RenderSPSFunctions();
                RenderSearchOptions();

                // empty cell
                _cellOne = new TableCell();
                _cellOne.CssClass = "ms-searchform";
                _cellOne.Wrap = false;
                _cellOne.Height = Unit.Pixel(32);
                _cellOne.Attributes.Add("style", "padding-left: 4px;");

                // to go with the empty cell...
                this.Controls.Add(_cellOne);


                // cell with link to advanced search page
                _cellTwo = new TableCell();
                _cellTwo.CssClass = "ms-searchform";
                _cellTwo.Wrap = false;

                this.Controls.Add(_cellTwo);

                HyperLink linkAdvancedSearch = new HyperLink();
                linkAdvancedSearch.AccessKey = "S";
                linkAdvancedSearch.ToolTip = "Advanced Search";
                linkAdvancedSearch.Text = "Advanced Search";
                linkAdvancedSearch.ImageUrl = "/_layouts/images/SPSSearch2.gif";
                linkAdvancedSearch.BorderWidth = 0;
                
                linkAdvancedSearch.Attributes.Add("style", "vertical-align: 2;cursor:hand;");
                _cellTwo.Controls.Add(linkAdvancedSearch);

                // cell with name of text box and dropdown for querying
                _cellThree = new TableCell();
                _cellThree.CssClass = "ms-searchform";
                _cellThree.Wrap = false;
                _cellThree.Attributes.Add("style", "padding-left: 4px;");

                this.Controls.Add(_cellThree);

                // The walk toward an enclosing form starts at this control's parent as it stands
                // when children are created.
                Control goSearch = this.Parent;

                HtmlSelect queryTextScopes = new HtmlSelect();
                // The id is pinned to its client id, and that same value is later passed to the
                // script, so the script can find the element.
                queryTextScopes.ID = queryTextScopes.ClientID;
                queryTextScopes.Attributes.Add("class", "ms-descriptiontext");
                queryTextScopes.Attributes.Add("style", "vertical-align: 3");


                // first, "ALL SOURCES",
                ListItem allResult = new ListItem("All Sources", "ALL");
                // The option values ALL, ROOT and THIS must match the case labels in
                // SubmitPortalSearch.
                queryTextScopes.Items.Add(allResult);
                
                // second, "OPERATION SITE COLLECTION",
                // i.e., portal scope for our search
                if (!_currentWeb.IsRootWeb)
                {
                    ListItem rootResult = new ListItem("Site Collection", "ROOT");
                    queryTextScopes.Items.Add(rootResult);
                }

                // third, "THIS SITE",
                // i.e., this web as search scope
                ListItem thisResult = new ListItem("This Site", "THIS");
                // "This Site" is preselected, so the default search is limited to the current web.
                thisResult.Selected = true;
                queryTextScopes.Items.Add(thisResult);

                // settig up the search text box
                HtmlInputText queryText = new HtmlInputText();
                queryText.ID = queryText.ClientID;

                queryText.Size = 25;
                queryText.MaxLength = 300;
                queryText.Attributes.Add("accesskey", "S");
                queryText.Attributes.Add("class", "ms-searchbox ms-descriptiontext");
                queryText.Attributes.Add("style", "width:170px;vertical-align: 3");
                queryText.Attributes.Add("alt", "Search this Site via the Portal");
                queryText.Attributes.Add("title", "Search this Site via the Portal");
                
                // search for parent control that is a form
                // in case the pahre part is not in a form
                while (goSearch != null && !(goSearch is HtmlForm))
                {
                    goSearch = goSearch.Parent;
                }

                // Without an enclosing server form, the box wraps its inputs in its own GET form.
                // Enter is then handled by the form's action rather than by a key handler.
                bool notInForm = (goSearch == null);

                // there is no parent HtmlForm, we need to render a form here
                HtmlGenericControl newForm = new HtmlGenericControl("form");
                if (notInForm)
                {


                    newForm.ID = "branelorCustomSiteSearch";
                    newForm.Attributes.Add("method", "GET");
                    _cellThree.Controls.Add(newForm);

                    // Inside its own form, the select and text box sit in the form, not directly
                    // in the cell. That changes the child indexes used further down.
                    newForm.Controls.Add(queryTextScopes);
                    newForm.Controls.Add(queryText);
                }
                else
                {
                    _cellThree.Controls.Add(queryTextScopes);
                    _cellThree.Controls.Add(queryText);
                }
        

                // cell with execute search image...
                _cellFour = new TableCell();
                _cellFour.CssClass = "ms-searchform";
                _cellFour.Wrap = false;
                _cellFour.Attributes.Add("style", "padding-left: 4px;");

                this.Controls.Add(_cellFour);

                HyperLink linkSearch = new HyperLink();
                linkSearch.AccessKey = "S";
                linkSearch.ToolTip = "Execute Search";
                linkSearch.Text = "Execute Search";
                _cellFour.Controls.Add(linkSearch);

                Image imgSearch = new Image();
                imgSearch.AlternateText = "Execute Search";
                imgSearch.ImageUrl = "/_layouts/images/icongo01.gif";
                imgSearch.BorderWidth = 0;
                imgSearch.Attributes.Add("ONMOUSEOVER", "changeImages(this, '\\/_layouts\\/images\\/icongo02.gif'); return true;");
                imgSearch.Attributes.Add("ONMOUSEOUT", "changeImages(this, '\\/_layouts\\/images\\/icongo01.gif'); return true;");
                imgSearch.Attributes.Add("ONMOUSEDOWN", "changeImages(this, '\\/_layouts\\/images\\/icongo03.gif'); return true;");
                imgSearch.Attributes.Add("ONMOUSEUP", "changeImages(this, '\\/_layouts\\/images\\/icongo02.gif'); return true;");


                imgSearch.Attributes.Add("style", "vertical-align: 2;cursor:hand;");
                linkSearch.Controls.Add(imgSearch);

                // cell with a blank image so we have horizontal padding
                // on thie right hand side of the button - taking up all the space
                // if we don't have this image then the icon just gets pushed way over to the right
                Image imgBlank = new Image();
                imgBlank.ImageUrl = "/_layouts/images/blank.gif";
                imgBlank.Width = Unit.Pixel(4);
                imgBlank.AlternateText = "";
                _cellFour.Controls.Add(imgBlank);


                // empty cell - spans the same columns as cell 2
                _cellFive = new TableCell();
                _cellFive.CssClass = "ms-searchform";
                _cellFive.Wrap = false;
                // Spans two columns, matching the advanced-search cell and its neighbour.
                _cellFive.ColumnSpan = 2;
                _cellFive.Height = Unit.Pixel(32);
                _cellFive.Attributes.Add("style", "padding-left: 4px");
                this.Controls.Add(_cellFive);

                // set the onclick/onkeypressed actions for the controls we've created
                // each will call a js function and pass the id of the select and the text box
                // so that we can parse the correct info at runtime

                // advanced search link
                HyperLink openAdvanced = (HyperLink)_cellTwo.Controls[0];
                openAdvanced.NavigateUrl = "javascript:SubmitPortalSearch('advanced', '" + SPEncode.ScriptEncode(queryTextScopes.ClientID) + "', '" + SPEncode.ScriptEncode(queryText.ClientID) + "');";

                // search button
                HyperLink startSearch = (HyperLink)_cellFour.Controls[0];
                startSearch.NavigateUrl = "javascript:SubmitPortalSearch('go', '" + SPEncode.ScriptEncode(queryTextScopes.ClientID) + "', '" + SPEncode.ScriptEncode(queryText.ClientID) + "');";


                // handle hitting 'enter' on the form,
                // we need to do this differently, since if we are setting NavigateUrl on an anchor
                // then the submit doesn't happen and the browser barfs on the JS URL (in FF at least)
                // if we aren't setting NavigateUrl, then javascript: will fire in response to
                // the hitting of the 'return' key
                if (notInForm)
                {
                    // When the box has its own form, that form is the only child of the third
                    // cell.
                    HtmlGenericControl searchForm = (HtmlGenericControl)_cellThree.Controls[0];
                    searchForm.Attributes.Add("action", "javascript:SubmitPortalSearch('form', '" + SPEncode.ScriptEncode(queryTextScopes.ClientID) + "', '" + SPEncode.ScriptEncode(queryText.ClientID) + "');");
                }
                else
                {
                    // Inside a page form, the cell holds the select at index 0 and the text box at
                    // index 1, in the order they were added.
                    HtmlInputText textBox = (HtmlInputText)_cellThree.Controls[1];
                    textBox.Attributes.Add("onKeyDown", "return CustomSearchKeyDown(event, '" + SPEncode.ScriptEncode(queryTextScopes.ClientID) + "','" + SPEncode.ScriptEncode(queryText.ClientID) + "');");

                }
            }
            else
            {
                // this Web part is not on a portal - do not render the cross-portal search
                // insteax, use the view search control
                viewSearchForm = new ViewSearchForm();
                viewSearchForm.ID = "L_SearchView";
                viewSearchForm.Prompt = "Search this site";
                viewSearchForm.Go = "Go";
                viewSearchForm.Action = "searchresults.aspx";

                this.Controls.Add(viewSearchForm);

            }

            // Children are built before base.CreateChildControls is called.
            base.CreateChildControls();

        }
    }
}
