/*
 * Holds one set of device parameter values as plain settable properties, with one static shared
 * instance that other code can read and fill.
 */
using System;

namespace SDNetConfig
{
    public class Paramert
    {
        public string Ver
        {
            get;
            set;
        }
        public string SN
        {
            get;
            set;
        }
        public int Speed
        {
            get;
            set;
        }
        public int SaveSpace
        {
            get;
            set;
        }
        public int WorkTime_StartHour
        {
            get;
            set;
        }
        public int WorkTime_StartMinute
        {
            get;
            set;
        }
        public int WorkTime_EndHour
        {
            get;
            set;
        }
        public int WorkTime_EndMinute
        {
            get;
            set;
        }
        public int SaveAtChange
        {
            get;
            set;
        }
        public DateTime DeviceDatetTime
        {
            get;
            set;
        }
        public int CacheLen
        {
            get;
            set;
        }
        public int CacheReadPos
        {
            get;
            set;
        }
        public int CacheWritePos
        {
            get;
            set;
        }
        public int ImportReadPos
        {
            get;
            set;
        }
        public int ImportReadLen
        {
            get;
            set;
        }
        /// <summary>
        /// Created once when the type initializes; until something assigns them, the strings are
        /// null, the numbers are 0 and DeviceDatetTime is DateTime.MinValue. The field is not
        /// readonly, so the shared instance can be replaced as a whole.
        /// </summary>
        public static Paramert CurrParamert = new Paramert();
    }
}
