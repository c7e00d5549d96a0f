/*
 * Static helpers that convert raw activity values into the user's units and display strings, map
 * dates to seasons, and supply fixed colors. Unit conversions start from meters, seconds, m/s,
 * s/m, kg and meters of elevation. Methods come in families: X_ToUnits converts by the unit enum,
 * X_ToString formats an already converted number, and X_ToUnits_ToString chains the two. Every
 * unit test compares against Euro only, so any other enum value gets US units. The season methods
 * share one northern-hemisphere table and shift by two seasons for the southern hemisphere.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using Humanizer;
using System;
using System.Drawing;
using Color = System.Drawing.Color;

namespace BravoLia.Commons.ViewModels.Utilities
{
    public static class Converters
    {
        const string SPEEDUNITS_EURO = "Km/h";
        const string SPEEDUNITS_US = "mph";

        const string PACEUNITS_EURO = "min/Km";
        const string PACEUNITS_US = "min/mi";

        const string DISTANCEUNITS_EURO = "Km";
        const string DISTANCEUNITS_US = "mi";

        public const string CLIMBUNITS_EURO = "m";
        public const string CLIMBUNITS_US = "ft";

        public const int SEASON_SPRING = 0;
        public const int SEASON_SUMMER = 1;
        public const int SEASON_AUTUMN = 2;
        public const int SEASON_WINTER = 3;

        /// <summary>
        /// Null, zero and negative cadence all give "-"; any positive value is returned as its
        /// digits.
        /// </summary>
        public static string Cadence_ToString(int? cadence)
        {
            if (cadence != null && cadence > 0)
            {
                return cadence.ToString();
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// Encodes the date as month plus day/100. Days never exceed 31, so the fraction stays
        /// below 0.32 and cannot reach the next month. Example: May 5 gives 5.05, which falls
        /// between the winter and spring bounds, so it is spring (0); in the southern hemisphere it
        /// becomes (0 + 2) % 4 = 2, autumn.
        /// </summary>
        public static int Date_ToSeason(DateTimeOffset date, bool ofSouthernHemisphere)
        {
            int hemisphereConst = ofSouthernHemisphere ? 2 : 0;
            // Adding 2 modulo 4 swaps spring with autumn and summer with winter: northern winter 3
            // becomes (3 + 2) % 4 = 1, summer.
            Func<int, int> toHemisphereSeason = (northern) => (northern + hemisphereConst) % 4;
            // Date must be in the next structure:
            // Spring - March 21 to June 20
            // Summer - June 21 to September 21
            // Autumn - September 22 until December 20
            // Winter - December 21 to March 19

            var numericDate = (float)date.Month + ((float)date.Day / 100.0f); // Month.dayinmonth
            // Winter wraps the year end, so it is tested first with two bounds; the remaining
            // checks then need only ascending upper bounds.
            if (numericDate < 3.20 || numericDate >= 12.21)
            {
                return toHemisphereSeason(SEASON_WINTER); // Winter
            }
            else if (numericDate < 6.21)
            {
                return toHemisphereSeason(SEASON_SPRING); //Spring
            }
            else
            {
                if (numericDate < 9.22)
                {
                    return toHemisphereSeason(SEASON_SUMMER); //Summer
                }
                else
                {
                    return toHemisphereSeason(SEASON_AUTUMN); // Autumn
                }
            }
        }

        /// <summary>
        /// Shifts the season for the hemisphere, then picks the northern start date in the same
        /// year. Example: summer (1) in the southern hemisphere becomes 3, so the result is
        /// December 21 of year. Seasons outside 0 to 3 are reduced by % 4, and a negative result
        /// falls to the default September date.
        /// </summary>
        public static DateTime Date_ToSeasonBeginDate(int season, int year, bool ofSouthernHemisphere)
        {
            int hemisphereConst = ofSouthernHemisphere ? 2 : 0;
            Func<int, int> toHemisphereSeason = (northern) => (northern + hemisphereConst) % 4;
            var realSeason = toHemisphereSeason(season);
            switch (realSeason)
            {
                case 3:
                    return new DateTime(year, 12, 21);
                case 0:
                    return new DateTime(year, 3, 20);
                case 1:
                    return new DateTime(year, 6, 21);
                default:
                    return new DateTime(year, 9, 22);
            }

        }

        /// <summary>
        /// Uses the same shift as Date_ToSeasonBeginDate; only winter (case 3) ends in year + 1,
        /// because it crosses the new year.
        /// </summary>
        public static DateTime Date_ToSeasonEndDate(int season, int year, bool ofSouthernHemisphere)
        {
            int hemisphereConst = ofSouthernHemisphere ? 2 : 0;
            Func<int, int> toHemisphereSeason = (northern) => (northern + hemisphereConst) % 4;
            var realSeason = toHemisphereSeason(season);
            switch (realSeason)
            {
                case 3:
                    return new DateTime(year + 1, 3, 19);
                case 0:
                    return new DateTime(year, 6, 20);
                case 1:
                    return new DateTime(year, 9, 21);
                default:
                    return new DateTime(year, 12, 20);
            }

        }

        /// <summary>
        /// Adding 0.5 before the truncating int cast rounds halves up: 59.6 s becomes 60 and
        /// formats as "0:01:00".
        /// </summary>
        public static string Time_ToString(double totalSeconds)
        {
            totalSeconds = totalSeconds + 0.5; //round to next second
            return Time_ToString(new TimeSpan(0, 0, (int)totalSeconds));
        }

        /// <summary>
        /// Shows hours:minutes once the time reaches an hour, otherwise minutes:seconds, both as
        /// two digits: 3725 s gives "01:02", and 125 s gives "02:05".
        /// </summary>
        public static string Time_ToString_Short(double totalSeconds)
        {
            totalSeconds = totalSeconds + 0.5; //round to next second
            TimeSpan time = new TimeSpan(0, 0, (int)totalSeconds);
            if (time.Hours > 0)
            {
                return string.Format("{0,2:00}:{1,2:00}", time.Hours, time.Minutes);
            }
            else
            {
                return string.Format("{0,2:00}:{1,2:00}", time.Minutes, time.Seconds);
            }
        }

        /// <summary>
        /// TimeSpan.Hours is only the hour component, so days are dropped: 90000 s (1 day 1 hour)
        /// prints as "1:00:00".
        /// </summary>
        public static string Time_ToString(TimeSpan timeSpan)
        {
            return "" + string.Format("{0,1:0}:{1,2:00}:{2,2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Meters in one display step: 1000 for a kilometer and 1609.344 for a statute mile.
        /// </summary>
        public static double Unit_ToStepSize(UnitType.UnitsTypeEnum Units)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return 1000; // 1Km
            }
            else
            {
                return 1609.344; //1 mile
            }
        }

        public static string Unit_ToClimbString(UnitType.UnitsTypeEnum Units)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return CLIMBUNITS_EURO;
            }
            else
            {
                return CLIMBUNITS_US;
            }
        }

        public static string Unit_ToSpeedString(UnitType.UnitsTypeEnum Units)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return SPEEDUNITS_EURO;
            }
            else
            {
                return SPEEDUNITS_US;
            }
        }

        public static string Unit_ToPaceString(UnitType.UnitsTypeEnum Units)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return PACEUNITS_EURO;
            }
            else
            {
                return PACEUNITS_US;
            }
        }

        public static string Unit_ToDistanceString(UnitType.UnitsTypeEnum Units)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return DISTANCEUNITS_EURO;
            }
            else
            {
                return DISTANCEUNITS_US;
            }
        }

        /// <summary>
        /// Distance arrives in meters: 5000 m gives 5 Km, or 5000 × 0.000621371 = 3.106855 mi.
        /// </summary>
        public static double Distance_ToUnits(UnitType.UnitsTypeEnum Units, double distance)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return distance / 1000.0; //Km
            }
            else
            {
                return distance * 0.000621371; //Miles
            }
        }

        public static string Distance_ToUnits_ToString(UnitType.UnitsTypeEnum Units, double distance)
        {
            distance = Distance_ToUnits(Units, distance);
            return Distance_ToString(distance);
        }

        /// <summary>
        /// Uses fewer decimals as the value grows: 3.1 gives "3.10", 42.195 gives "42.2", and 123.4
        /// gives "123". NaN passes none of the three tests and returns "". The decimal separator
        /// follows the current culture.
        /// </summary>
        public static string Distance_ToString(double distance)
        {
            string distanceString = "";
            if (distance < 10) { distanceString = string.Format("{0:0.00}", distance); }
            if (distance >= 10 && distance < 100) { distanceString = string.Format("{0:0.0}", distance); }
            if (distance >= 100) { distanceString = string.Format("{0:0}", distance); }
            return distanceString;
        }

        /// <summary>
        /// Unlike Distance_ToUnits, keeps meters for Euro and gives yards for US: 100 m becomes
        /// 109.361 yd.
        /// </summary>
        public static double Meter_ToUnits(UnitType.UnitsTypeEnum Units, double distance)
        {
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return distance / 1.0; //Meter
            }
            else
            {
                return distance * 1.09361; //Yards
            }
        }

        /// <summary>
        /// Divides by the same factor that Distance_ToUnits multiplies by, so a round trip returns
        /// the original meters up to floating-point rounding.
        /// </summary>
        public static double Distance_FromUnits(UnitType.UnitsTypeEnum Units, double distance)
        {
            //returns meters
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return distance * 1000; //Km
            }
            else
            {
                return distance / 0.000621371; //Miles
            }
        }

        /// <summary>
        /// Null passes through as null; US units multiply meters by 3.28084 to give feet.
        /// </summary>
        public static double? Elevation_ToUnits(UnitType.UnitsTypeEnum Units, double? elevation)
        {
            if (elevation != null)
            {
                if (Units == UnitType.UnitsTypeEnum.Euro)
                {
                    return elevation.Value * 1; //m.
                }
                else
                {
                    return elevation.Value * 3.28084; // ft.
                }

            }
            return null;
        }

        /// <summary>
        /// The int cast truncates: 100 m in US units is 328.084 ft and prints as "328". A null
        /// elevation gives an empty string.
        /// </summary>
        public static string Elevation_ToUnits_ToString(UnitType.UnitsTypeEnum units, double? elevation)
        {
            if (elevation != null)
            {
                elevation = Converters.Elevation_ToUnits(units, elevation);
                return ((int)elevation.Value).ToString();
            }
            return "";
        }

        /// <summary>
        /// Input is in m/s: 3.0 m/s gives 10.8 Km/h, or 3.0 × 2.2369 = 6.7107 mph.
        /// </summary>
        public static double Speed_ToUnits(UnitType.UnitsTypeEnum Units, double speed)
        {
            //speed in m/s
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return speed * 3.6; //Km/h
            }
            else
            {
                return speed * 2.2369; //mile/h
            }
        }

        public static string Speed_ToUnits_ToString(UnitType.UnitsTypeEnum units, double speed)
        {
            speed = Speed_ToUnits(units, speed);
            return Speed_ToString(speed);
        }

        public static string Speed_ToString(double speed)
        {
            return string.Format("{0:0.00}", speed);
        }

        /// <summary>
        /// Uses the same factors as Speed_ToUnits, dividing instead of multiplying, so values
        /// round-trip.
        /// </summary>
        public static double Speed_FromUnits(UnitType.UnitsTypeEnum Units, double speed)
        {
            //returns speed in m/s
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return speed / 3.6; //Km/h
            }
            else
            {
                return speed / 2.2369; //mile/h
            }
        }

        /// <summary>
        /// Pace arrives in seconds per meter and is scaled to seconds per display unit: 0.3 s/m
        /// gives 300 s/Km.
        /// </summary>
        public static double Pace_ToUnits(UnitType.UnitsTypeEnum Units, double pace)
        {
            //pace in sg/m
            if (Units == UnitType.UnitsTypeEnum.Euro)
            {
                return pace * 1000; //sg/Km
            }
            else
            {
                return pace * 1609.3440; //sg/mile
            }
        }

        public static string Pace_ToUnits_ToString(UnitType.UnitsTypeEnum units, double pace)
        {
            pace = Pace_ToUnits(units, pace);
            return Pace_ToString(pace);
        }

        /// <summary>
        /// Truncates to whole seconds before formatting: 300 gives "5:00", and 750 gives "12:30".
        /// Both minute branches print seconds with two digits because the format is "00".
        /// </summary>
        public static string Pace_ToString(double pace)
        {
            string paceString = "";
            // Minutes and seconds are formatted below; the total minutes decide the ">30" marker.
            var timeOfPace = new TimeSpan(0, 0, 0, (int)pace);
            if (timeOfPace.Minutes < 12) { paceString = string.Format("{0,1:0}:{1,2:00}", timeOfPace.Minutes, timeOfPace.Seconds); }
            if (timeOfPace.Minutes >= 12 && timeOfPace.Minutes < 30) { paceString = string.Format("{0,1:0}:{1,1:00}", timeOfPace.Minutes, timeOfPace.Seconds); }
            // Checked last, so it overrides the earlier branches. It needs TotalMinutes because
            // Minutes wraps each hour: 3660 s has Minutes 1 but TotalMinutes 61.
            if (timeOfPace.TotalMinutes >= 30) { paceString = ">30"; }
            return paceString;
        }

        /// <summary>
        /// A null weight returns 0; US input is pounds divided by 2.20462262185, so 154.3 lb gives
        /// about 70 Kg.
        /// </summary>
        public static double Weight_FromUnit(UnitTypeWeight.UnitWeightTypeEnum UnitsWeight, float? weight)
        {
            if (weight == null) return 0;
            //Returns in Kg
            if (UnitsWeight == UnitTypeWeight.UnitWeightTypeEnum.Euro)
            {
                return weight.Value; // Kg
            }
            else
            {
                return weight.Value / 2.20462262185; // LB
            }
        }

        /// <summary>
        /// The reverse of Weight_FromUnit; a null weight also yields 0 rather than null.
        /// </summary>
        public static double Weight_ToUnits(UnitTypeWeight.UnitWeightTypeEnum UnitsWeight, double? weight)
        {
            if (weight == null) return 0;
            if (UnitsWeight == UnitTypeWeight.UnitWeightTypeEnum.Euro)
            {
                return (double)weight.Value; // Kg
            }
            else
            {
                return (double)weight.Value * 2.20462262185; // LB
            }
        }


        public static string Weight_ToWeightString(UnitTypeWeight.UnitWeightTypeEnum Weight)
        {
            if (Weight == UnitTypeWeight.UnitWeightTypeEnum.Euro)
            {
                return "Kg";
            }
            else
            {
                return "lb";
            }
        }

        /// <summary>
        /// Ignores both ids and returns the same private-use icon character for every activity.
        /// </summary>
        public static string Activity_ToIconString(short fitnessActivityTypeId, short? FitnessEquipmentTypeId)
        {
            return "\ue805"; //Root icon
        }

        /// <summary>
        /// Segment type 0 is green, 1 is orange, 2 is red, and 3 and 4 are grey; null and any other
        /// value are purple.
        /// </summary>
        public static Color WorkoutSegment_ToColor(int? type)
        {
            if (type != null)
            {
                switch (type.Value)
                {
                    case 0: // Hook
                        return ColorGreenPrinovo;
                    case 1: // RangeSpeed
                        return ColorOrangePrinovo;
                    case 2: //RangeRepetition
                        return ColorRedPrinovo;
                    case 3: //RangeDistance
                    case 4: //RangeTime
                        return ColorGrey;
                    default:
                        return ColorPurple;
                }
            }
            return ColorPurple;
        }

        /// <summary>
        /// Each color property builds a new Color on every read; the three-argument Color.FromArgb
        /// sets alpha to 255.
        /// </summary>
        public static Color ColorYellowPrinovo { get { return Color.FromArgb(255, 216, 0); } }
        /// <summary>
        /// Same yellow as ColorYellowPrinovo, packed as 0xRRGGBB with zero alpha.
        /// </summary>
        public static int GetArgbColorYellowPrinovo() { return 0x00ffd800; }

        public static Color ColorGreenPrinovo { get { return Color.FromArgb(59, 128, 114); } }
        public static Color ColorOrangePrinovo { get { return Color.FromArgb(255, 153, 1); } }
        public static Color ColorRedPrinovo { get { return Color.FromArgb(227, 30, 6); } }
        public static Color ColorGrey { get { return Color.FromArgb(100, 100, 100); } }

        public static Color ColorPurple { get { return Color.FromArgb(128, 0, 128); } }
    }
}
