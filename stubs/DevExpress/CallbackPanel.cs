// Stand-in for the DevExpress ASPx callback panel (commercial, served by no registry): PerformCallback posts the form back,
// the server raises Callback, and the panel's new content and JSProperties reach the client's EndCallback.
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);
}

namespace DevExpress.Web.ASPxCallbackPanel
{
    public class CallbackClientSideEvents
    {
        public string EndCallback { get; set; }
    }

    public class ASPxCallbackPanel : Panel, IPostBackEventHandler
    {
        const string Script = "function dxCallbackPanel(id,uid,end){return {PerformCallback:function(arg){var f=document.forms[0],d=new FormData(f),s=this,x=new XMLHttpRequest();"
            + "d.set('__EVENTTARGET',uid);d.set('__EVENTARGUMENT',arg);x.open('POST',f.action);x.onload=function(){var doc=new DOMParser().parseFromString(x.responseText,'text/html'),p=doc.getElementById(id);"
            + "['__VIEWSTATE','__EVENTVALIDATION'].forEach(function(n){var a=doc.getElementById(n),b=document.getElementById(n);if(a&&b)b.value=a.value;});"
            + "if(p){document.getElementById(id).innerHTML=p.innerHTML;var j=JSON.parse(p.getAttribute('data-jsprops')||'{}');for(var k in j)s[k]=j[k];}if(end)end(s,{});};x.send(d);}};}";

        readonly CallbackClientSideEvents clientSideEvents = new CallbackClientSideEvents();
        readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();

        public string ClientInstanceName { get; set; }
        public CallbackClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        /// <summary>
        /// This stub accepts any key and copies it onto the client object. DevExpress instead
        /// requires JSProperties keys to begin with cp.
        /// </summary>
        public Dictionary<string, object> JSProperties { get { return jsProperties; } }
        public event CallbackEventHandlerBase Callback;

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxCallbackPanel), "dxCallbackPanel", Script, true);
            Page.ClientScript.RegisterStartupScript(typeof(ASPxCallbackPanel), ClientID, "window['" + (ClientInstanceName ?? ClientID) + "']=dxCallbackPanel('"
                + ClientID + "','" + UniqueID + "'," + (string.IsNullOrEmpty(clientSideEvents.EndCallback) ? "null" : clientSideEvents.EndCallback) + ");", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("data-jsprops", new JavaScriptSerializer().Serialize(jsProperties));
            base.AddAttributesToRender(writer);
        }
    }
}
