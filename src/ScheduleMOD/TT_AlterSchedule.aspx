<%@ Page Language="C#" AutoEventWireup="true" Inherits="ScheduleMOD_TT_AlterSchedule" EnableEventValidation="false" %>
<%@ Register Assembly="FarPoint.Web.Spread" Namespace="FarPoint.Web.Spread" TagPrefix="FarPoint" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Alternate Schedule</title>
    <style type="text/css">
        body { font-family: 'Book Antiqua', serif; font-size: 14px; }
        .box { border: 1px solid #999; padding: 6px; margin: 6px 0; }
        .msg { color: Red; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div>
            <h2 style="display: inline">Alternate Schedule</h2>
            &nbsp;&nbsp;<asp:LinkButton ID="lb2" runat="server" Text="Logout" OnClick="lb2_Click" CausesValidation="false" />
        </div>
        <table class="box">
            <tr>
                <td>Batch</td>
                <td><asp:DropDownList ID="ddlbatch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlbatch_SelectedIndexChanged" /></td>
                <td>Degree</td>
                <td><asp:DropDownList ID="ddldegree" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddldegree_SelectedIndexChanged" /></td>
                <td>Branch</td>
                <td><asp:DropDownList ID="ddlbranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlbranch_SelectedIndexChanged" /></td>
                <td>Sem</td>
                <td><asp:DropDownList ID="ddlduration" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlduration_SelectedIndexChanged" /></td>
                <td>Sec</td>
                <td><asp:DropDownList ID="ddlsec" runat="server" /></td>
            </tr>
            <tr>
                <td>From Date</td>
                <td><asp:TextBox ID="txtFromDate" runat="server" Width="90px" /></td>
                <td>To Date</td>
                <td><asp:TextBox ID="txtToDate" runat="server" Width="90px" /></td>
                <td colspan="2">No of Alternate</td>
                <td><asp:TextBox ID="txtnoofalter" runat="server" Width="40px" /></td>
                <td colspan="3">
                    <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
                    <asp:Button ID="batchbtn" runat="server" Text="Batch Allocation" OnClick="batchbtn_Click" />
                    <asp:TextBox ID="TextBox1" runat="server" style="display:none" OnTextChanged="TextBox1_TextChanged" />
                </td>
            </tr>
        </table>
        <div>
            <asp:Label ID="frmlbl" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
            <asp:Label ID="tolbl" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
            <asp:Label ID="tofromlbl" runat="server" CssClass="msg" Visible="false" EnableViewState="false" Text="From date should be less than or equal to To date" />
            <asp:Label ID="lblnoofalter" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
            <asp:Label ID="norecordlbl" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
        </div>

        <asp:Panel ID="Panel3" runat="server" CssClass="box">
            <FarPoint:FpSpread ID="SpdInfo" runat="server" OnCellClick="SpdInfo_CellClick" OnSelectedIndexChanged="SpdInfo_SelectedIndexChanged" />
            <asp:Label ID="lblcellerrmsg" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
            <div>
                <asp:Button ID="btnsave" runat="server" Text="Save" OnClick="btnsave_Click" />
                <asp:Button ID="btn_remove" runat="server" Text="Remove" OnClick="btn_remove_Click" />
                <asp:Button ID="Button4" runat="server" Visible="false" />
            </div>
            <div>
                <asp:Label ID="lblrptname" runat="server" Text="Report Name" />
                <asp:TextBox ID="txtexcelname" runat="server" />
                <asp:Button ID="btnxl" runat="server" Text="Export Excel" OnClick="btnxl_Click" />
                <asp:Button ID="btnprintmaster" runat="server" Text="Print" OnClick="btnprintmaster_Click" />
                <asp:PlaceHolder ID="phprint" runat="server" />
            </div>
            <h4>Free Staff</h4>
            <FarPoint:FpSpread ID="freestaff" runat="server" />
        </asp:Panel>

        <asp:Panel ID="treepanel" runat="server" CssClass="box">
            <table>
                <tr>
                    <td style="vertical-align: top">
                        <asp:TreeView ID="subjtree" runat="server" OnSelectedNodeChanged="subjtree_SelectedNodeChanged" />
                    </td>
                    <td style="vertical-align: top">
                        <asp:CheckBox ID="chkappend" runat="server" Text="Append" />
                        <asp:CheckBox ID="chk_multisubj" runat="server" Text="Multiple Subject Staff" AutoPostBack="true" OnCheckedChanged="chk_multisubj_CheckedChanged" />
                        <FarPoint:FpSpread ID="FpSpread1" runat="server" OnCellClick="FpSpread1_CellClick" OnSelectedIndexChanged="FpSpread1_SelectedIndexChanged" OnButtonCommand="FpSpread1_ButtonCommand" />
                        <div>
                            <asp:Label ID="lblmulstaff" runat="server" Text="Staff" />
                            <asp:TextBox ID="txtmulstaff" runat="server" ReadOnly="true" />
                            <asp:Button ID="btnmulstaff" runat="server" Text="Apply Staff" OnClick="btnmulstaff_Click" />
                            <asp:Panel ID="pmulstaff" runat="server" CssClass="box">
                                <asp:CheckBox ID="chkmulstaff" runat="server" Text="Select All" AutoPostBack="true" OnCheckedChanged="chkmulstaff_ChekedChange" />
                                <asp:CheckBoxList ID="chkmullsstaff" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkmullsstaff_SelectedIndexChanged" />
                            </asp:Panel>
                        </div>
                        <div>
                            <asp:TextBox ID="txtmultisubj" runat="server" ReadOnly="true" />
                            <asp:Panel ID="pnlmultisubj" runat="server" CssClass="box">
                                <asp:CheckBoxList ID="chklistmultisubj" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chklistmultisubj_selectedindetxchange" />
                            </asp:Panel>
                        </div>
                        <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
                        <asp:Label ID="errmsg" runat="server" CssClass="msg" Visible="false" EnableViewState="false" />
                    </td>
                </tr>
            </table>
        </asp:Panel>

        <asp:Panel ID="sem_schedule" runat="server" CssClass="box">
            <h4>Semester Schedule</h4>
            <asp:Label ID="semmsglbl" runat="server" CssClass="msg" />
            <FarPoint:FpSpread ID="semspread" runat="server" OnCellClick="semspread_CellClick" OnSelectedIndexChanged="SpdInfo_SelectedIndexChanged" />
        </asp:Panel>

        <asp:Panel ID="Div3" runat="server" CssClass="box" Visible="false">
            <asp:Label ID="Label12" runat="server" />
            <br />
            <asp:Button ID="btnOKsave" runat="server" Text="OK" OnClick="btnOKsave_Clik" />
            <asp:Button ID="bt_closedalter" runat="server" Text="Cancel" OnClick="bt_closedalter_Clik" />
        </asp:Panel>
    </form>
</body>
</html>
