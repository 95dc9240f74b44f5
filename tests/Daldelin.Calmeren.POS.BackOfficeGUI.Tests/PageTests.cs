/*
 * Drives the consolidate report page over HTTP against a running site and its database. Each test
 * inserts its own rows under a fresh id base from TestData, so concurrent or repeated runs do not
 * collide. A post-back first fetches a page and copies its hidden WebForms fields (view state and
 * the like), then adds the report type, shop, dates and either the generate button or the export
 * event target. The checks cover the shop dropdown, the rendered report with its print link, the
 * no-result and date-error messages, and the Excel download built from a report page's own
 * post-back state.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The page, over HTTP, on the site that start.sh serves.
/// </summary>
public class PageTests
{
    const string Url = "http://127.0.0.1:8080/Reports/consolidatereport.aspx";

    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own client.
    /// </summary>
    readonly HttpClient client = new HttpClient();

    /// <summary>
    /// Posts the form back with the page's own hidden fields, Consolidate A of the shop between the dates,
    /// and the button: Generate report, or the Export to Excel link.
    /// </summary>
    Task<HttpResponseMessage> PostBack(string page, int shopId, string startDate, string endDate, bool isExport = false)
    {
        // These four form fields are set first, so a hidden field of the same name copied below
        // would replace them.
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            { "ddlReportType", "A" }, { "ddlProductLevel", shopId.ToString() }, { "alt_StartDate", startDate }, { "alt_EndDate", endDate },
        };
        // Matches inputs whose name starts with two underscores and takes the value from the same
        // tag; [^>]* keeps name and value inside one element.
        foreach (Match hidden in Regex.Matches(page, "name=\"(__\\w+)\"[^>]*value=\"([^\"]*)\""))
        {
            fields[hidden.Groups[1].Value] = hidden.Groups[2].Value;
        }
        // Set after the hidden fields so it overrides any empty __EVENTTARGET copied from the
        // page. Export posts back as the link's event target, while generate sends the button's
        // name with its caption.
        fields[isExport ? "__EVENTTARGET" : "btnGenerateReport"] = isExport ? "btnExportExcel" : "Generate report";
        return this.client.PostAsync(Url, new FormUrlEncodedContent(fields));
    }

    async Task<string> GenerateReport(int shopId, string startDate, string endDate)
    {
        // Fetches a fresh page first so the posted hidden fields match the page the server just
        // rendered.
        return await (await this.PostBack(await this.client.GetStringAsync(Url), shopId, startDate, endDate)).Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task OpenPage_ListsQualifyingShopsAndReportTypes()
    {
        int id = TestData.NewIdBase();
        // Only the row with 1 in the third column and 0 in the fourth should appear in the shop
        // list; the other two act as rows the page must leave out.
        TestData.Execute("INSERT INTO productlevel VALUES (" + (id + 1) + ", 'Shop " + id + "', 1, 0),"
            + " (" + (id + 2) + ", 'Warehouse " + id + "', 0, 0), (" + (id + 3) + ", 'Master " + id + "', 1, 1);");

        string page = await this.client.GetStringAsync(Url);

        Assert.Contains("<option value=\"" + (id + 1) + "\">Shop " + id + "</option>", page);
        Assert.DoesNotContain("Warehouse " + id, page);
        Assert.DoesNotContain("Master " + id, page);
        Assert.Contains("<option value=\"A\">Consolidate A</option>", page);
        Assert.Contains("<option value=\"B\">Consolidate B</option>", page);
        Assert.Contains("<option value=\"C\">Consolidate C</option>", page);
        Assert.Contains(">Report Type<", page);
        Assert.Contains("datepicker(\"setDate\", currentDate)", page);
    }

    [Fact]
    public async Task GenerateReport_ShowsTheReportAndEnablesPrint()
    {
        int shopId = TestData.InsertShopWithOneReceipt(TestData.NewIdBase(), "2026-04-01");

        string page = await this.GenerateReport(shopId, "2026-04-01", "2026-04-01");

        Assert.Contains("End Day Report - Sale and Non-Sale", page);
        // InsertShopWithOneReceipt names the product after the base id and returns base + 1, hence
        // shopId - 1.
        Assert.Contains("Coffee " + (shopId - 1), page);
        // The grand total row is rendered in strong with padding spaces, which proves the combined
        // sale and non-sale report was chosen.
        Assert.Contains("<strong>Grand Total&nbsp;&nbsp;&nbsp;&nbsp;</strong>", page);
        Assert.Contains("href=\"javascript:window.print();\"", page);
    }

    [Fact]
    public async Task GenerateReport_SaysNoResultOrParseErrorAndLeavesPrintDisabled()
    {
        int shopId = TestData.InsertShopWithOneReceipt(TestData.NewIdBase(), "2026-04-01");

        // The range starts the day after the only receipt, so the builder returns an empty list
        // and the page must show no print link.
        string noResult = await this.GenerateReport(shopId, "2026-04-02", "2026-04-30");
        // An empty start date cannot be parsed, so the page reports an error instead of running
        // the report.
        string noDate = await this.GenerateReport(shopId, "", "2026-04-30");

        Assert.Contains("No result.", noResult);
        Assert.DoesNotContain("javascript:window.print();", noResult);
        Assert.Contains("Parse datetime error", noDate);
    }

    [Fact]
    public async Task ExportExcel_DownloadsTheReportTable()
    {
        int shopId = TestData.InsertShopWithOneReceipt(TestData.NewIdBase(), "2026-04-01");
        string report = await this.GenerateReport(shopId, "2026-04-01", "2026-04-01");

        // Posts back from the generated report page, so the export carries that page's state
        // rather than a fresh one.
        HttpResponseMessage export = await this.PostBack(report, shopId, "2026-04-01", "2026-04-01", true);

        Assert.Equal("application/ms-excel", export.Content.Headers.ContentType.MediaType);
        // The file name embeds the selected report type's text.
        Assert.Equal("attachment;filename=ConsolidatedReport_Consolidate A.xls", string.Join(",", export.Content.Headers.GetValues("Content-Disposition")));
        string excel = await export.Content.ReadAsStringAsync();
        Assert.Contains("End Day Report - Sale and Non-Sale", excel);
        Assert.Contains("Coffee " + (shopId - 1), excel);
    }
}
