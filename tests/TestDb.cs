/*
 * Points the shared Config at a new, uniquely named SQLite file and builds in it the users, shops,
 * devices, entrances, visitors, settings and day-summary tables, plus the default user data, so a
 * test class starts from a known empty state.
 */
using System;
using System.Data;
using velvoTix;

namespace Tests
{
    /// <summary>A fresh database file for one test class, with the tables Program.Main creates.</summary>
    static class TestDb
    {
        public static void Fresh()
        {
            // The config is reloaded before the file name changes, so every other value comes from
            // the config file and only DatabaseFile differs.
            Config.AppConfig = Config.LoadConfig();
            // A GUID in the name gives each call its own file, so rows from earlier test classes
            // never show.
            Config.AppConfig.DatabaseFile = "test_" + Guid.NewGuid().ToString("N") + ".db";
            SqliteHelper.CreateDB(Config.AppConfig.DatabaseFile, false);
            UserManage users = new UserManage();
            users.CreateTable("");
            // Supplies the admin account with password 123456 that the tests log in with.
            users.CreateDefaultData();
            new ShopManage().CreateTable("");
            new DevicesManage().CreateTable("");
            new EntranceManage().CreateTable("");
            new VisitorsManage().CreateTable("");
            new Setting().CreateTable("");
            ReportManege.CreateTableSumDayData();
        }
    }
}
