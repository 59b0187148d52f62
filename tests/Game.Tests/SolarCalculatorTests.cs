/*
 * Pins SolarCalculator's sunrise, sunset and highest-sun hours for fixed day-of-year and
 * coordinate inputs, along with its UTC offset and day-of-year date helpers; hours are compared to
 * one decimal place, and the polar checks to three.
 */
using SunSystem;
using Xunit;

namespace Game.Tests
{
    public class SolarCalculatorTests
    {
        [Fact]
        public void DaylightFollowsTheCityLatitudeAndSeason()
        {
            // Day 172 lies near the June solstice and day 355 near the December one. At 52.23 N
            // the summer day runs from 3.24 to 20.02, about 16.8 hours, while the winter day runs
            // from 7.71 to 15.41, about 7.7 hours.
            Assert.Equal(3.24, SolarCalculator.GetSunriseHour(172, 52.23, 21.01), 1);
            Assert.Equal(20.02, SolarCalculator.GetSunsetHour(172, 52.23, 21.01), 1);
            Assert.Equal(7.71, SolarCalculator.GetSunriseHour(355, 52.23, 21.01), 1);
            Assert.Equal(15.41, SolarCalculator.GetSunsetHour(355, 52.23, 21.01), 1);
            // At 33.87 S, day 172 falls in winter.
            Assert.Equal(6.90, SolarCalculator.GetSunsetHourUtc(172, -33.87, 151.2), 1);

            double noon = SolarCalculator.GetHighestSunPositionHourUtc(172, 69.65, 18.96);
            // At 69.65 N, day 172 has midnight sun: sunrise and sunset are 24 hours apart, and
            // sunset falls 12 hours after the highest sun. On day 355, in polar night, the two
            // coincide.
            Assert.Equal(24.0, SolarCalculator.GetSunsetHourUtc(172, 69.65, 18.96) - SolarCalculator.GetSunriseHourUtc(172, 69.65, 18.96), 3);
            Assert.Equal(noon, SolarCalculator.GetSunsetHourUtc(172, 69.65, 18.96) - 12.0, 3);
            Assert.Equal(0.0, SolarCalculator.GetSunsetHourUtc(355, 69.65, 18.96) - SolarCalculator.GetSunriseHourUtc(355, 69.65, 18.96), 3);

            // A longitude of -100 over 15 degrees per hour gives about -6.67, and the expected -6
            // means the fraction is dropped rather than rounded to -7.
            Assert.Equal(-6, SolarCalculator.GetOffsetUtc(-100.0));
            // Day 366 is accepted in a leap year and is its last day.
            Assert.Equal(new System.DateTime(2024, 12, 31), SolarCalculator.GetDateByDayOfYear(366, 2024));
        }
    }
}
