// Stand-in for SharePoint's WebPart, the host's API that is not to be had here: a control whose
// content comes from RenderWebPart.
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public abstract class WebPart : Control
    {
        protected override void Render(HtmlTextWriter output)
        {
            RenderWebPart(output);
        }

        protected abstract void RenderWebPart(HtmlTextWriter output);
    }
}
