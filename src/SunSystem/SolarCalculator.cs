/*
 * Computes approximate sunrise, sunset and highest-sun hours for a day of the year at a given
 * latitude and longitude. The three UTC methods call one shared routine that differs only by the
 * sign factor x. The local-time wrappers add a whole-hour offset taken from longitude alone. The
 * year always comes from the system clock, so the same arguments can give slightly different hours
 * in different years.
 */
using System;
using UnityEngine;

namespace SunSystem
{
    public static class SolarCalculator
    {
        private const double SunHeightSunriseAndSunset = -0.833;
        private const double OneAngleInRadian = 0.017453292519943295;
        /// <summary>
        /// Equals 2π; l0 and m below are reduced modulo this value.
        /// </summary>
        private static readonly double FullCircleInRadians = ConvertToRadians(360);
        public static double RadiansToDegrees(double radians)
        {
            return 180.0 / Math.PI * radians;
        }
        public static double ConvertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }
// Локальные функции
        public static int GetOffsetUtc(double lon)
        {
            // The cast to int happens before the division, so both steps truncate toward zero: lon
            // 37.6 gives 37 / 15 = 2, and lon -100.5 gives -100 / 15 = -6. Offsets are whole hours
            // derived from longitude only.
            return (int)lon / 15;
        }
// Время восхода Солнца
        public static double GetSunriseHour(int dayOfYear, double lat, double lon)
        {
            // Local results are not wrapped, so adding the offset can give values below 0 or above
            // 24.
            return GetSunriseHourUtc(dayOfYear, lat, lon) + GetOffsetUtc(lon);
        }
// Время заката
        public static double GetSunsetHour(int dayOfYear, double lat, double lon)
        {
            return GetSunsetHourUtc(dayOfYear, lat, lon) + GetOffsetUtc(lon);
        }
// Время высшей точки солнца
        public static double GetHighestSunPositionHour(int dayOfYear, double lat, double lon)
        {
            return GetHighestSunPositionHourUtc(dayOfYear, lat, lon) + GetOffsetUtc(lon);
        }
// Функции, которые вычисляют время по Гринвичу
        public static double GetSunriseHourUtc(int dayOfYear, double lat, double lon)
        {
            // The shared routine subtracts x times the hour angle. With x = 1 sunrise comes before
            // noon, x = -1 adds the angle for sunset, and x = 0 drops it for the highest point.
            return GetHourDependingOnSunPos(dayOfYear, lat, lon, (float)1.0);
        }
        public static double GetSunsetHourUtc(int dayOfYear, double lat, double lon)
        {
            return GetHourDependingOnSunPos(dayOfYear, lat, lon, (float)-1.0);
        }
        public static double GetHighestSunPositionHourUtc(int dayOfYear, double lat, double lon)
        {
            return GetHourDependingOnSunPos(dayOfYear, lat, lon, (float)0.0);
        }
        private static double GetHourDependingOnSunPos(int dayOfYear, double lat, double lon, float x)
        {
            // The day of year is first mapped to a calendar date in the current year, and only its
            // month and day are used below.
            var year = DateTime.Now.Year;
            var dateByDayOfYear = GetDateByDayOfYear(dayOfYear, year);
            var month = dateByDayOfYear.Month;
            // year and month are ints, so each division inside the cast is integer division and is
            // done before the conversion to double.
            var t = ((double)(367 * year - 7 * (year + (month + 9) / 12) / 4
                              + 275 * (month) / 9
                              + dateByDayOfYear.Day - 730531.5)) / 36525;
            var l0 = (6.2400408      + 628.3019501 * t) % FullCircleInRadians;
            var e = 0.033423 * Math.Sin(l0) + 0.00034907 * Math.Sin(2 * l0);
// M или средний аномалии Солнца является средней позиции на орбите Солнца и увеличиться монотонно с периодом 360°
            var m = (4.8949504201433 + 628.331969753199 * t) % FullCircleInRadians;
// C является центр уравнения, однообразный вклад в аномалия круговых орбит Солнца
            var c = 0.0430398 * Math.Sin(2 * (m + e)) - 0.00092502 * Math.Sin(4 * (m + e)) - e;
            var l = Math.Asin( Math.Sin(0.409093 - 0.0002269 * t) * Math.Sin(m + e));
// использовать основные тригонометрические уравнения для расчета часового угла Солнца.
// Время = t0 ± H/15.
            var h = ( Math.Sin(OneAngleInRadian * SunHeightSunriseAndSunset) -
                      Math.Sin(OneAngleInRadian * lat) * Math.Sin(l)) /
                    ( Math.Cos(OneAngleInRadian * lat) * Math.Cos(l));
// контролируют изменения в диапазоне -1 <=h<=1
            if (h > 1)
                h = 1;
            else if (h < -1)
                h = -1;
            // The clamp above keeps Acos from returning NaN. At h = 1, H = 0, so sunrise, sunset
            // and noon coincide. At h = -1, H = π, which puts sunrise and sunset 24 hours apart.
            var  H = Math.Acos(h);
            // The radian result is turned into degrees and divided by 15 degrees per hour; for
            // example H = π/2 shifts the hour by 90 / 15 = 6 from noon.
            var t0 = ((Math.PI - (c + OneAngleInRadian * lon + 1 * x * H)) * RadiansToDegrees(1)) / 15.0;
            return t0;
        }
        
        public static DateTime GetDateByDayOfYear(int dayOfYear, int year = -1)
        {
            // year -1 means the current year. dayOfYear 1 gives 1 January; through AddDays, 0
            // falls back to 31 December of the previous year, and 366 in a non-leap year rolls
            // over to 1 January of the next.
            return new DateTime(year == -1 ? DateTime.Now.Year : year ,1,1).AddDays(dayOfYear - 1);
        }
    }
}
