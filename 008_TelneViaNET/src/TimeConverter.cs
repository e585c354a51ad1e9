/*
 * Converts between DateTime values and a count of seconds since 1970-01-01. It peels whole years,
 * months, days, hours and minutes off the count one step at a time, or adds them back up.
 * SecondsToDate calls the year, month, day, hour and minute steps in that order, and each step
 * returns the remainder for the next. The year and month found are kept in per-thread static
 * fields that SecondsInMonth and SecondsToDay read, so the steps cannot be reordered.
 * DateToSeconds sets the same fields before summing, so month lengths follow the date's year.
 */
using System;

namespace TelneVia
{
    public class TimeConverter
    {
        static int m_nMinute = 60;
        static int m_nHour = 3600;
        static int m_nDay = 86400;
        static int m_nLeapYear = 31622400;
        static int m_nYear = 31536000;

        /// <summary>
        /// ThreadStatic gives each thread its own copy, so conversions on different threads don't
        /// overwrite each other's year and month.
        /// </summary>
        [ThreadStatic]
        static int m_nResultYear;
        [ThreadStatic]
        static int m_nResultMonth;

        static DateTime m_dtTimeStart = new DateTime(1970, 1, 1, 0, 0, 0);

        public TimeConverter()
        {

        }

        /// <summary>
        /// Example: 2682000 seconds is less than 1970's 31536000, so the year is 1970 with 2682000
        /// left. January's 2678400 seconds leaves 3600, and February doesn't fit, so the month is
        /// 2. Under a day remains, so the day is 1, and one full hour leaves 0. The result is
        /// 1970-02-01 01:00:00 UTC, shifted to local time.
        /// </summary>
        public static DateTime SecondsToDate(int a_nSeconds)
        {
            // Zero or negative input returns the epoch itself, with Unspecified kind and no
            // conversion to local time.
            if (a_nSeconds <= 0)
                return m_dtTimeStart;

            int l_nRes = SecondsToYear(a_nSeconds);

            l_nRes = SecondsToMonth(l_nRes);
            int l_nDay;
            l_nRes = SecondsToDay(l_nRes, out l_nDay);
            int l_nHours;
            l_nRes = SecondsToHours(l_nRes, out l_nHours);
            int l_nMinuts;
            l_nRes = SecondsToMinuts(l_nRes, out l_nMinuts);

            // The parts are taken as UTC and then converted to the machine's local zone.
            return new DateTime(m_nResultYear, m_nResultMonth, l_nDay, l_nHours, l_nMinuts, l_nRes, DateTimeKind.Utc).ToLocalTime();
        }

        public static int DateToSeconds(DateTime a_dtDate)
        {
            // These must be set before MonthesToSeconds runs, since it gets month lengths through
            // SecondsInMonth. For example, with year 2024 set, February adds 29 days.
            m_nResultYear = a_dtDate.Year;
            m_nResultMonth = a_dtDate.Month;

            a_dtDate = a_dtDate.ToUniversalTime();

            return YearsToSeconds(a_dtDate.Year) + MonthesToSeconds(a_dtDate.Month) + DaysToSeconds(a_dtDate.Day) + 
                HoursToSeconds(a_dtDate.Hour) + MinutsToSeconds(a_dtDate.Minute) + a_dtDate.Second;
        }

