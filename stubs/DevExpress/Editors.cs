// Stand-in for the DevExpress ASPx editors (commercial, served by no registry): plain ASP.NET controls with the members the pages use.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxTextBox : TextBox
    {
        public object Value { get { return Text; } set { Text = Convert.ToString(value); } }
    }

    public class ASPxLabel : Label
    {
    }

    public class ASPxButton : Button
    {
    }

    public class ASPxCheckBox : CheckBox
    {
    }

    /// <summary>
    /// In this stub it derives from DropDownList, so it renders a plain select and can be cast to
    /// DropDownList, as DBEngine does. The DevExpress combo box is its own editor class with no
    /// such base.
    /// </summary>
    public class ASPxComboBox : DropDownList
    {
        public bool ClientEnabled
        {
            get { return (bool?)ViewState["ClientEnabled"] ?? true; }
            set { ViewState["ClientEnabled"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!ClientEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            base.AddAttributesToRender(writer);
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return ClientEnabled && base.LoadPostData(postDataKey, postCollection);
        }

        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set { EnsureDataBound(); ListItem item = Items.FindByValue(Convert.ToString(value)); if (item != null) SelectedIndex = Items.IndexOf(item); }
        }

        public override string Text
        {
            get { return SelectedItem == null ? "" : SelectedItem.Text; }
            set { EnsureDataBound(); ListItem item = Items.FindByText(value); if (item != null) SelectedIndex = Items.IndexOf(item); }
        }
    }

    public class ASPxDateEdit : TextBox
    {
        public string EditFormatString
        {
            get { return (string)ViewState["EditFormatString"] ?? "MM/dd/yyyy"; }
            set { ViewState["EditFormatString"] = value; }
        }

        public bool ClientEnabled { get { return !ReadOnly; } set { ReadOnly = !value; } }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            bool changed = base.LoadPostData(postDataKey, postCollection);
            if (Value == null)
                Text = "";
            return changed;
        }

        public object Value
        {
            get
            {
                DateTime date;
                if (DateTime.TryParseExact(Text.Trim(), EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return date;
                return null;
            }
            set { Text = value is DateTime ? ((DateTime)value).ToString(EditFormatString, CultureInfo.InvariantCulture) : ""; }
        }
    }
}
