/*
 * Renders a consolidated sales report page: the user picks a report type, a shop and a date range,
 * the matching BackOfficeReportFromFront method returns a list of text rows, and GenerateReport
 * turns them into an HTML table shown in resultHTML. Page_Load opens the MySQL connection held in
 * objCon on every request, GenerateProductLevel and GenerateReport query through it, and
 * Page_Unload closes it. Drop-down lists and labels are filled only on the first load. The export
 * handler sends whatever resultHTML holds on that request to the browser as an Excel-readable HTML
 * file.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MySql.Data.MySqlClient;
using System.Text;
using POSMySQL.POSControl;
using System.Collections.Generic;
using POSBackOfficeReportFromFront;

public class Reports_ConsolidateReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected HtmlGenericControl headerHTML;
    protected Label lbErrorMessage;
    protected HtmlGenericControl lbHeader_ReportType;
    protected DropDownList ddlReportType;
    protected HtmlGenericControl lbHeader_ProductLevel;
    protected DropDownList ddlProductLevel;
    protected HtmlGenericControl lbHeader_StartDate;
    protected HtmlGenericControl lbHeader_EndDate;
    protected TextBox tbStartDate;
    protected HiddenField alt_StartDate;
    protected TextBox tbEndDate;
    protected HiddenField alt_EndDate;
    protected Button btnGenerateReport;
    protected LinkButton btnExportExcel;
    protected HyperLink btnPrint;
    protected HiddenField alt_isHaveData;
    protected HtmlGenericControl resultHTML;
    protected HtmlGenericControl lbLastUpdate;
    protected HtmlForm form1;

    /// <summary>
    /// Replaced by the result of EstablishConnection in Page_Load; if that call throws, this empty
    /// instance stays, so Page_Unload still has an object to close.
    /// </summary>
    MySqlConnection objCon = new MySqlConnection(); // new database connection.

    /// <summary>
    /// Helper that both opens the connection and runs queries; it is also handed to the report
    /// library together with objCon.
    /// </summary>
    CDBUtil objDb = new CDBUtil(); // new instance this class must be always new.

    protected void Page_Load(object sender, EventArgs e)
    {
        // Clear error message
        this.lbErrorMessage.Text = "";

        // Missing session values fall back to 1 (English, staff 1), so the Convert.ToInt32 calls
        // in the handlers below always get a number.
        if (Session["LangID"] == "" || Session["LangID"] == null || Session["LangID"] == string.Empty)
        {
            Session["LangID"] = 1;
        }
        if (Session["StaffID"] == "" || Session["StaffID"] == null || Session["StaffID"] == string.Empty)
        {
            Session["StaffID"] = 1;
        }

        try
        {
            // Opened on postbacks too, because report generation runs on a postback and needs the
            // connection.
            objCon = objDb.EstablishConnection();
        }
        catch (Exception ex)
        {
            // The error is only appended to the label; the page carries on, and later queries add
            // their own messages.
            this.lbErrorMessage.Text += "Server connection error : " + ex.Message + "<br>";
        }

        // Only on the first request; on postbacks the lists keep their items and the user's
        // choices through view state. The startup script also sets both date pickers to today on
        // the client.
        if (!IsPostBack)
        {
            // Initial widget
            InitialWidget(Convert.ToInt32(Session["LangID"]));

            // Generate product level drop down list
            GenerateProductLevel();

            // Generate report type
            GenerateReportType();

            // Set today date to start date and end date DatePicker
            ScriptManager.RegisterStartupScript(this, this.GetType(),
                "SetTodayDateInDatePicket", "<script type='text/javascript'>"
                + "$(function () { var currentDate = new Date(); $(\"#tbStartDate\").datepicker(\"setDate\", currentDate);$(\"#tbEndDate\").datepicker(\"setDate\", currentDate);});</script>", false);
        }
    }

    #region Initial Widget

    /// <summary>
    /// Language 1 gives English labels and 2 gives Thai; any other value leaves the labels as they
    /// are in the markup.
    /// </summary>
    private void InitialWidget(int langId)
    {
        switch (langId)
        {
            case 1: // English
                this.headerHTML.InnerText = "Consolidate Report";
                this.lbHeader_ReportType.InnerText = "Report Type";
                this.lbHeader_ProductLevel.InnerText = "Shop";
                this.lbHeader_StartDate.InnerText = "Start Date";
                this.lbHeader_EndDate.InnerText = "End Date";
                this.btnGenerateReport.Text = "Generate report";
                break;
            case 2: // Thai
                this.headerHTML.InnerText = "Consolidate Report";
                this.lbHeader_ReportType.InnerText = "ประเภทรายงาน";
                this.lbHeader_ProductLevel.InnerText = "สาขา";
                this.lbHeader_StartDate.InnerText = "วันที่เริ่ม";
                this.lbHeader_EndDate.InnerText = "วันที่สิ้นสุด";
                this.btnGenerateReport.Text = "สร้างรายงาน";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Generates the product level.
    /// </summary>
    private void GenerateProductLevel()
    {
        // Cleared first so that calling this again cannot add duplicate items.
        this.ddlProductLevel.Items.Clear();

        DataTable dtb = new DataTable();

        try
        {
            // These names must match columns returned by the query below.
            this.ddlProductLevel.DataTextField = "ProductLevelName";
            this.ddlProductLevel.DataValueField = "ProductLevelID";

            // Lists only rows flagged as shops, leaving out the one marked as master shop.
            dtb = this.objDb.List("SELECT * FROM productlevel WHERE IsShop = 1 AND MasterShop = 0;", this.objCon);
            if (dtb.Rows.Count > 0)
            {
                this.ddlProductLevel.DataSource = dtb;
                this.ddlProductLevel.DataBind();
            }
            else
            {
                // The placeholder has value "0" so Convert.ToInt32(SelectedValue) in the click
                // handler still succeeds, passing shop 0 to the report.
                this.ddlProductLevel.Items.Insert(0, "-- No Data --");
                this.ddlProductLevel.Items[0].Value = "0";
            }
        }
        catch (Exception ex)
        {
            // The same placeholder is used when the query throws, so the list is never left
            // without a selectable value.
            this.ddlProductLevel.Items.Insert(0, "-- No Data --");
            this.ddlProductLevel.Items[0].Value = "0";

            this.lbErrorMessage.Text += "Bind productlevel error : " + ex.Message + "<br>";
        }
    }

    /// <summary>
    /// Generates the report types.
    /// </summary>
    private void GenerateReportType()
    {
        // The values A, B and C must match the switch cases in GenerateReport; the texts become
        // part of the export file name.
        this.ddlReportType.Items.Clear();
        this.ddlReportType.Items.Insert(0, "Consolidate A");
        this.ddlReportType.Items[0].Value = "A";
        this.ddlReportType.Items.Insert(1, "Consolidate B");
        this.ddlReportType.Items[1].Value = "B";
        this.ddlReportType.Items.Insert(2, "Consolidate C");
        this.ddlReportType.Items[2].Value = "C";
    }

    #endregion

    /// <summary>
    /// Generates the report.
    /// </summary>
    private void GenerateReport(int productlevelId, int staffId, int langId, string startDate_val, string endDate_val, string reporttype_val)
    {
        // Filled by the report method through its out parameter and shown only when that method
        // returns false.
        string errorMessage = "";

        #region [ Get date ]
        string[] dateParts = null;
        DateTime startdate = new DateTime();
        DateTime enddate = new DateTime();
        bool genResult = true;

        // Export, print and the client-side data flag start out disabled for every run and are
        // switched on only once rows are rendered. An empty or failed report therefore leaves them
        // off.
        this.alt_isHaveData.Value = "0";
        this.btnExportExcel.Enabled = false;
        this.btnPrint.Enabled = false;
        this.btnPrint.ForeColor = System.Drawing.Color.Black;


        try
        {
            // Expects year-month-day from the hidden picker field, e.g. "2013-07-29" splits into
            // 2013, 7, 29. On a bad value the error is appended and the dates keep DateTime's
            // default, 1 January 0001, which is still passed on to the report method.
            dateParts = startDate_val.Split('-');
            startdate = new DateTime(Convert.ToInt32(dateParts[0]), Convert.ToInt32(dateParts[1]), Convert.ToInt32(dateParts[2])); // from datepicker 2013-07-29

            dateParts = endDate_val.Split('-');
            enddate = new DateTime(Convert.ToInt32(dateParts[0]), Convert.ToInt32(dateParts[1]), Convert.ToInt32(dateParts[2])); // from datepicker 2013-07-29
        }
        catch (Exception ex)
        {
            this.lbErrorMessage.Text += "Parse datetime error : " + ex.Message + "<br>";
        }
        #endregion

        // Create report data.
        List<POSBackOfficeReportFromFront.FrontReportForBackOffice_Data> lstReport = new List<POSBackOfficeReportFromFront.FrontReportForBackOffice_Data>();

        // An unknown type calls nothing, so genResult stays true, lstReport stays empty and the
        // page shows "No result."
        switch (reporttype_val)
        {
            case "A":
                if (!POSBackOfficeReportFromFront.BackOfficeReportFromFront.Session_EndDaySessionReportList_CombineSaleAndNonSale(this.objDb, this.objCon, productlevelId, staffId, langId, startdate, enddate, out lstReport, out errorMessage))
                {
                    genResult = false;
                }
                break;
            case "B":
                if (!POSBackOfficeReportFromFront.BackOfficeReportFromFront.Session_EndDaySessionReportList_SaleOnly(this.objDb, this.objCon, productlevelId, staffId, langId, startdate, enddate, out lstReport, out errorMessage))
                {
                    genResult = false;
                }
                break;
            case "C":
                if (!POSBackOfficeReportFromFront.BackOfficeReportFromFront.Session_EndDaySessionReportList_NonSaleOnly(this.objDb, this.objCon, productlevelId, staffId, langId, startdate, enddate, out lstReport, out errorMessage))
                {
                    genResult = false;
                }
                break;
            default:
                break;
        }

        // Returns before writing resultHTML, so a failed run adds only the error text.
        if (!genResult)
        {
            this.lbErrorMessage.Text += "Generate report error : " + errorMessage + "<br>";
            return;
        }

        var sb = new StringBuilder();

        // Uses the web server's local clock, not the report's date range.
        sb.Append("<p align=\"right\">Report create date : " + DateTime.Now.ToString("dd MMMM yyyy HH:mm:ss") + "</p>");

        if (lstReport.Count > 0)
        {
            sb.Append("<table style=\"border:1px black solid; padding:20px;\">");

            foreach (FrontReportForBackOffice_Data rp in lstReport)
            {
                sb.Append("<tr>");
                // Because && binds tighter than ||, this branch is taken whenever left and right
                // texts are both non-empty, whether or not center text is present. For example,
                // left "Cash", center "", right "1,200" gives three right-aligned cells.
                if (rp.LeftText != "" && rp.CenterText != "" && rp.RightText != "" || rp.LeftText != "" && rp.CenterText == "" && rp.RightText != "")
                {
                    sb.Append("<td align=\"right\"");
                    // Header rows get a larger font; bold rows wrap each cell's text in strong.
                    if (rp.IsHeader == true) sb.Append(" style='font-size:18px' ");
                    sb.Append(">");
                    if (rp.IsBold == true)
                    {
                        // Four non-breaking spaces after the left text keep it apart from the next
                        // column.
                        sb.Append("<strong>"+rp.LeftText+"&nbsp;&nbsp;&nbsp;&nbsp;</strong>");
                    }
                    else
                    {
                        sb.Append(rp.LeftText + "&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    sb.Append("</td>");
                    sb.Append("<td align=\"right\"");
                    if (rp.IsHeader == true) sb.Append(" style=\"font-size:18px\"");
                    sb.Append(">");
                    if (rp.IsBold == true)
                    {
                        sb.Append("<strong>" + rp.CenterText + "</strong>");
                    }
                    else
                    {
                        sb.Append(rp.CenterText);
                    }
                    sb.Append("</td>");
                    sb.Append("<td align=\"right\"");
                    if (rp.IsHeader == true) sb.Append(" style=\"font-size:18px\"");
                    sb.Append(">");
                    if (rp.IsBold == true)
                    {
                        // Ten non-breaking spaces before the right text open a gap after the
                        // center column.
                        sb.Append("<strong>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + rp.RightText + "</strong>");
                    }
                    else
                    {
                        sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + rp.RightText);
                    }

                    sb.Append("</td>");
                }
                else if (rp.LeftText == "" && rp.CenterText == "" && rp.RightText == "")
                {
                    // A row with all three texts empty becomes a blank spacer row.
                    sb.Append("<td>&nbsp;</td>");
                    sb.Append("<td>&nbsp;</td>");
                    sb.Append("<td>&nbsp;</td>");
                }
                else if (rp.LeftText != "" && rp.CenterText == "" && rp.RightText == "")
                {
                    // Only left text: one cell spanning all three columns. In these single-text
                    // rows IsHeader, not IsBold, decides bolding, and IsUnderLine is honoured only
                    // here and in the two branches below.
                    sb.Append("<td colspan=\"3\" align=\"left\"");
                    if (rp.IsHeader == true) sb.Append(" style=\"font-size:18px\"");
                    sb.Append(">");
                    if (rp.IsHeader == true) sb.Append("<strong>");
                    if (rp.IsUnderLine == true)
                    {
                        sb.Append("<u>" + rp.LeftText + "</u>");
                    }
                    else
                    {
                        sb.Append(rp.LeftText);
                    }
                    if (rp.IsHeader == true) sb.Append("</strong>");
                    sb.Append("</td>");
                }
                else if (rp.LeftText == "" && rp.CenterText != "" && rp.RightText == "")
                {
                    // Only center text: one spanning cell, centered.
                    sb.Append("<td colspan=\"3\" align=\"center\"");
                    if (rp.IsHeader == true) sb.Append(" style=\"font-size:18px\"");
                    sb.Append(">");
                    if (rp.IsHeader == true) sb.Append("<strong>");
                    if (rp.IsUnderLine == true)
                    {
                        sb.Append("<u>" + rp.CenterText + "</u>");
                    }
                    else
                    {
                        sb.Append(rp.CenterText);
                    }
                    if (rp.IsHeader == true) sb.Append("</strong>");
                    sb.Append("</td>");
                }
                else if (rp.LeftText == "" && rp.CenterText == "" && rp.RightText != "")
                {
                    // Only right text: one spanning cell, right-aligned.
                    sb.Append("<td colspan=\"3\" align=\"right\"");
                    if (rp.IsHeader == true) sb.Append(" style=\"font-size:18px\"");
                    sb.Append(">");
                    if (rp.IsHeader == true) sb.Append("<strong>");
                    if (rp.IsUnderLine == true)
                    {
                        sb.Append("<u>" + rp.RightText + "</u>");
                    }
                    else
                    {
                        sb.Append(rp.RightText);
                    }
                    if (rp.IsHeader == true) sb.Append("</strong>");
                    sb.Append("</td>");
                }
                else
                {
                    // The remaining cases, such as left and center with no right, or center and
                    // right with no left, get three plain cells with no header, bold or underline
                    // styling.
                    sb.Append("<td>" + rp.LeftText + "</td>");
                    sb.Append("<td>" + rp.CenterText + "</td>");
                    sb.Append("<td align=\"right\">" + rp.RightText + "</td>");
                }

                sb.Append("</tr>");
            }
            sb.Append("</table>");

            // Reached only when at least one row was written; the print link colour also changes
            // from black to blue to show it is active.
            this.btnExportExcel.Enabled = true;
            this.btnPrint.Enabled = true;
            this.alt_isHaveData.Value = "1";
            this.btnPrint.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0B55C4");
        }
        else
        {
            // Shown for an empty list, including an unknown report type.
            sb.Append("<br><p align=\"center\" style=\"color:red; font-size:1.3em;\">No result.</p>");
        }

        this.resultHTML.InnerHtml = sb.ToString();
    }

    /// <summary>
    /// Runs after every request, pairing with the connection opened in Page_Load.
    /// </summary>
    protected void Page_Unload(object sender, EventArgs e)
    {
        //Close connection
        objCon.Close();
    }

    protected void btnGenerateReport_Click(object sender, EventArgs e)
    {
        // The dates come from the hidden fields the pickers fill, not from the visible text boxes.
        // With the "-- No Data --" placeholder selected the shop id is 0.
        GenerateReport(Convert.ToInt32(this.ddlProductLevel.SelectedValue), Convert.ToInt32(Session["StaffID"]), Convert.ToInt32(Session["LangID"]), alt_StartDate.Value, alt_EndDate.Value, this.ddlReportType.SelectedValue);
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // SelectedItem converts to its text, so choosing type A gives
        // "ConsolidatedReport_Consolidate A.xls".
        string filename = "ConsolidatedReport_" + this.ddlReportType.SelectedItem + ".xls";

        // Drops any page output buffered so far, so the download holds only the markup written
        // below.
        Response.ClearContent();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "UTF-8";
        Response.ContentType = "application/ms-excel";

        // Excel opens HTML served with this content type. The conditional XML block inside the
        // head is read only by Excel and sets the worksheet name and print options.
        Response.Write("<html xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
        Response.Write("<head>");
        Response.Write("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
        Response.Write("<style type=\"text/css\">");
        Response.Write("table.report {border-collapse: collapse}table.report th {border: solid 1px #999;}table.report thead th {background: #507093;color: #fff;}");
        Response.Write("table.report tbody th {background: #507093;color: #fff;}table.report tbody td {background: #fff;}");
        Response.Write("table.report tbody tr:nth-child(even):hover td, table.report tbody tr:nth-child(odd):hover td {background-color: #FFFFDD;}");
        Response.Write("table.report .pagination{display: table;padding: 0;margin: 0 auto;}</style>");
        Response.Write("<!--[if gte mso 9]><xml>");
        Response.Write("<x:ExcelWorkbook>");
        Response.Write("<x:ExcelWorksheets>");
        Response.Write("<x:ExcelWorksheet>");
        // Worksheet name is the two hidden date values, e.g. "2013-07-29 - 2013-07-31".
        Response.Write("<x:Name>" + this.alt_StartDate.Value + " - " + this.alt_EndDate.Value + "</x:Name>");
        Response.Write("<x:WorksheetOptions>");
        Response.Write("<x:Print>");
        Response.Write("<x:ValidPrinterInfo/>");
        Response.Write("</x:Print>");
        Response.Write("</x:WorksheetOptions>");
        Response.Write("</x:ExcelWorksheet>");
        Response.Write("</x:ExcelWorksheets>");
        Response.Write("</x:ExcelWorkbook>");
        Response.Write("</xml>");
        Response.Write("<![endif]--> ");
        Response.Write("</head>");
        Response.Write("<body>");
        // Writes the HTML that resultHTML holds on this request, so the file contains only a
        // report that is still present when export is clicked.
        Response.Write(this.resultHTML.InnerHtml);
        Response.Write("</body>");
        Response.Write("</html>");
        // Ends the response so the page's normal markup is not appended to the file.
        Response.End();

    }
}
