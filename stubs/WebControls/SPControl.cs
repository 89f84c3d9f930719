// Stand-in for SharePoint's SPControl, the host's API that is not to be had here: the base of
// controls that work on the web the request belongs to.
using System.IO;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class SPControl : Control, IDesignTimeHtmlProvider
    {
        static readonly object ContextWebKey = new object();

        public static SPWeb GetContextWeb(HttpContext context)
        {
            return (SPWeb)context.Items[ContextWebKey];
        }

        // The host's part: gives the request the web it belongs to.
        public static void SetContextWeb(HttpContext context, SPWeb web)
        {
            context.Items[ContextWebKey] = web;
        }

        // The control rendered to a string.
        public virtual string GetDesignTimeHtml()
        {
            StringWriter writer = new StringWriter();
            RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }
    }
}
