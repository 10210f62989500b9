namespace ASP {
    using System;
    using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using AjaxControlToolkit;
    
    
    /// <summary>
    /// attendancemod_absenteert_aspx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class attendancemod_absenteert_aspx : global::ReportClassLog, IHttpHandler {
        
        private const string FontName = "Book Antiqua";
        
        private const string CellBreak = "\r\n                                    </td>\r\n                                    <td>\r\n                                        ";
        
        private const string Indent24 = "\r\n                        ";
        
        private const string Indent28 = "\r\n                            ";
        
        private const string Indent40 = "\r\n                                        ";
        
        private const string Indent44 = "\r\n                                            ";
        
        private const string Indent48 = "\r\n                                                ";
        
        private const string Indent52 = "\r\n                                                    ";
        
        private const string Indent56 = "\r\n                                                        ";
        
        private static readonly string[] AttendanceCodes = new string[] {
            "P", "A", "OD", "ML", "SOD", "NSS", "H", "NJ", "S", "L", "NCC", "HS", "PP", "SYOD", "COD", "OOD", "LA"
        };
        
        private static bool initialized;
        
        private static object stringResource;
        
        public attendancemod_absenteert_aspx() {
            AppRelativeVirtualPath = "~/AttendanceMOD/AbsenteeRt.aspx";
            if (!initialized) {
                stringResource = ReadStringResource();
                initialized = true;
            }
            Server.ScriptTimeout = 30000000;
        }
        
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            SetStringResourcePointer(stringResource, 0);
            BuildControlTree();
            Request.ValidateInput();
        }
        
        private void BuildControlTree() {
            Title = "";
            MasterPageFile = "~/AttendanceMOD/AttendanceSubSiteMaster.master";
            EnableEventValidation = false;
            MaintainScrollPositionOnPostBack = true;
            InitializeCulture();
            AddContentTemplate("head", new CompiledTemplateBuilder(BuildHeadContent));
            AddContentTemplate("MainContent", new CompiledTemplateBuilder(BuildMainContent));
            IParserAccessor parser = this;
            parser.AddParsedSubObject(new LiteralControl("\r\n"));
            parser.AddParsedSubObject(new LiteralControl("\r\n"));
        }
        
        private T Prepare<T>(T control, string id) where T : Control {
            control.ApplyStyleSheetSkin(this);
            control.ID = id;
            return control;
        }
        
        private static void SetFont(WebControl control) {
            control.Font.Bold = true;
            control.Font.Names = new string[] { FontName };
            control.Font.Size = FontUnit.Medium;
        }
        
        private static Unit Pixels(double value) {
            return new Unit(value, UnitType.Pixel);
        }
        
        private void BuildHeadContent(Control container) {
            ((IParserAccessor)container).AddParsedSubObject(new LiteralControl("\r\n"));
        }
        
        private void BuildMainContent(Control container) {
            IParserAccessor parser = container;
            ScriptManager1 = new ScriptManager();
            ScriptManager1.ID = "ScriptManager1";
            parser.AddParsedSubObject(ScriptManager1);
            parser.AddParsedSubObject(BuildUpdatePanel4());
            parser.AddParsedSubObject(BuildUpdateProgress1());
            parser.AddParsedSubObject(BuildModalPopupExtender1());
            container.SetRenderMethodDelegate(RenderMainContent);
        }
        
        private void RenderMainContent(HtmlTextWriter writer, Control container) {
            WriteUTF8ResourceString(writer, 13399, 1411, true);
            writer.Write(divMainContents.ClientID);
            WriteUTF8ResourceString(writer, 14810, 661, true);
            container.Controls[0].RenderControl(writer);
            writer.Write("\r\n    <body oncontextmenu=\"return false\">\r\n        <div>\r\n            ");
            container.Controls[1].RenderControl(writer);
            writer.Write("\r\n        </div>\r\n        \r\n        <center>\r\n            ");
            container.Controls[2].RenderControl(writer);
            writer.Write("\r\n            ");
            container.Controls[3].RenderControl(writer);
            writer.Write("\r\n        </center>\r\n    </body>\r\n    </html>\r\n");
        }
        
        private UpdatePanel BuildUpdatePanel4() {
            UpdatePanel4 = new UpdatePanel();
            UpdatePanel4.ContentTemplate = new CompiledTemplateBuilder(BuildReportContent);
            UpdatePanel4.ID = "UpdatePanel4";
            UpdatePanel4.Triggers.Add(new PostBackTrigger { ControlID = "btnxl" });
            UpdatePanel4.Triggers.Add(new PostBackTrigger { ControlID = "btnprintmaster" });
            UpdatePanel4.Triggers.Add(new PostBackTrigger { ControlID = "btnditprint" });
            return UpdatePanel4;
        }
        
        private UpdateProgress BuildUpdateProgress1() {
            UpdateProgress1 = new UpdateProgress();
            UpdateProgress1.ProgressTemplate = new CompiledTemplateBuilder(BuildProgressContent);
            UpdateProgress1.ID = "UpdateProgress1";
            UpdateProgress1.AssociatedUpdatePanelID = "UpdatePanel_go";
            return UpdateProgress1;
        }
        
        private void BuildProgressContent(Control container) {
            ((IParserAccessor)container).AddParsedSubObject(CreateResourceBasedLiteralControl(12895, 504, true));
        }
        
        private ModalPopupExtender BuildModalPopupExtender1() {
            ModalPopupExtender1 = Prepare(new ModalPopupExtender(), "ModalPopupExtender1");
            ModalPopupExtender1.TargetControlID = "UpdateProgress1";
            ModalPopupExtender1.PopupControlID = "UpdateProgress1";
            return ModalPopupExtender1;
        }
        
        private void BuildReportContent(Control container) {
            IParserAccessor parser = container;
            parser.AddParsedSubObject(CreateResourceBasedLiteralControl(11111, 534, true));
            parser.AddParsedSubObject(BuildLabel(out lblbatch, "lblbatch", "Batch"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlBatch());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildLabel(out lbldegree, "lbldegree", "Degree"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlDegree());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildLabel(out lblbranch, "lblbranch", "Branch"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlBranch());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildLabel(out lblduration, "lblduration", "Sem"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlDuration());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildLabel(out lblsec, "lblsec", "Sec"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlSec());
            parser.AddParsedSubObject(CreateResourceBasedLiteralControl(11645, 279, true));
            parser.AddParsedSubObject(BuildDateLabel(out lblFromdate, "lblFromdate", "From Date"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDateTextBox(out txtFromDate, "txtFromDate", txtFromDate_TextChanged));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildDateFilter(out txtFromDate_FilteredTextBoxExtender, "txtFromDate_FilteredTextBoxExtender", "txtFromDate"));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildCalendar(out calfromdate, "calfromdate", "txtFromDate"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDateLabel(out lbltodate, "lbltodate", "To Date"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDateTextBox(out txtToDate, "txtToDate", txtToDate_TextChanged));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildDateFilter(out txtToDate_FilteredTextBoxExtender, "txtToDate_FilteredTextBoxExtender", "txtToDate"));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildCalendar(out caltodate, "caltodate", "txtToDate"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDdlFormat());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildOptRadio());
            parser.AddParsedSubObject(new LiteralControl("\r\n                                        <div id=\"Multiple customers selected\">\r\n                                            "));
            parser.AddParsedSubObject(BuildUpdatePanel1());
            parser.AddParsedSubObject(new LiteralControl("\r\n                                        </div>\r\n                                    </td>\r\n                                    <td>\r\n                                        "));
            parser.AddParsedSubObject(BuildLblSubject());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildUpdatePanelDepartment());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildUpdatePanelGo());
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildLabel(out lblpage, "lblpage", "Page"));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildDdlPage());
            parser.AddParsedSubObject(new LiteralControl("\r\n                                    </td>\r\n                                    <td>\r\n                                    </td>\r\n                                    <td>\r\n                                        "));
            parser.AddParsedSubObject(BuildBtnPrint());
            parser.AddParsedSubObject(CreateResourceBasedLiteralControl(11924, 364, true));
            parser.AddParsedSubObject(BuildCheckBox(out cbldisholy, "cbldisholy", "Display Holiday"));
            parser.AddParsedSubObject(new LiteralControl(Indent40));
            parser.AddParsedSubObject(BuildCheckBox(out cbdispne, "cbdispne", "Display NE(Unmarked Hours)"));
            parser.AddParsedSubObject(new LiteralControl(CellBreak));
            parser.AddParsedSubObject(BuildDetailOrCount());
            parser.AddParsedSubObject(CreateResourceBasedLiteralControl(12288, 607, true));
            parser.AddParsedSubObject(BuildNoRecordLabel());
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildErrorLabel(out tofromlbl, "tofromlbl", true));
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildErrorLabel(out LabelE, "LabelE", false));
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </center>\r\n                    <br />\r\n                    <center>\r\n                        "));
            parser.AddParsedSubObject(BuildPagesetPanel());
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </center>\r\n                    <center>\r\n                        "));
            parser.AddParsedSubObject(BuildLblNote());
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </center>\r\n                    <center>\r\n                        "));
            parser.AddParsedSubObject(BuildDivMainContents());
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </center>\r\n                    <br />\r\n                    <center>\r\n                        "));
            parser.AddParsedSubObject(BuildButton1());
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildLabel(out lblrptname, "lblrptname", "Report Name"));
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildTxtExcelName());
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildExcelNameFilter());
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildButton(out btnxl, "btnxl", "Export Excel", btnxl_Click));
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildButton(out btnprintmaster, "btnprintmaster", "Print", btnprintmaster_Click));
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildPrintcontrol());
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            parser.AddParsedSubObject(BuildBtnDirectPrint());
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </center>\r\n                "));
        }
        
        private Label BuildLabel(out Label field, string id, string text) {
            field = Prepare(new Label(), id);
            field.Text = text;
            SetFont(field);
            return field;
        }
        
        private Label BuildDateLabel(out Label field, string id, string text) {
            BuildLabel(out field, id, text);
            field.Width = Pixels(80d);
            return field;
        }
        
        private DropDownList BuildDropDown(string id, double height, double width, EventHandler selectedIndexChanged) {
            DropDownList list = Prepare(new DropDownList(), id);
            SetFont(list);
            list.Height = Pixels(height);
            list.Width = Pixels(width);
            list.AutoPostBack = true;
            list.SelectedIndexChanged += selectedIndexChanged;
            return list;
        }
        
        private DropDownList BuildDdlBatch() {
            ddlbatch = BuildDropDown("ddlbatch", 25d, 60d, ddlbatch_SelectedIndexChanged);
            return ddlbatch;
        }
        
        private DropDownList BuildDdlDegree() {
            ddldegree = BuildDropDown("ddldegree", 25d, 85d, ddldegree_SelectedIndexChanged);
            return ddldegree;
        }
        
        private DropDownList BuildDdlBranch() {
            ddlbranch = BuildDropDown("ddlbranch", 25d, 200d, ddlbranch_SelectedIndexChanged);
            return ddlbranch;
        }
        
        private DropDownList BuildDdlDuration() {
            ddlduration = BuildDropDown("ddlduration", 25d, 48d, ddlduration_SelectedIndexChanged);
            return ddlduration;
        }
        
        private DropDownList BuildDdlSec() {
            ddlsec = BuildDropDown("ddlsec", 25d, 47d, ddlsec_SelectedIndexChanged);
            return ddlsec;
        }
        
        private TextBox BuildDateTextBox(out TextBox field, string id, EventHandler textChanged) {
            field = Prepare(new TextBox(), id);
            field.CssClass = "txt";
            field.Height = Pixels(26d);
            field.Width = Pixels(74d);
            SetFont(field);
            field.AutoPostBack = true;
            field.TextChanged += textChanged;
            return field;
        }
        
        private FilteredTextBoxExtender BuildDateFilter(out FilteredTextBoxExtender field, string id, string target) {
            field = Prepare(new FilteredTextBoxExtender(), id);
            field.FilterType = FilterTypes.Custom | FilterTypes.Numbers;
            field.ValidChars = "/";
            field.TargetControlID = target;
            return field;
        }
        
        private CalendarExtender BuildCalendar(out CalendarExtender field, string id, string target) {
            field = Prepare(new CalendarExtender(), id);
            field.TargetControlID = target;
            field.Format = "d/MM/yyyy";
            return field;
        }
        
        private DropDownList BuildDdlFormat() {
            ddlformat = Prepare(new DropDownList(), "ddlformat");
            SetFont(ddlformat);
            ddlformat.AutoPostBack = true;
            ddlformat.Items.Add(new ListItem("Absentees"));
            ddlformat.Items.Add(new ListItem("General"));
            ddlformat.Items.Add(new ListItem("Hourwise Absentees"));
            ddlformat.SelectedIndexChanged += onselected_SelectedIndexChanged;
            return ddlformat;
        }
        
        private CheckBoxList BuildOptRadio() {
            optradio = Prepare(new CheckBoxList(), "optradio");
            SetFont(optradio);
            optradio.Items.Add(new ListItem("Daywise List", "day"));
            optradio.Items.Add(new ListItem("Hourwise List", "hour"));
            return optradio;
        }
        
        private UpdatePanel BuildUpdatePanel1() {
            UpdatePanel1 = new UpdatePanel();
            UpdatePanel1.ContentTemplate = new CompiledTemplateBuilder(BuildCriteriaContent);
            UpdatePanel1.ID = "UpdatePanel1";
            return UpdatePanel1;
        }
        
        private void BuildCriteriaContent(Control container) {
            IParserAccessor parser = container;
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildLabel(out Label2, "Label2", "Criteria"));
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildTextBox1());
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildPnlCustomers());
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildPopup(out pceSelections, "pceSelections", "TextBox1", "pnlCustomers"));
            parser.AddParsedSubObject(new LiteralControl(Indent48));
        }
        
        private TextBox BuildTextBox1() {
            TextBox1 = Prepare(new TextBox(), "TextBox1");
            TextBox1.Height = Pixels(20d);
            TextBox1.ReadOnly = true;
            TextBox1.Width = Pixels(120d);
            TextBox1.Attributes["Style"] = "font-family: 'Book Antiqua'";
            SetFont(TextBox1);
            TextBox1.Text = "---Select---";
            return TextBox1;
        }
        
        private Panel BuildPnlCustomers() {
            pnlCustomers = Prepare(new Panel(), "pnlCustomers");
            pnlCustomers.BackColor = Color.White;
            pnlCustomers.BorderColor = Color.Black;
            pnlCustomers.BorderStyle = BorderStyle.Solid;
            pnlCustomers.BorderWidth = Pixels(2d);
            pnlCustomers.Height = Pixels(250d);
            pnlCustomers.ScrollBars = ScrollBars.Vertical;
            pnlCustomers.Width = Pixels(250d);
            IParserAccessor parser = pnlCustomers;
            parser.AddParsedSubObject(new LiteralControl(Indent56));
            parser.AddParsedSubObject(BuildSelectAll());
            parser.AddParsedSubObject(new LiteralControl(Indent56));
            parser.AddParsedSubObject(BuildDdlReport());
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            return pnlCustomers;
        }
        
        private CheckBox BuildSelectAll() {
            SelectAll = Prepare(new CheckBox(), "SelectAll");
            SelectAll.Width = Pixels(100d);
            SetFont(SelectAll);
            SelectAll.Text = "Select All";
            SelectAll.AutoPostBack = true;
            SelectAll.CheckedChanged += SelectAll_CheckedChanged;
            return SelectAll;
        }
        
        private CheckBoxList BuildDdlReport() {
            ddlreport = Prepare(new CheckBoxList(), "ddlreport");
            SetFont(ddlreport);
            ddlreport.AutoPostBack = true;
            ddlreport.Width = Pixels(100d);
            ddlreport.Height = Pixels(200d);
            for (int i = 0; i < AttendanceCodes.Length; i++) {
                ddlreport.Items.Add(new ListItem(AttendanceCodes[i], (i + 1).ToString()));
            }
            ddlreport.SelectedIndexChanged += ddlreport_SelectedIndexChanged;
            return ddlreport;
        }
        
        private PopupControlExtender BuildPopup(out PopupControlExtender field, string id, string target, string popup) {
            field = Prepare(new PopupControlExtender(), id);
            field.TargetControlID = target;
            field.PopupControlID = popup;
            field.Position = PopupControlPopupPosition.Bottom;
            return field;
        }
        
        private Label BuildLblSubject() {
            BuildLabel(out lblsubject, "lblsubject", "Subject");
            lblsubject.Attributes["Style"] = "top: 152px; left: 10px; height: 21px; width: 31px";
            return lblsubject;
        }
        
        private UpdatePanel BuildUpdatePanelDepartment() {
            UpdatePanel_Department = new UpdatePanel();
            UpdatePanel_Department.ContentTemplate = new CompiledTemplateBuilder(BuildSubjectContent);
            UpdatePanel_Department.ID = "UpdatePanel_Department";
            return UpdatePanel_Department;
        }
        
        private void BuildSubjectContent(Control container) {
            IParserAccessor parser = container;
            parser.AddParsedSubObject(new LiteralControl(Indent48));
            parser.AddParsedSubObject(BuildTxtSubject());
            parser.AddParsedSubObject(new LiteralControl(Indent48));
            parser.AddParsedSubObject(BuildPanelDepartment());
            parser.AddParsedSubObject(new LiteralControl(Indent48));
            parser.AddParsedSubObject(BuildPopup(out PopupControlExtender2, "PopupControlExtender2", "txt_subject", "panel_Department"));
            parser.AddParsedSubObject(new LiteralControl(Indent44));
        }
        
        private TextBox BuildTxtSubject() {
            txt_subject = Prepare(new TextBox(), "txt_subject");
            txt_subject.ReadOnly = true;
            SetFont(txt_subject);
            txt_subject.CssClass = "Dropdown_Txt_Box";
            txt_subject.Text = "--Select--";
            return txt_subject;
        }
        
        private Panel BuildPanelDepartment() {
            panel_Department = Prepare(new Panel(), "panel_Department");
            panel_Department.Height = Pixels(300d);
            panel_Department.CssClass = "MultipleSelectionDDL";
            IParserAccessor parser = panel_Department;
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildChkTesr());
            parser.AddParsedSubObject(new LiteralControl(Indent52));
            parser.AddParsedSubObject(BuildDdlSubject());
            parser.AddParsedSubObject(new LiteralControl(Indent48));
            return panel_Department;
        }
        
        private CheckBox BuildChkTesr() {
            chktesr = Prepare(new CheckBox(), "chktesr");
            SetFont(chktesr);
            chktesr.Text = "Select All";
            chktesr.AutoPostBack = true;
            chktesr.CheckedChanged += chksubject_checkedchanged;
            return chktesr;
        }
        
        private CheckBoxList BuildDdlSubject() {
            ddlsubject = Prepare(new CheckBoxList(), "ddlsubject");
            SetFont(ddlsubject);
            ddlsubject.AutoPostBack = true;
            ddlsubject.SelectedIndexChanged += ddlsubject_selectedchanged;
            return ddlsubject;
        }
        
        private UpdatePanel BuildUpdatePanelGo() {
            UpdatePanel_go = new UpdatePanel();
            UpdatePanel_go.ContentTemplate = new CompiledTemplateBuilder(BuildGoContent);
            UpdatePanel_go.ID = "UpdatePanel_go";
            return UpdatePanel_go;
        }
        
        private void BuildGoContent(Control container) {
            IParserAccessor parser = container;
            parser.AddParsedSubObject(new LiteralControl(Indent48));
            BuildButton(out btnGo, "btnGo", "Go", btnGo_Click);
            btnGo.Width = Pixels(41d);
            parser.AddParsedSubObject(btnGo);
            parser.AddParsedSubObject(new LiteralControl(Indent44));
        }
        
        private Button BuildButton(out Button field, string id, string text, EventHandler click) {
            field = Prepare(new Button(), id);
            field.Text = text;
            SetFont(field);
            field.Click += click;
            return field;
        }
        
        private DropDownList BuildDdlPage() {
            ddlpage = Prepare(new DropDownList(), "ddlpage");
            SetFont(ddlpage);
            ddlpage.AutoPostBack = true;
            ddlpage.Width = Pixels(48d);
            ddlpage.Attributes["Style"] = "margin-bottom: 0px";
            ddlpage.Visible = false;
            ddlpage.SelectedIndexChanged += ddlpage_SelectedIndexChanged;
            return ddlpage;
        }
        
        private Button BuildBtnPrint() {
            BuildButton(out btnPrint, "btnPrint", "Print Master Setting", btnPrint_Click);
            btnPrint.Visible = false;
            btnPrint.CssClass = "style41";
            btnPrint.Width = Pixels(160d);
            return btnPrint;
        }
        
        private CheckBox BuildCheckBox(out CheckBox field, string id, string text) {
            field = Prepare(new CheckBox(), id);
            field.Text = text;
            SetFont(field);
            return field;
        }
        
        private RadioButtonList BuildDetailOrCount() {
            rdiobtndetailornot = Prepare(new RadioButtonList(), "rdiobtndetailornot");
            rdiobtndetailornot.RepeatDirection = RepeatDirection.Horizontal;
            SetFont(rdiobtndetailornot);
            rdiobtndetailornot.Width = Pixels(150d);
            rdiobtndetailornot.Items.Add(new ListItem("Count"));
            rdiobtndetailornot.Items.Add(new ListItem("Detail"));
            return rdiobtndetailornot;
        }
        
        private Label BuildNoRecordLabel() {
            norecordlbl = Prepare(new Label(), "norecordlbl");
            norecordlbl.Font.Bold = true;
            norecordlbl.Font.Size = FontUnit.Medium;
            norecordlbl.ForeColor = Color.Red;
            return norecordlbl;
        }
        
        private Label BuildErrorLabel(out Label field, string id, bool visible) {
            field = Prepare(new Label(), id);
            if (!visible) {
                field.Visible = false;
            }
            field.ForeColor = Color.Red;
            SetFont(field);
            return field;
        }
        
        private Panel BuildPagesetPanel() {
            pageset_pnl = Prepare(new Panel(), "pageset_pnl");
            pageset_pnl.BorderStyle = BorderStyle.None;
            pageset_pnl.Width = Pixels(817d);
            IParserAccessor parser = pageset_pnl;
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildButtontotal());
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildLblRecord());
            parser.AddParsedSubObject(new LiteralControl(Indent28 + "&nbsp;"));
            parser.AddParsedSubObject(BuildDropDownListPage());
            parser.AddParsedSubObject(new LiteralControl(Indent28 + "&nbsp;"));
            parser.AddParsedSubObject(BuildPageTextBox(out TextBoxother, "TextBoxother", 16d, TextBoxother_TextChanged));
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildNumberFilter(out FilteredTextBoxExtender3, "FilteredTextBoxExtender3", "TextBoxother"));
            parser.AddParsedSubObject(new LiteralControl(Indent28 + "&nbsp;"));
            parser.AddParsedSubObject(BuildLblPageSearch());
            parser.AddParsedSubObject(new LiteralControl("&nbsp;"));
            parser.AddParsedSubObject(BuildPageTextBox(out TextBoxpage, "TextBoxpage", 17d, TextBoxpage_TextChanged));
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildNumberFilter(out FilteredTextBoxExtender9, "FilteredTextBoxExtender9", "TextBoxpage"));
            parser.AddParsedSubObject(new LiteralControl(Indent28 + "&nbsp;" + Indent24));
            return pageset_pnl;
        }
        
        private Label BuildButtontotal() {
            Buttontotal = Prepare(new Label(), "Buttontotal");
            SetFont(Buttontotal);
            Buttontotal.Visible = false;
            return Buttontotal;
        }
        
        private Label BuildLblRecord() {
            lblrecord = Prepare(new Label(), "lblrecord");
            lblrecord.Visible = false;
            SetFont(lblrecord);
            lblrecord.Text = "     Records Per Page";
            return lblrecord;
        }
        
        private DropDownList BuildDropDownListPage() {
            DropDownListpage = BuildDropDown("DropDownListpage", 24d, 58d, DropDownListpage_SelectedIndexChanged);
            DropDownListpage.Visible = false;
            return DropDownListpage;
        }
        
        private TextBox BuildPageTextBox(out TextBox field, string id, double height, EventHandler textChanged) {
            field = Prepare(new TextBox(), id);
            field.Visible = false;
            field.AutoPostBack = true;
            SetFont(field);
            field.Height = Pixels(height);
            field.Width = Pixels(34d);
            field.TextChanged += textChanged;
            return field;
        }
        
        private FilteredTextBoxExtender BuildNumberFilter(out FilteredTextBoxExtender field, string id, string target) {
            field = Prepare(new FilteredTextBoxExtender(), id);
            field.FilterType = FilterTypes.Numbers;
            field.TargetControlID = target;
            return field;
        }
        
        private Label BuildLblPageSearch() {
            lblpage_search = Prepare(new Label(), "lblpage_search");
            SetFont(lblpage_search);
            lblpage_search.Text = "Page Search";
            lblpage_search.Visible = false;
            lblpage_search.Width = Pixels(88d);
            lblpage_search.Height = Pixels(25d);
            return lblpage_search;
        }
        
        private Label BuildLblNote() {
            BuildLabel(out lblnote, "lblnote", "Note: AB-Absent  ,  NE-Not Entered  ,  HS-Hour Suspension  ,  SP-Special Hour");
            lblnote.ForeColor = Color.Brown;
            lblnote.Visible = false;
            return lblnote;
        }
        
        private HtmlGenericControl BuildDivMainContents() {
            divMainContents = new HtmlGenericControl("div");
            divMainContents.ID = "divMainContents";
            divMainContents.Attributes["style"] = "display: table; margin: 0px; height: auto;\r\n                            margin-bottom: 20px; margin-top: 10px; position: relative; width: auto; text-align: left;";
            IParserAccessor parser = divMainContents;
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildGrid(out GridView1, "GridView1"));
            GridView1.RowDataBound += gridview1_DataBound;
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildGrid(out GridView2, "GridView2"));
            GridView2.RowDataBound += gridview2_DataBound;
            parser.AddParsedSubObject(new LiteralControl(Indent28));
            parser.AddParsedSubObject(BuildGrid(out GridView3, "GridView3"));
            GridView3.DataBound += new EventHandler(gridview3_DataBound);
            GridView3.RowDataBound += new GridViewRowEventHandler(gridview3_DataBound);
            parser.AddParsedSubObject(new LiteralControl(Indent24));
            return divMainContents;
        }
        
        private GridView BuildGrid(out GridView field, string id) {
            field = Prepare(new GridView(), id);
            field.Visible = false;
            field.HeaderStyle.ForeColor = Color.Black;
            field.HeaderStyle.BackColor = Color.FromArgb(12, 166, 202);
            field.Font.Names = new string[] { FontName };
            field.ShowHeaderWhenEmpty = true;
            field.BackColor = Color.AliceBlue;
            return field;
        }
        
        private Button BuildButton1() {
            Button1 = Prepare(new Button(), "Button1");
            Button1.Text = "Print";
            Button1.Visible = false;
            Button1.Click += Button1_Click;
            return Button1;
        }
        
        private TextBox BuildTxtExcelName() {
            txtexcelname = Prepare(new TextBox(), "txtexcelname");
            txtexcelname.Height = Pixels(20d);
            txtexcelname.Width = Pixels(180d);
            txtexcelname.Attributes["Style"] = "font-family: 'Book Antiqua'";
            txtexcelname.Attributes["onkeypress"] = "display()";
            SetFont(txtexcelname);
            return txtexcelname;
        }
        
        private FilteredTextBoxExtender BuildExcelNameFilter() {
            FilteredTextBoxExtender1 = Prepare(new FilteredTextBoxExtender(), "FilteredTextBoxExtender1");
            FilteredTextBoxExtender1.TargetControlID = "txtexcelname";
            FilteredTextBoxExtender1.FilterType = FilterTypes.Custom | FilterTypes.Numbers | FilterTypes.UppercaseLetters | FilterTypes.LowercaseLetters;
            FilteredTextBoxExtender1.ValidChars = "!@$%^&*()_+|\\}{][':;?><,./";
            return FilteredTextBoxExtender1;
        }
        
        private usercontrols_newprintmaster_ascx BuildPrintcontrol() {
            usercontrols_newprintmaster_ascx control = new usercontrols_newprintmaster_ascx();
            Printcontrol = control;
            control.InitializeAsUserControl(Page);
            control.ID = "Printcontrol";
            control.Visible = false;
            return control;
        }
        
        private Button BuildBtnDirectPrint() {
            btnditprint = Prepare(new Button(), "btnditprint");
            btnditprint.Text = "Direct Print";
            btnditprint.OnClientClick = "return PrintPanel();";
            SetFont(btnditprint);
            btnditprint.Visible = false;
            btnditprint.Height = Pixels(35d);
            btnditprint.CssClass = "textbox textbox1";
            return btnditprint;
        }
    }
}
