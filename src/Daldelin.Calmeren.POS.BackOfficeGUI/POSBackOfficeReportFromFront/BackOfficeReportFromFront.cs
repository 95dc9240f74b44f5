/*
 * Builds an end-of-day sales report for one shop and date range as a list of printable lines, read
 * from the order, session and product tables in MySQL. The three public entry points only choose
 * which product kinds to include. All three go through one private builder. That builder runs a
 * grouped per-product query and, only when it returns rows, a summary query on the same FROM/WHERE
 * text. It then emits header lines, a section per product kind with product lines and a total, and
 * a grand total when both kinds are shown. Labels come from Word by language id and amount lines
 * from NewAmountLine. Errors come back through the bool result and errorMessage, with an empty
 * list, instead of as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace POSBackOfficeReportFromFront
{
    /// <summary>
    /// Reports of the front's end day sessions, for the back office.
    /// </summary>
    public static class BackOfficeReportFromFront
    {
        /// <summary>
        /// End day session report of sale and non-sale products.
        /// </summary>
        public static bool Session_EndDaySessionReportList_CombineSaleAndNonSale(CDBUtil objDb, MySqlConnection objCon, int productlevelId, int staffId, int langId, DateTime startdate, DateTime enddate, out List<FrontReportForBackOffice_Data> lstReport, out string errorMessage)
        {
            // Both flags set: no IsNonSale filter in the SQL, both sections appear, and a Grand
            // Total line closes the report.
            return Session_EndDaySessionReportList(objDb, objCon, productlevelId, langId, startdate, enddate, true, true, out lstReport, out errorMessage);
        }

        /// <summary>
        /// End day session report of sale products.
        /// </summary>
        public static bool Session_EndDaySessionReportList_SaleOnly(CDBUtil objDb, MySqlConnection objCon, int productlevelId, int staffId, int langId, DateTime startdate, DateTime enddate, out List<FrontReportForBackOffice_Data> lstReport, out string errorMessage)
        {
            // Sale only: the SQL keeps products with IsNonSale = 0, so the non-sale section and
            // the grand total never appear.
            return Session_EndDaySessionReportList(objDb, objCon, productlevelId, langId, startdate, enddate, true, false, out lstReport, out errorMessage);
        }

        /// <summary>
        /// End day session report of non-sale products.
        /// </summary>
        public static bool Session_EndDaySessionReportList_NonSaleOnly(CDBUtil objDb, MySqlConnection objCon, int productlevelId, int staffId, int langId, DateTime startdate, DateTime enddate, out List<FrontReportForBackOffice_Data> lstReport, out string errorMessage)
        {
            // Non-sale only: the SQL keeps products with IsNonSale = 1, and the session and
            // receipt counts then cover only receipts holding such products.
            return Session_EndDaySessionReportList(objDb, objCon, productlevelId, langId, startdate, enddate, false, true, out lstReport, out errorMessage);
        }

        /// <summary>
        /// Shared builder; each public caller sets at least one of isSale and isNonSale. It returns
        /// true with an empty list when no paid lines match, true with the full report otherwise,
        /// and false with the exception message on any error.
        /// </summary>
        private static bool Session_EndDaySessionReportList(CDBUtil objDb, MySqlConnection objCon, int productlevelId, int langId, DateTime startdate, DateTime enddate, bool isSale, bool isNonSale, out List<FrontReportForBackOffice_Data> lstReport, out string errorMessage)
        {
            // Both outs are assigned before the try, so every path hands back a non-null list and
            // message.
            lstReport = new List<FrontReportForBackOffice_Data>();
            errorMessage = "";

            // Dates enter the SQL as yyyy-MM-dd in the invariant culture, so the thread culture
            // cannot alter the literal. Any time part is dropped, and BETWEEN is inclusive, so
            // equal start and end dates select that single day.
            try
            {
                // Order lines of paid transactions in the shop's sessions between the two dates.
                string fromWhere = " FROM orderdetail d INNER JOIN ordertransaction t ON t.TransactionID = d.TransactionID"
                    + " INNER JOIN session s ON s.SessionID = t.SessionID"
                    + " INNER JOIN products p ON p.ProductID = d.ProductID"
                    + " INNER JOIN productlevel pl ON pl.ProductLevelID = s.ShopID"
                    + " WHERE t.TransactionStatusID = 2 AND s.ShopID = " + productlevelId
                    + " AND s.SessionDate BETWEEN '" + startdate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    + "' AND '" + enddate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
                // The kind filter is added only when exactly one kind is wanted; with both, every
                // product passes.
                if (!isSale || !isNonSale)
                {
                    fromWhere += " AND p.IsNonSale = " + (isNonSale ? 1 : 0);
                }

                // One row per product: Quantity sums Amount and Price sums Amount times
                // PricePerUnit. For example, coffee lines of 2 and 1 at 45.00 give 3 and 135.00.
                DataTable dtbProduct = objDb.List("SELECT p.ProductName, p.IsNonSale, SUM(d.Amount) AS Quantity, SUM(d.Amount * d.PricePerUnit) AS Price"
                    + fromWhere + " GROUP BY p.ProductID, p.ProductName, p.IsNonSale ORDER BY p.ProductName;", objCon);
                // No matching order lines means success with an empty list: no header is written
                // and the summary query is skipped.
                if (dtbProduct.Rows.Count == 0)
                {
                    return true;
                }
                // The summary reuses the same joins and filters. Without GROUP BY it yields
                // exactly one row, and since all rows share the one shop, MAX simply returns that
                // shop's name.
                DataTable dtbSession = objDb.List("SELECT MAX(pl.ProductLevelName) AS ProductLevelName, COUNT(DISTINCT s.SessionID) AS Sessions, COUNT(DISTINCT t.TransactionID) AS Receipts"
                    + fromWhere + ";", objCon);

                string sale = Word(langId, "Sale", "ยอดขาย");
                string nonSale = Word(langId, "Non-Sale", "ไม่ใช่ยอดขาย");
                string total = Word(langId, "Total", "รวม");
                // The title joins both labels when both kinds are wanted, otherwise it is the
                // single kind's label.
                string title = isSale && isNonSale ? sale + Word(langId, " and ", " และ ") + nonSale : (isSale ? sale : nonSale);

                lstReport.Add(new FrontReportForBackOffice_Data { CenterText = Word(langId, "End Day Report", "รายงานปิดยอดประจำวัน") + " - " + title, IsHeader = true, IsBold = true });
                lstReport.Add(new FrontReportForBackOffice_Data { LeftText = Word(langId, "Shop", "สาขา") + " : " + dtbSession.Rows[0]["ProductLevelName"] });
                // The slash in this custom format is the current culture's date separator, not a
                // literal slash.
                lstReport.Add(new FrontReportForBackOffice_Data { LeftText = Word(langId, "Date", "วันที่") + " : " + startdate.ToString("dd/MM/yyyy") + " - " + enddate.ToString("dd/MM/yyyy") });
                // An empty line acts as a blank separator row, since all its texts default to "".
                lstReport.Add(new FrontReportForBackOffice_Data());
                lstReport.Add(new FrontReportForBackOffice_Data { LeftText = Word(langId, "Sessions", "จำนวนรอบ"), RightText = dtbSession.Rows[0]["Sessions"].ToString() });
                lstReport.Add(new FrontReportForBackOffice_Data { LeftText = Word(langId, "Receipts", "จำนวนใบเสร็จ"), RightText = dtbSession.Rows[0]["Receipts"].ToString() });
                lstReport.Add(new FrontReportForBackOffice_Data());

                int grandQuantity = 0;
                decimal grandPrice = 0;
                // Sections come in a fixed order, sale (0) before non-sale (1). A kind with no
                // rows, including the kind the SQL filtered out, gets no section at all.
                foreach (int nonSaleFlag in new int[] { 0, 1 })
                {
                    // DataTable.Select filters the already-loaded product rows on their IsNonSale
                    // column; no new query is run.
                    DataRow[] rows = dtbProduct.Select("IsNonSale = " + nonSaleFlag);
                    if (rows.Length == 0)
                    {
                        continue;
                    }

                    string part = nonSaleFlag == 0 ? sale : nonSale;
                    int quantity = 0;
                    decimal price = 0;
                    lstReport.Add(new FrontReportForBackOffice_Data { LeftText = part, IsUnderLine = true });
                    foreach (DataRow row in rows)
                    {
                        // Section and grand totals are summed here in C# from these converted
                        // values, not taken from SQL.
                        int productQuantity = Convert.ToInt32(row["Quantity"]);
                        decimal productPrice = Convert.ToDecimal(row["Price"]);
                        lstReport.Add(NewAmountLine(row["ProductName"].ToString(), productQuantity, productPrice, false));
                        quantity += productQuantity;
                        price += productPrice;
                    }
                    // The section total is bold. For example, Apple pie 1 / 60.50 plus Coffee 3 /
                    // 135.00 gives Total Sale 4 / 195.50.
                    lstReport.Add(NewAmountLine(total + " " + part, quantity, price, true));

                    grandQuantity += quantity;
                    grandPrice += price;
                }

                // The grand total is only shown when both kinds were wanted. For example, 4 /
                // 195.50 plus 1 / 1,000.00 gives 5 / 1,195.50.
                if (isSale && isNonSale)
                {
                    lstReport.Add(NewAmountLine(Word(langId, "Grand Total", "รวมทั้งหมด"), grandQuantity, grandPrice, true));
                }
                return true;
            }
            catch (Exception ex)
            {
                // A fresh list discards any lines added before the failure, so callers never get a
                // half-built report.
                lstReport = new List<FrontReportForBackOffice_Data>();
                errorMessage = ex.Message;
                return false;
            }
        }

        private static FrontReportForBackOffice_Data NewAmountLine(string text, int quantity, decimal price, bool isBold)
        {
            // Quantity goes in the centre and price on the right, with digit grouping and two
            // decimals under the current culture. For example, 1000 shows as 1,000.00 and 60.5 as
            // 60.50.
            return new FrontReportForBackOffice_Data { LeftText = text, CenterText = quantity.ToString(), RightText = price.ToString("#,##0.00"), IsBold = isBold };
        }

        /// <summary>
        /// The word in Thai for langId 2, else in English.
        /// </summary>
        private static string Word(int langId, string english, string thai)
        {
            return langId == 2 ? thai : english;
        }
    }
}
