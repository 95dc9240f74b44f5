/*
 * Checks the report builder directly against a live MariaDB through CDBUtil, without the web page.
 * The first test inserts shops, products, sessions, receipts and order lines under a fresh id
 * base. It then calls each of the three entry points and compares the lines, flattened to
 * left|centre|right, plus a few style flags picked by index. The second test checks the empty
 * result for a kind with no lines and the false result on a closed connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using POSBackOfficeReportFromFront;
using POSMySQL.POSControl;
using Xunit;

/// <summary>
/// The report's rules, on MariaDB.
/// </summary>
public class ReportTests
{
    readonly CDBUtil objDb = new CDBUtil();

    /// <summary>
    /// Flattens each line to left|centre|right; blank separator lines become "||".
    /// </summary>
    static string[] Lines(List<FrontReportForBackOffice_Data> lstReport)
    {
        return lstReport.Select(rp => rp.LeftText + "|" + rp.CenterText + "|" + rp.RightText).ToArray();
    }

    [Fact]
    public void Report_CountsPaidLinesOfTheShopBetweenTheDates_ByType()
    {
        int id = TestData.NewIdBase();
        // Shop id+1 sells coffee and pie and a voucher over two days; a voided receipt,
        // a day after the range and another shop (id+2) do not count.
        TestData.Execute("INSERT INTO productlevel VALUES (" + (id + 1) + ", 'Shop " + id + "', 1, 0), (" + (id + 2) + ", 'Other " + id + "', 1, 0);"
            + "INSERT INTO products VALUES (" + (id + 1) + ", 'Coffee', 0), (" + (id + 2) + ", 'Apple pie', 0), (" + (id + 3) + ", 'Voucher', 1);"
            + "INSERT INTO session VALUES (" + (id + 1) + ", " + (id + 1) + ", '2026-03-01'), (" + (id + 2) + ", " + (id + 1) + ", '2026-03-02'),"
            + " (" + (id + 3) + ", " + (id + 1) + ", '2026-03-03'), (" + (id + 4) + ", " + (id + 2) + ", '2026-03-01');"
            + "INSERT INTO ordertransaction VALUES (" + (id + 1) + ", " + (id + 1) + ", 2), (" + (id + 2) + ", " + (id + 2) + ", 2),"
            + " (" + (id + 3) + ", " + (id + 2) + ", 3), (" + (id + 4) + ", " + (id + 3) + ", 2), (" + (id + 5) + ", " + (id + 4) + ", 2);"
            + "INSERT INTO orderdetail VALUES (" + (id + 1) + ", " + (id + 1) + ", 2, 45.00), (" + (id + 1) + ", " + (id + 3) + ", 1, 1000.00),"
            + " (" + (id + 2) + ", " + (id + 2) + ", 1, 60.50), (" + (id + 2) + ", " + (id + 1) + ", 1, 45.00), (" + (id + 3) + ", " + (id + 1) + ", 10, 45.00),"
            + " (" + (id + 4) + ", " + (id + 1) + ", 5, 45.00), (" + (id + 5) + ", " + (id + 1) + ", 7, 45.00);");
        // A two-day range: the session on the third day and its 5 coffees fall outside it.
        DateTime start = new DateTime(2026, 3, 1), end = new DateTime(2026, 3, 2);
        // The first entry is only a pattern: each call swaps in its own title and skips this one.
        string[] head = { "|End Day Report - |", "Shop : Shop " + id + "||", "Date : 01/03/2026 - 02/03/2026||", "||" };
        // Coffee counts 2 from receipt id+1 and 1 from receipt id+2 at 45.00, giving 3 / 135.00.
        // Receipt id+3 has status 3, so its 10 coffees are excluded, as are the 7 from the other
        // shop.
        string[] sale = { "Sale||", "Apple pie|1|60.50", "Coffee|3|135.00", "Total Sale|4|195.50" };
        string[] nonSale = { "Non-Sale||", "Voucher|1|1,000.00", "Total Non-Sale|1|1,000.00" };

        using (MySqlConnection objCon = this.objDb.EstablishConnection())
        {
            // langId 1 selects the English labels; the staff id argument does not affect the
            // output.
            Assert.True(BackOfficeReportFromFront.Session_EndDaySessionReportList_CombineSaleAndNonSale(this.objDb, objCon, id + 1, 1, 1, start, end, out List<FrontReportForBackOffice_Data> combined, out string errorMessage));
            // Sessions and receipts both count 2, because only receipts id+1 and id+2 are paid, in
            // the range and in this shop.
            Assert.Equal(new[] { "|End Day Report - Sale and Non-Sale|" }.Concat(head.Skip(1)).Concat(new[] { "Sessions||2", "Receipts||2", "||" })
                .Concat(sale).Concat(nonSale).Concat(new[] { "Grand Total|5|1,195.50" }), Lines(combined));
            // Index 7 is the underlined Sale heading, 9 the plain Coffee line and 10 the bold
            // Total Sale line.
            Assert.True(combined[0].IsHeader && combined[0].IsBold && combined[7].IsUnderLine && combined[10].IsBold && !combined[9].IsBold);

            Assert.True(BackOfficeReportFromFront.Session_EndDaySessionReportList_SaleOnly(this.objDb, objCon, id + 1, 1, 1, start, end, out List<FrontReportForBackOffice_Data> saleOnly, out errorMessage));
            // Sale only ends after Total Sale, with neither a non-sale section nor a grand total.
            Assert.Equal(new[] { "|End Day Report - Sale|" }.Concat(head.Skip(1)).Concat(new[] { "Sessions||2", "Receipts||2", "||" }).Concat(sale), Lines(saleOnly));

            // langId 2 switches to the Thai labels, while product and shop names stay as stored.
            Assert.True(BackOfficeReportFromFront.Session_EndDaySessionReportList_NonSaleOnly(this.objDb, objCon, id + 1, 1, 2, start, end, out List<FrontReportForBackOffice_Data> nonSaleThai, out errorMessage));
            // The counts drop to 1, because the non-sale filter also limits the summary query to
            // receipt id+1, the only receipt with the voucher.
            Assert.Equal(new[] { "|รายงานปิดยอดประจำวัน - ไม่ใช่ยอดขาย|", "สาขา : Shop " + id + "||", "วันที่ : 01/03/2026 - 02/03/2026||", "||",
                "จำนวนรอบ||1", "จำนวนใบเสร็จ||1", "||", "ไม่ใช่ยอดขาย||", "Voucher|1|1,000.00", "รวม ไม่ใช่ยอดขาย|1|1,000.00" }, Lines(nonSaleThai));
        }
    }

    [Fact]
    public void Report_WithoutLines_IsEmpty_AndOnAClosedConnection_Fails()
    {
        // This shop's only product is a sale item, so the non-sale report finds no lines.
        int shopId = TestData.InsertShopWithOneReceipt(TestData.NewIdBase(), "2026-04-01");
        MySqlConnection objCon = this.objDb.EstablishConnection();

        Assert.True(BackOfficeReportFromFront.Session_EndDaySessionReportList_NonSaleOnly(this.objDb, objCon, shopId, 1, 1, new DateTime(2026, 4, 1), new DateTime(2026, 4, 1), out List<FrontReportForBackOffice_Data> lstReport, out string errorMessage));
        // No lines means true with an empty list, not even a header.
        Assert.Empty(lstReport);

        // A closed connection makes the first query throw, which the builder turns into false, an
        // empty list and a non-empty message.
        objCon.Close();
        Assert.False(BackOfficeReportFromFront.Session_EndDaySessionReportList_CombineSaleAndNonSale(this.objDb, objCon, shopId, 1, 1, new DateTime(2026, 4, 1), new DateTime(2026, 4, 1), out lstReport, out errorMessage));
        Assert.Empty(lstReport);
        Assert.NotEqual("", errorMessage);
    }
}
