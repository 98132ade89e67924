/*
 * Returns the text of CREATE TABLE statements, one per property or method, each built column by
 * column in a StringBuilder and returned as one string. Nothing here runs the statements; callers
 * pass the text to a database helper. Every getter builds a new string on each read. Only
 * t_DataList takes an input: the table name, so many tables with the same data-record columns can
 * be created under different names.
 */
using System;
using System.Text;

namespace System.Data
{
    class CreateSql
    {
        /// <summary>
        /// Returns the statement for the table axt_data. All five columns allow NULL and none is
        /// declared as a key, so duplicate rows are accepted.
        /// </summary>
        public static string t_AdxData
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CREATE TABLE  axt_data (");
                sb.Append("id int NULL,");
                sb.Append("xdata int NULL,");
                sb.Append("ydata int NULL,");
                sb.Append("zdata int NULL,");
                sb.Append("dt_upload nvarchar(50) NULL");
                sb.Append(")  ");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Statement for ut_module_info. The database fills id itself, starting at 1 and stepping
        /// by 1. dt_open, dt_close and creater_dt are declared as text, not date types, so any
        /// ordering on them is by string.
        /// </summary>
        public static string t_module_info
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CREATE TABLE  ut_module_info(");
                sb.Append("id  int IDENTITY (1, 1) NOT NULL   ,");
                sb.Append("module_num varchar(50) ,");
                sb.Append("module_name varchar(50) ,");
                sb.Append("pinying varchar(50) ,");
                sb.Append("province varchar(50) ,");
                sb.Append("city varchar(50) ,");
                sb.Append("dt_open varchar(30) ,");
                sb.Append("dt_close varchar(30) ,");
                sb.Append("timezone int , ");
                sb.Append("telphone varchar(20) ,");
                sb.Append("address varchar(50) ,");
                sb.Append("creater_dt varchar(30) ,");
                // The last column has no trailing comma. A column added after it must add a comma
                // to this line first, or the statement will not parse.
                sb.Append("creater_id int ");
                sb.Append(")");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Statement for ut_device_info. Bracketed names are quoted identifiers, so [sn] and sn
        /// name the same column. Bracketed and plain names are mixed freely in the list.
        /// </summary>
        public static string t_device_info
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CREATE TABLE  ut_device_info(");
                sb.Append("id  int IDENTITY (1, 1) NOT NULL   ,");
                sb.Append("[sn] varchar(50),");
                sb.Append("module_id int,");
                sb.Append("[direction] [int] ,");
                sb.Append("[position] varchar(50),");
                sb.Append("[editflag] [int] ,");
                sb.Append("[UploadCycle] [int] ,");
                sb.Append("[RecordCycle] [int] ,");
                sb.Append("[speed] [int] ,");
                sb.Append("[DisplayType] [int] ,");
                sb.Append("[tm_Open] varchar(10) ,");
                sb.Append("[tm_Close] varchar(10) ,");
                sb.Append("LoseFocus  int ,");
                sb.Append("oversetting  int ,");
                sb.Append("update_time  varchar(50), ");
                sb.Append("[FixedUpload] int ,");
                sb.Append("[tm_FdUpload1] varchar(10) ,");
                sb.Append("[tm_FdUpload2] varchar(10) ,");
                sb.Append("[tm_FdUpload3] varchar(10) ,");
                sb.Append("[tm_FdUpload4] varchar(10),");
                sb.Append("[mac1] varchar(20) ,");
                sb.Append("[mac2] varchar(20),");
                sb.Append("[mac3] varchar(20) ,");
                sb.Append("[signal_strength1] [int] ,");
                sb.Append("[signal_strength2] [int] ,");
                // Final column, so there is no comma before the closing parenthesis.
                sb.Append("[signal_strength3] [int]");
                sb.Append(")");
                return sb.ToString();
            }
        }

        /// <summary>
        ///动态创建数据表
        /// </summary>
        public static string t_DataList(String dbName)
        {
            StringBuilder sb = new StringBuilder();
            // dbName is inserted into the text exactly as given, with no quoting, so it must
            // already be a valid table name. For example, "data_01" gives "CREATE TABLE  data_01("
            // followed by the columns.
            sb.Append("CREATE TABLE  " + dbName + "(");
            sb.Append("[sn] [varchar](20) NULL, ");
            sb.Append("[dt_data] [varchar](30) NULL,");
            sb.Append("[dt_upload] [varchar](30) NULL, ");
            sb.Append("[up] [int] NULL, ");
            sb.Append("[down] [int] NULL, ");
            sb.Append("[batvoltage] [int] NULL, ");
            sb.Append("[batpercent] [int] NULL,");
            sb.Append("[losefocus] [int] NULL, ");
            sb.Append("[Charge] [int] NULL, ");
            sb.Append("[softversion] [int] NULL,");
            // lid is the only NOT NULL column, so every insert into such a table must supply a
            // GUID for it.
            sb.Append("[lid] [uniqueidentifier] NOT NULL, ");
            sb.Append("[un_md5] [uniqueidentifier] NULL,");
            sb.Append("[Temperature] [int] NULL ");
            sb.Append(") ");
            return sb.ToString();
        }

        /// <summary>
        ///设备状态表
        /// </summary>
        public static string t_DeviceStatus
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CREATE TABLE  t_DeviceStatus(");
                // From here on each column line starts with its own comma, the reverse of the
                // other statements. That is why this first column carries no comma.
                sb.Append("id  int IDENTITY (1, 1) NOT NULL   ");
                sb.Append(",SerialNumber  nvarchar(50) ");
                sb.Append(",module_no  nvarchar(50) ");
                sb.Append(",module_name  nvarchar(100) ");
                sb.Append(",location  nvarchar(50) ");
                sb.Append(",LoseFocus  int ");
                sb.Append(",update_time  nvarchar(50) ");
                sb.Append(")");
                return sb.ToString();
            }
        }
    }
}