        public static DateTime FromUniversalTime(DateTime a_dtDateUtc)
        {
            // Uses the UTC offset in effect at the current moment, not the one at the given date.
            return a_dtDateUtc.Add(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
        }

        
        private static int SecondsToYear(int a_nSeconds)
        {
            m_nResultYear = m_dtTimeStart.Year;
            int l_nRes = 0;
            while (true)
            {
                // The count is saved before subtracting, so when the subtraction goes negative
                // l_nRes holds the seconds left within the year just found.
                l_nRes = a_nSeconds;
                if (DateTime.IsLeapYear(m_nResultYear))
                    a_nSeconds -= m_nLeapYear;
                else
                    a_nSeconds -= m_nYear;

                if (a_nSeconds < 0)
                    break;

                m_nResultYear += 1;
            }

            return l_nRes;
        }

        private static int SecondsToMonth(int a_nSeconds)
        {
            m_nResultMonth = 0;
            int l_nRes = 0;
            for (int i = 1; i <= 12; ++i)
            {
                // The month is advanced before subtracting, so at the break it names the month
                // that holds the remainder. If the loop runs through all twelve months, it stops
                // at 12.
                m_nResultMonth += 1;
                l_nRes = a_nSeconds;
                a_nSeconds -= SecondsInMonth(i);
                if (a_nSeconds < 0)
                    break;
            }

            return l_nRes;
        }

        private static int SecondsToDay(int a_nSeconds, out int a_nDay)
        {
            a_nDay = 0;
            int l_nRes = 0;
            int l_nDaysInMonth = DateTime.DaysInMonth(m_nResultYear, m_nResultMonth);
            for (int i = 1; i <= l_nDaysInMonth; ++i)
            {
                // Days are 1-based: any remainder below 86400 gives day 1.
                a_nDay += 1;
                l_nRes = a_nSeconds;
                a_nSeconds -= m_nDay;
                if (a_nSeconds < 0)
                    break;
            }

            return l_nRes;
        }

        private static int SecondsToHours(int a_nSeconds, out int a_nHours)
        {
            a_nHours = 0;
            int l_nRes = 0;
            for (int i = 0; i < 24; ++i)
            {
                l_nRes = a_nSeconds;
                a_nSeconds -= m_nHour;
                if (a_nSeconds < 0)
                    break;

                // Hours are counted only after a full 3600 fits, so they are 0-based, and the loop
                // is capped at 24.
                a_nHours += 1;
            }
            return l_nRes;
        }

        private static int SecondsToMinuts(int a_nSeconds, out int a_nMinuts)
        {
            a_nMinuts = 0;
            int l_nRes = 0;
            for (int i = 0; i < 60; ++i)
            {
                l_nRes = a_nSeconds;
                a_nSeconds -= 60;
                if (a_nSeconds < 0)
                    break;

                a_nMinuts += 1;
            }
            return l_nRes;
        }

        private static int SecondsInMonth(int a_nMonth)
        {
            return DateTime.DaysInMonth(m_nResultYear, a_nMonth) * m_nDay;
        }

        private static int YearsToSeconds(int a_nYear)
        {
            // Years up to and including 1970 contribute 0 seconds.
            if (a_nYear <= m_dtTimeStart.Year)
                return 0;

            int l_nSecondsInYear = 0;
            for (int i = m_dtTimeStart.Year; i < a_nYear; ++i)
            {
                if (DateTime.IsLeapYear(i))
                    l_nSecondsInYear += m_nLeapYear;
                else
                    l_nSecondsInYear += m_nYear;
            }
            return l_nSecondsInYear;
        }

        private static int MonthesToSeconds(int a_nMonth)
        {
            if (a_nMonth <= 1)
                return 0;

            int l_nSeconds = 0;
            for (int i = 1; i < a_nMonth; ++i)
                l_nSeconds += SecondsInMonth(i);

            return l_nSeconds;
        }

        private static int DaysToSeconds(int a_nDay)
        {
            if (a_nDay <= 1)
                return 0;

            int l_nSeconds = 0;
            for (int i = 1; i < a_nDay; ++i)
                l_nSeconds += m_nDay;

            return l_nSeconds;
        }

        private static int HoursToSeconds(int a_nHour)
        {
            if (a_nHour < 1)
                return 0;

            int l_nSeconds = 0;
            for (int i = 0; i < a_nHour; ++i)
                l_nSeconds += m_nHour;

            return l_nSeconds;
        }

        private static int MinutsToSeconds(int a_nMinute)
        {
            if (a_nMinute < 1)
                return 0;

            int l_nSeconds = 0;
            for (int i = 0; i < a_nMinute; ++i)
                l_nSeconds += m_nMinute;

            return l_nSeconds;
        }
    }
}
