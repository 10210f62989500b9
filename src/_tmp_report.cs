public class ReportClassLog : System.Web.UI.Page {} // placeholder: replaced by the real code-behind
