// Stand-in for the DevExpress ASPx page control (commercial, served by no registry): tab pages as plain server controls.
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxTabControl
{
    [ParseChildren(false)]
    public class ASPxPageControl : WebControl
    {
        /// <summary>
        /// Rebuilt from the child controls on each read, so pages added to it are lost, unlike the
        /// DevExpress TabPages collection, which keeps them.
        /// </summary>
        public TabPageCollection TabPages { get { return new TabPageCollection(Controls.OfType<TabPage>()); } }
    }

    [ParseChildren(false)]
    public class TabPage : Control
    {
        public string Name { get; set; }
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<fieldset><legend>" + System.Web.HttpUtility.HtmlEncode(Text) + "</legend>");
            base.Render(writer);
            writer.Write("</fieldset>");
        }
    }

    public class TabPageCollection : System.Collections.Generic.List<TabPage>
    {
        public TabPageCollection(System.Collections.Generic.IEnumerable<TabPage> pages) : base(pages) { }

        public TabPage FindByName(string name)
        {
            return Find(p => p.Name == name);
        }
    }
}

namespace DevExpress.Web.ASPxGridView { internal static class NamespaceMarker { } }
namespace DevExpress.Web.ASPxGridView.Export { internal static class NamespaceMarker { } }
