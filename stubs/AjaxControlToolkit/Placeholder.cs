namespace AjaxControlToolkit { public class CalendarExtender : System.Web.UI.Control { } }
namespace AjaxControlToolkit { public class ModalPopupExtender : System.Web.UI.Control { } public class FilteredTextBoxExtender : System.Web.UI.Control { } public class PopupControlExtender : System.Web.UI.Control { } }
