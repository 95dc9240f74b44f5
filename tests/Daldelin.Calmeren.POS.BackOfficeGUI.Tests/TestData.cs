using System;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

/// <summary>
/// Rows that a test inserts in the database of Web.config, under ids of its own.
/// </summary>
static class TestData
{
    static readonly Random random = new Random();

    /// <summary>
    /// A base of 100 free ids for a test's rows.
    /// </summary>
    public static int NewIdBase()
    {
        lock (random)
        {
            // Bases are multiples of 100, so one test's id + 1 to id + 99 never reach another
            // base. The lock is there because Random is not thread-safe and tests may run in
            // parallel.
            return random.Next(1, 20000000) * 100;
        }
    }

    public static void Execute(string sql)
    {
        using (MySqlConnection objCon = new CDBUtil().EstablishConnection())
        {
            new MySqlCommand(sql, objCon).ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Shop id + 1 with one paid receipt on the day: 2 x "Coffee id" at 45.00.
    /// </summary>
    public static int InsertShopWithOneReceipt(int id, string sessionDate)
    {
        Execute("INSERT INTO productlevel VALUES (" + (id + 1) + ", 'Shop " + id + "', 1, 0);"
            + "INSERT INTO products VALUES (" + (id + 1) + ", 'Coffee " + id + "', 0);"
            + "INSERT INTO session VALUES (" + (id + 1) + ", " + (id + 1) + ", '" + sessionDate + "');"
            + "INSERT INTO ordertransaction VALUES (" + (id + 1) + ", " + (id + 1) + ", 2);"
            + "INSERT INTO orderdetail VALUES (" + (id + 1) + ", " + (id + 1) + ", 2, 45.00);");
        // The shop, session, receipt and product all use id + 1, while the product name uses id
        // itself.
        return id + 1;
    }
}
