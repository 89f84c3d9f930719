// Stand-in for SharePoint's SPSite, the host's API that is not to be had here: a site collection
// made from its root web's server-relative URL.
namespace Microsoft.SharePoint
{
    public class SPSite
    {
        SPWeb _rootWeb;

        public SPSite(string serverRelativeUrl)
        {
            _rootWeb = new SPWeb(this, serverRelativeUrl);
        }

        public SPWeb RootWeb
        {
            get { return _rootWeb; }
        }

        // The root web for its own URL, else a web of this site collection at that URL.
        public SPWeb OpenWeb(string serverRelativeUrl)
        {
            if (serverRelativeUrl == _rootWeb.ServerRelativeUrl)
                return _rootWeb;
            return new SPWeb(this, serverRelativeUrl);
        }
    }
}
