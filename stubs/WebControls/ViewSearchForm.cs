// Stand-in for SharePoint's ViewSearchForm, the host's API that is not to be had here: a site
// search box and Go button that take the browser to Action with the words as SearchString.
// It renders no <form> of its own, since it may sit inside a page's server form.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class ViewSearchForm : Control
    {
        public string Prompt { get; set; }

        public string Go { get; set; }

        public string Action { get; set; }

        // Renders as one table cell, as it stands in a row of cells.
        protected override void Render(HtmlTextWriter output)
        {
            string boxId = ClientID + "_SearchString";
            string search = HttpUtility.HtmlAttributeEncode("window.location='" + HttpUtility.JavaScriptStringEncode(Action) + "?SearchString='+encodeURIComponent(document.getElementById('" + boxId + "').value);return false;");
            output.Write("<td class=\"ms-searchform\"><label for=\"" + boxId + "\">" + HttpUtility.HtmlEncode(Prompt) + "</label> ");
            output.Write("<input type=\"text\" id=\"" + boxId + "\" onkeydown=\"if(event.keyCode==13){" + search + "}\" /> ");
            output.Write("<input type=\"button\" value=\"" + HttpUtility.HtmlAttributeEncode(Go) + "\" onclick=\"" + search + "\" /></td>");
        }
    }
}
