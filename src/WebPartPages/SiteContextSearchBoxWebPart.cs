/*
 * Hosts the portal-aware search box as a web part. CreateChildControls builds one
 * SiteContextSearchBox child, and both rendering and design-time HTML call EnsureChildControls
 * first so that child exists before use.
 */
using System;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Runtime.InteropServices;
using System.Web.UI;
using Evledex.SharePoint.WebControls;

namespace Evledex.SharePoint.WebPartPages
{

    [Guid("D182DE95-F049-413f-A07E-8686971EC30A")]
    [ToolboxData("<{0}:SiteContextSearchBoxWebPart runat=server></{0}:SiteContextSearchBoxWebPart>")]
    [XmlRoot(Namespace="BRANELOR.SharePoint.WebPartPages")]
    public class SiteContextSearchBoxWebPart : Microsoft.SharePoint.WebPartPages.WebPart, Microsoft.SharePoint.WebControls.IDesignTimeHtmlProvider
    {
        
        /// <summary>
        /// Null until CreateChildControls runs, so members that read it must call
        /// EnsureChildControls first.
        /// </summary>
        SiteContextSearchBox searchBox;

        protected override void RenderWebPart(HtmlTextWriter output)
        {
            this.EnsureChildControls();
            searchBox.RenderControl(output);
        }

        protected override void CreateChildControls()
        {
            searchBox = new SiteContextSearchBox();
           
            // Adding the box to Controls gives it a parent chain, which it walks to find an
            // enclosing HtmlForm.
            Controls.Add(searchBox);
            base.CreateChildControls();
        }

        // Override the Design Time Html
        public string GetDesignTimeHtml()
        {
            EnsureChildControls();
            return searchBox.GetDesignTimeHtml();
        }


    }
}
