// Stand-in for SharePoint's IDesignTimeHtmlProvider, the host's API that is not to be had here.
namespace Microsoft.SharePoint.WebControls
{
    public interface IDesignTimeHtmlProvider
    {
        string GetDesignTimeHtml();
    }
}
