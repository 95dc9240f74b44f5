<%@ Page Language="C#" AutoEventWireup="true" Inherits="Reports_ConsolidateReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Consolidate Report</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="/javascript/jquery-ui/themes/base/jquery-ui.min.css" />
    <script src="/javascript/jquery/jquery.min.js"></script>
    <script src="/javascript/jquery-ui/jquery-ui.min.js"></script>
    <script>
        $(function () {
            $("#tbStartDate").datepicker({ altField: "#alt_StartDate", altFormat: "yy-mm-dd" });
            $("#tbEndDate").datepicker({ altField: "#alt_EndDate", altFormat: "yy-mm-dd" });
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <h2 id="headerHTML" runat="server"></h2>
        <asp:Label ID="lbErrorMessage" runat="server" ForeColor="Red" />
        <table>
            <tr>
                <td><span id="lbHeader_ReportType" runat="server"></span></td>
                <td><asp:DropDownList ID="ddlReportType" runat="server" /></td>
            </tr>
            <tr>
                <td><span id="lbHeader_ProductLevel" runat="server"></span></td>
                <td><asp:DropDownList ID="ddlProductLevel" runat="server" /></td>
            </tr>
            <tr>
                <td><span id="lbHeader_StartDate" runat="server"></span></td>
                <td><asp:TextBox ID="tbStartDate" runat="server" /><asp:HiddenField ID="alt_StartDate" runat="server" /></td>
            </tr>
            <tr>
                <td><span id="lbHeader_EndDate" runat="server"></span></td>
                <td><asp:TextBox ID="tbEndDate" runat="server" /><asp:HiddenField ID="alt_EndDate" runat="server" /></td>
            </tr>
        </table>
        <asp:Button ID="btnGenerateReport" runat="server" OnClick="btnGenerateReport_Click" />
        <asp:LinkButton ID="btnExportExcel" runat="server" Text="Export to Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:HyperLink ID="btnPrint" runat="server" Text="Print" Enabled="false" NavigateUrl="javascript:window.print();" />
        <asp:HiddenField ID="alt_isHaveData" runat="server" Value="0" />
        <div id="resultHTML" runat="server"></div>
        <span id="lbLastUpdate" runat="server"></span>
    </form>
</body>
</html>
