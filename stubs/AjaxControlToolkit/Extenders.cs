// Stand-in for the AjaxControlToolkit extenders (assembly and namespace AjaxControlToolkit): server
// controls with only the members the site sets. FilteredTextBoxExtender and PopupControlExtender
// register the smallest script doing their client-side job (one document-level listener each, so
// their text boxes keep working when an UpdatePanel redraws them; the ScriptManager re-sends an
// extender's lines on the partial postbacks that redraw it); CalendarExtender and
// ModalPopupExtender render nothing, the pages work without them.
using System;
using System.Web;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>Base of the extenders: the control they extend, by ID in the same naming container.</summary>
    public abstract class ExtenderBase : Control
    {
        public string TargetControlID { get; set; }

        /// <summary>Client id of a control in this extender's naming container (its ID when not found).</summary>
        internal string ClientIdOf(string id)
        {
            Control control = NamingContainer == null ? null : NamingContainer.FindControl(id);
            return control == null ? id : control.ClientID;
        }

        /// <summary>Registers the shared listener (once per page) and this extender's own lines, also on
        /// the partial postbacks of an UpdatePanel that redraws this extender.</summary>
        internal void RegisterScript(string shared, string own)
        {
            if (ScriptManager.GetCurrent(Page) == null)
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "shared", shared, true);
                Page.ClientScript.RegisterStartupScript(GetType(), ClientID, own, true);
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "shared", shared, true);
                ScriptManager.RegisterStartupScript(this, GetType(), ClientID, own, true);
            }
        }

        internal static string Quote(string text)
        {
            return "'" + HttpUtility.JavaScriptStringEncode(text) + "'";
        }
    }

    [Flags]
    public enum FilterTypes
    {
        Custom = 1,
        Numbers = 2,
        UppercaseLetters = 4,
        LowercaseLetters = 8
    }

    /// <summary>Lets only the characters of FilterType (and ValidChars for Custom) be typed into the target text box.</summary>
    public class FilteredTextBoxExtender : ExtenderBase
    {
        const string Shared = "if(!window.actFilters){window.actFilters={};document.addEventListener('keypress',function(e){"
            + "var ok=window.actFilters[e.target.id];"
            + "if(ok!=null&&e.key&&e.key.length==1&&!e.ctrlKey&&!e.metaKey&&!e.altKey&&ok.indexOf(e.key)<0)e.preventDefault();});}";

        public FilterTypes FilterType { get; set; }
        public string ValidChars { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string allowed = string.Empty;
            if ((FilterType & FilterTypes.Numbers) != 0) allowed += "0123456789";
            if ((FilterType & FilterTypes.UppercaseLetters) != 0) allowed += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if ((FilterType & FilterTypes.LowercaseLetters) != 0) allowed += "abcdefghijklmnopqrstuvwxyz";
            if ((FilterType & FilterTypes.Custom) != 0) allowed += ValidChars;
            RegisterScript(Shared, "window.actFilters[" + Quote(ClientIdOf(TargetControlID)) + "]=" + Quote(allowed) + ";");
        }
    }

    public enum PopupControlPopupPosition
    {
        Bottom
    }

    /// <summary>Shows the PopupControlID panel under the target text box when the box is clicked; a click elsewhere hides it.</summary>
    public class PopupControlExtender : ExtenderBase
    {
        const string Shared = "if(!window.actPopups){window.actPopups={};document.addEventListener('click',function(e){"
            + "for(var t in window.actPopups){var tb=document.getElementById(t),p=document.getElementById(window.actPopups[t]);"
            + "if(!tb||!p)continue;if(tb.contains(e.target)){actShowPopup(tb,p);}else if(!p.contains(e.target)&&p.style.display!='none'){p.style.display='none';window.actOpen=null;}}});}"
            + "function actShowPopup(tb,p){window.actOpen=p.id;p.style.position='absolute';p.style.zIndex=1000;p.style.display='block';"
            + "var r=tb.getBoundingClientRect(),o=p.offsetParent,x=r.left+window.pageXOffset,y=r.bottom+window.pageYOffset;"
            + "if(o&&o!=document.body){var q=o.getBoundingClientRect();x=r.left-q.left+o.scrollLeft-o.clientLeft;y=r.bottom-q.top+o.scrollTop-o.clientTop;}"
            + "p.style.left=x+'px';p.style.top=y+'px';}";

        public string PopupControlID { get; set; }
        public PopupControlPopupPosition Position { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A panel redrawn by a partial postback while it was open stays open.
            string target = Quote(ClientIdOf(TargetControlID));
            string panel = Quote(ClientIdOf(PopupControlID));
            RegisterScript(Shared, "window.actPopups[" + target + "]=" + panel + ";(function(tb,p){if(!tb||!p)return;"
                + "if(window.actOpen==p.id)actShowPopup(tb,p);else p.style.display='none';})(document.getElementById(" + target + "),document.getElementById(" + panel + "));");
        }
    }

    /// <summary>Date picker for the target text box: renders nothing (dates are typed as Format).</summary>
    public class CalendarExtender : ExtenderBase
    {
        public string Format { get; set; }
    }

    /// <summary>Modal progress popup: renders nothing.</summary>
    public class ModalPopupExtender : ExtenderBase
    {
        public string PopupControlID { get; set; }
    }
}
