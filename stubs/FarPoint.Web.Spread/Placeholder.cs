namespace FarPoint.Web.Spread { public class FpSpread : System.Web.UI.WebControls.WebControl { } }
namespace FarPoint.Web.Spread { public class SpreadCommandEventArgs : System.EventArgs {} }
