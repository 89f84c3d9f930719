// Stand-in for SharePoint's SPWeb, the host's API that is not to be had here: a web of a site
// collection, in a portal when it has a portal URL.
namespace Microsoft.SharePoint
{
    public class SPWeb
    {
        SPSite _site;
        string _serverRelativeUrl;

        internal SPWeb(SPSite site, string serverRelativeUrl)
        {
            _site = site;
            _serverRelativeUrl = serverRelativeUrl;
        }

        public SPSite Site
        {
            get { return _site; }
        }

        public string ServerRelativeUrl
        {
            get { return _serverRelativeUrl; }
        }

        // The portal's URL, ending in "/"; empty when the web is in no portal.
        public string PortalUrl { get; set; }

        public bool PortalMember
        {
            get { return !string.IsNullOrEmpty(PortalUrl); }
        }

        public bool IsRootWeb
        {
            get { return _site.RootWeb == this; }
        }
    }
}
