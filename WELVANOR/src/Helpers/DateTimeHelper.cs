using System;
using System.Globalization;

namespace WELVANOR.Helpers
{
    /// <summary>
    /// Helper class for helping compare Dates and Times or giving a string formatted date or time out depending on which 
    /// class method is being called. Has properties DateTime object one and two which can be set via the constructor for date comparison 
    /// and formatting purposes.
    /// </summary>
    public class DateTimeHelper
    {
        /// <summary>
        /// Created lazily on first access to Instance. The public constructors still allow separate
        /// instances with their own dates.
        /// </summary>
        private static DateTimeHelper instance;

        public static DateTimeHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new DateTimeHelper();

                return instance;
            }
        }

        /// <summary>
        /// DateTime 1
        /// 
        /// Accepted DateTime for comparison
        /// </summary>
        public DateTime DateTime1
        {
            get;
            set;
        }

        /// <summary>
        /// Datetime 2
        /// 
        /// Accepted DateTime for comparison
        /// </summary>
        public DateTime DateTime2
        {
            get;
            set;
        }

        public DateTimeHelper() { }

        /// <summary>
        /// Constructor
        /// 
        /// Sets the datetime objects to be used for comparision and formatting
        /// </summary>
        /// <param name="dateTime1">Datetime object one</param>
        /// <param name="datetime2">Datetime object two</param>
        public DateTimeHelper(DateTime dateTime1, DateTime datetime2)
        {
            DateTime1 = dateTime1;
            DateTime2 = datetime2;
        }

        /// <summary>
        /// Make year comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualByYear(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same year or not.</returns>
        public bool IsEqualByYear()
        {

            return IsEqualByYear(this.DateTime1, this.DateTime2);
        }


        /// <summary>
        /// Allows explicity compare two datetime objects by year to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same year or not</returns>
        public bool IsEqualByYear(DateTime dateTime1, DateTime datetime2)
        {
            // Compares formatted strings, so Kind and time zone are ignored. A UTC value and a
            // local value with the same digits compare equal.
            if (dateTime1.ToString("yyyy").Equals(datetime2.ToString("yyyy")))
                return true;

            return false;
        }


        /// <summary>
        /// Make month comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualByMonth(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same month or not.</returns>
        public bool IsEqualByMonth()
        {
            return IsEqualByMonth(this.DateTime1, this.DateTime2);
        }


        /// <summary>
        /// Allows explicity compare two datetime objects by month to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same month or not</returns>
        public bool IsEqualByMonth(DateTime dateTime1, DateTime datetime2)
        {
            // The year is part of the key. 2023-03-05 and 2024-03-05 are not equal by month.
            if (dateTime1.ToString("yyyyMM").Equals(datetime2.ToString("yyyyMM")))
                return true;

            return false;
        }


        /// <summary>
        /// Make day comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualByDay(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same day or not.</returns>
        public bool IsEqualByDay()
        {

            return IsEqualByDay(this.DateTime1, this.DateTime2);
        }


        /// <summary>
        /// Allows explicity compare two datetime objects by day to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same day or not</returns>
        public bool IsEqualByDay(DateTime dateTime1, DateTime datetime2)
        {
            // Year, month and day must all match. 2024-03-05 23:59 and 2024-03-06 00:00 differ.
            if (dateTime1.ToString("yyyyMMdd").Equals(datetime2.ToString("yyyyMMdd")))
                return true;

            return false;
        }

        /// <summary>
        /// Make hour comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualByHour(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same hour or not.</returns>
        public bool IsEqualByHour()
        {
            return IsEqualByHour(this.DateTime1, this.DateTime2);
        }

        /// <summary>
        /// Allows explicity compare two datetime objects by hour to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same hour or not</returns>
        public bool IsEqualByHour(DateTime dateTime1, DateTime datetime2)
        {
            // HH is the 24-hour clock, so 09:00 and 21:00 on the same day differ.
            if (dateTime1.ToString("yyyyMMddHH").Equals(datetime2.ToString("yyyyMMddHH")))
                return true;

            return false;
        }

        /// <summary>
        /// Make minute comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualByMinute(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same minute or not.</returns>
        public bool IsEqualByMinute()
        {
            return IsEqualByMinute(this.DateTime1, this.DateTime2);
        }


        /// <summary>
        /// Allows explicity compare two datetime objects by minute to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same minute or not</returns>
        public bool IsEqualByMinute(DateTime dateTime1, DateTime datetime2)
        {
            // Seconds are not compared. 10:15:01 and 10:15:59 are equal by minute.
            if (dateTime1.ToString("yyyyMMddHHmm").Equals(datetime2.ToString("yyyyMMddHHmm")))
                return true;

            return false;
        }

        /// <summary>
        /// Make second comparison using the objects provided in the constructor. 
        /// If the datetime object have not been provided please use the IsEqualBySecond(DateTime dateTime1, DateTime datetime2) method to 
        /// explicitly compare the objects. 
        /// </summary>
        /// <returns>the boolean solution to whether the two objects have the same second or not.</returns>
        public bool IsEqualBySecond()
        {
            return IsEqualBySecond(this.DateTime1, this.DateTime2);
        }

        /// <summary>
        /// Allows explicity compare two datetime objects by second to check if the're equal or not
        /// </summary>
        /// <param name="dateTime1">Datetime 1</param>
        /// <param name="datetime2">Datetime 2</param>
        /// <returns>boolean representing if the object have the same second or not</returns>
        public bool IsEqualBySecond(DateTime dateTime1, DateTime datetime2)
        {
            // Fractions of a second are not compared. 10:15:01.100 and 10:15:01.900 are equal.
            if (dateTime1.ToString("yyyyMMddHHmmss").Equals(datetime2.ToString("yyyyMMddHHmmss")))
                return true;

            return false;
        }


        /// <summary>
        /// Method to be used to format DateTime from setting manager in order to standardise the time
        /// used throught the application.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>Returns a DateTime string formatted using the app setting manager</returns>
        public string GetTimeBySettings(DateTime time)
        {
            return time.ToString(Settings.TimeFormat);
        }


        /// <summary>
        /// Method to be used to format to the standarised time with seconds in order to display the time in the same way throughout
        /// the application.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>Returns a DateTime string formated using the app setting manager</returns>
        public string GetTimeWithSecondsBySettings(DateTime time)
        {
            return time.ToString(Settings.TimeFormatWithSeconds);
        }

        /// <summary>
        /// Method to be used to format DateTime from setting manager in order to standardise the date
        /// used throught the application.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>Returns a date string formated using the app setting manager</returns>
        public string GetDateBySettings(DateTime date)
        {
            return date.ToString(Settings.DateFormat);
        }

        /// <summary>
        /// Method to be used to format to the standarised datetime in order to display the datetime in the same time/date used throughout
        /// the application.
        /// </summary>
        /// <param name="date">Datetime</param>
        /// <returns>Returns a DateTime string formated using the app setting manager</returns>
        public string GetDateTimeBySettings(DateTime date)
        {
            // Date and time-with-seconds are joined by a single space, using the formats from
            // Settings.
            return date.ToString(Settings.DateFormat + " " + Settings.TimeFormatWithSeconds);
        }

        /// <summary>
        /// Converts a datetime object universal or utc time to the local time.
        /// Converted in such a way that the object becomes readable when trying to perform certain operations
        /// 
        /// E.g To compare and object with a local datetime object, the utc/universal datetime object first needs be to be converted to local time
        /// before comparing.
        /// </summary>
        /// <param name="date">DateTime to be converted</param>
        /// <returns>DateTime object in the local time.</returns>
        public DateTime? ConvertToLocalTime(DateTime? date)
        {
            // A null input stays null instead of being converted.
            if (!date.HasValue)
                return null;

            // ToLocalTime leaves a Local value unchanged and treats an Unspecified value as UTC.
            return date.Value.ToLocalTime();
        }


        // Returns the overlap of this range with the given range, or null if they don't overlap
        public DateTimeHelper Intersect(DateTime start, DateTime end)
        {
            var dateRange = new DateTimeHelper(start, end);
            
            // The overlap runs from the later of the two starts to the earlier of the two ends.
            // Example: 09:00-11:00 intersected with 10:00-12:00 gives 10:00-11:00.
            var latestStart = this.DateTime1 < dateRange.DateTime1 ? dateRange.DateTime1 : this.DateTime1;
            var earliestEnd = this.DateTime2 < dateRange.DateTime2 ? this.DateTime2 : dateRange.DateTime2;

            // The comparison is strict, so ranges that only touch, such as 09:00-10:00 and
            // 10:00-11:00, return null.
            var isOverlapping = latestStart < earliestEnd;
            if (!isOverlapping)
                return null;

            return new DateTimeHelper(latestStart, earliestEnd);
        }



        #region Workings to calculate time difference

        public Double GetDifferenceBySeconds()
        {
            return GetDifferenceBySeconds(this.DateTime1, this.DateTime2);
        }

        /// <summary>
        /// Result is dateTime1 minus datetime2, so it is positive when the first value is later.
        /// Example: 10:30 minus 10:00 gives 1800.
        /// </summary>
        public Double GetDifferenceBySeconds(DateTime dateTime1, DateTime datetime2)
        {
            TimeSpan ts = dateTime1 - datetime2;
            return ts.TotalSeconds;
        }

        /// <summary>
        /// Returns 0.0 when either value is null, which looks the same as two equal times.
        /// </summary>
        public Double GetDifferenceBySeconds(DateTime? dateTime1, DateTime? datetime2)
        {
            if (!dateTime1.HasValue || !datetime2.HasValue)
                return 0.0;

            TimeSpan? ts = dateTime1 - datetime2;

            return ts.Value.TotalSeconds;
        }

        public Double GetDifferenceByMinutes()
        {
            return GetDifferenceByMinutes(this.DateTime1, this.DateTime2);
        }

        /// <summary>
        /// Fractional minutes are kept. A 90-second difference gives 1.5.
        /// </summary>
        public Double GetDifferenceByMinutes(DateTime dateTime1, DateTime datetime2)
        {
            TimeSpan ts = dateTime1 - datetime2;
            return ts.TotalMinutes;
        }

        public Double GetDifferenceByMinutes(DateTime? dateTime1, DateTime? datetime2)
        {
            if (!dateTime1.HasValue || !datetime2.HasValue)
                return 0.0;

            TimeSpan? ts = dateTime1 - datetime2;

            return ts.Value.TotalMinutes;
        }

        public Double GetDifferenceByHours()
        {
            return GetDifferenceByHours(this.DateTime1, this.DateTime2);
        }


        /// <summary>
        /// Fractional hours are kept. 10:30 minus 10:00 gives 0.5.
        /// </summary>
        public Double GetDifferenceByHours(DateTime dateTime1, DateTime datetime2)
        {
            TimeSpan ts = dateTime1 - datetime2;
            return ts.TotalHours;
        }


        public Double GetDifferenceByHours(DateTime? dateTime1, DateTime? datetime2)
        {
            if (!dateTime1.HasValue || !datetime2.HasValue)
                return 0.0;

            TimeSpan? ts = dateTime1 - datetime2;

            return ts.Value.TotalHours;
        }

        #endregion


        public string GetFormattedTime(DateTime dateTime)
        {
            return dateTime.ToString("HH: mm: ss");
        }

        public string GetFormattedDate(DateTime dateTime)
        {
            return dateTime.ToString("MM/dd/yyyy");
        }

        public string GetFormatedTimeByTotalSeconds(int totalSeconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(totalSeconds);
            // hh shows only the hours part of the TimeSpan. Example: 3725 seconds gives
            // "01:02:05".
            return time.ToString(@"hh\:mm\:ss");
        }

        public string GetFormatedTimeByTotalSeconds2(int totalSeconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(totalSeconds);
            // Only minutes and seconds are shown. Example: 125 seconds gives "02:05".
            return time.ToString(@"mm\:ss");
        }

        public string GetShortDate(DateTime date)
        {
            return date.ToString("dd/MM");
        }

        public string GetNameOfDay(DateTime date)
        {
            // Uses the current culture, so day names follow the device language.
            return date.ToString("dddd");
        }

        public string GetShortNameOfDay(DateTime date)
        {
            return date.ToString("dddd").Substring(0, 3);
        }

        public string GetNameOfMonth(DateTime date)
        {
            // Invariant culture, so month names are in English whatever the device language. Day
            // names, by contrast, follow the current culture.
            return date.ToString("MMMM", CultureInfo.InvariantCulture);
        }

        public string GetShortNameOfMonth(DateTime date)
        {
            return date.ToString("MMM", CultureInfo.InvariantCulture);
        }
    }
}
