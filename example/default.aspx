<%@ Page Language="C#" %>
<%@ Import Namespace="System.Web.Configuration" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="Evledex" Namespace="Evledex.SharePoint.WebControls" Assembly="Evledex.SharePoint" %>
<%@ Register TagPrefix="EvledexParts" Namespace="Evledex.SharePoint.WebPartPages" Assembly="Evledex.SharePoint" %>
<script runat="server">
    // The host's part: gives the request its context web, built from the settings in web.config.
    protected override void OnPreInit(EventArgs e)
    {
        SPSite site = new SPSite(WebConfigurationManager.AppSettings["SiteUrl"]);
        SPWeb web = site.OpenWeb(WebConfigurationManager.AppSettings["WebUrl"]);
        web.PortalUrl = WebConfigurationManager.AppSettings["PortalUrl"];
        SPControl.SetContextWeb(Context, web);
        base.OnPreInit(e);
    }
</script>
<html>
<head>
    <title>Example site</title>
    <script type="text/javascript">
        // Defined by every SharePoint page: true when the key pressed submits, that is Enter.
        function IsKeyDownSubmit(event)
        {
            return event.keyCode == 13;
        }
    </script>
</head>
<body>
    <table>
        <tr>
            <td>Example site</td>
            <Evledex:SiteContextSearchBox runat="server" />
        </tr>
    </table>
    <form runat="server">
        <table>
            <tr>
                <EvledexParts:SiteContextSearchBoxWebPart runat="server" />
            </tr>
        </table>
    </form>
</body>
</html>
