/*
 * Defines the data shapes for a report query. ReporList pairs an Excel file's link and name with a
 * list of QueryReportInfo rows. Each row holds entrance and shop identifiers, a start and an end
 * moment split into separate string parts, in and out counts, and numbers for time buckets.
 */
using System.Collections.Generic;
using System.Web;

namespace velvoTix
{
    public class ReporList
    {
        public string excelurl { get; set; }
        public string excelname { get; set; }
        /// <summary>
        /// This is a public field rather than a property. It starts as an empty list, so rows can
        /// be added without a null check.
        /// </summary>
        public List<QueryReportInfo> infolist = new List<QueryReportInfo>();
    }

    public class QueryReportInfo
    {
        public int num { get; set; }
        public string nEntranceId { get; set; }
        public string nEntrancename { get; set; }
        public string nShopId { get; set; }
        public string nShop_code { get; set; }
        public string shop { get; set; }
        public string entrance { get; set; }
        /// <summary>
        /// Each part of the moment is kept in its own string, so a full start or end time is
        /// rebuilt by joining six fields.
        /// </summary>
        public string nStartYear { get; set; }
        public string nStartMonth { get; set; }
        public string nStartDay { get; set; }
        public string nStartHour { get; set; }
        public string nStartMin { get; set; }
        public string nStartSecond { get; set; }
        public string nEndYear { get; set; }
        public string nEndMonth { get; set; }
        public string nEndDay { get; set; }
        public string nEndHour { get; set; }
        public string nEndMin { get; set; }
        public string nEndSecond { get; set; }
        public int data_in { get; set; }
        public int data_out { get; set; }
        public int hour { get; set; }
        public int half { get; set; }
        public string sn { get; set; }
        public string data_time { get; set; }
        public int day { get; set; }
        public int month { get; set; }
        public int downexcel { get; set; }
    }

}
