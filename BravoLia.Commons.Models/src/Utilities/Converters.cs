/*
 * Converts workout measurements from base units into the user's units and formats them as strings.
 * Distances in meters, speeds in meters per second, paces in seconds per meter and elevations in
 * meters become kilometres, miles, feet and similar units. Each _ToUnits_ToString method passes a
 * conversion into the matching formatter, and the _FromUnits methods invert the conversions. It
 * also maps dates to seasons by fixed calendar dates for either hemisphere, formats times and
 * cadence, and maps workout segment types to colours. The class is static and keeps no state.
 */
using BravoLia.Commons.Models.TypeLists;
using System;
using System.Drawing;
using static BravoLia.Commons.Models.TypeLists.UnitType;
using static BravoLia.Commons.Models.TypeLists.UnitTypeWeight;

namespace BravoLia.Commons.Models.Utilities
{
    public static class Converters
    {
        private const string SPEEDUNITS_EURO = "Km/h"; 
        private const string SPEEDUNITS_US = "mph";        
        private const string PACEUNITS_EURO = "min/Km"; 
        private const string PACEUNITS_US = "min/mi";  
        private const string DISTANCEUNITS_EURO = "Km"; 
        private const string DISTANCEUNITS_US = "mi";
        public const string CLIMBUNITS_EURO = "m";
        public const string CLIMBUNITS_US = "ft";


        //Seasons
        public const int SEASON_SPRING = 0;
        /// <summary>
        /// Season numbers run in calendar order from spring. Adding 2 modulo 4 therefore swaps
        /// spring with autumn and summer with winter, which gives the southern hemisphere season.
        /// </summary>
        public const int SEASON_SUMMER = 1;
        public const int SEASON_AUTUMN = 2;
        public const int SEASON_WINTER = 3;

        #region Cadence functions
        public static string Cadence_ToString(int? cadence)
        {
            // Null, zero and negative cadences all show as "-".
            if (cadence != null && cadence > 0)
            {
                return cadence.ToString();
            }
            else
            {
                return "-";
            }
        }
        #endregion

        #region Seasons
        public static int Date_ToSeason(DateTimeOffset date,bool ofSouthernHemisphere)
        {
            var hemisphereConst = 0;
            if (ofSouthernHemisphere) 
            {
                hemisphereConst = 2;
            }

            // For example, a northern SEASON_SUMMER (1) in the south becomes (1 + 2) % 4 = 3,
            // which is SEASON_WINTER.
            Func<int, int> GetSeason = northern =>
            {
                return (northern + hemisphereConst) % 4;
            };

            // Encodes the date as month plus day/100, so 4 July gives 7.04. Because day/100 never
            // reaches 1, the value orders dates within a year. The thresholds below stand for 20
            // March, 21 June, 22 September and 21 December.
            float dateFloat = (date.Month + ((float)date.Day / 100));

            // Winter wraps across the year end, so it is tested first at both ends. The later
            // branches then need only an upper bound.
            if (dateFloat < 3.20 || dateFloat >= 12.21)
            {
                return GetSeason(SEASON_WINTER);
            }
            else if (dateFloat < 6.21)
            {
                return GetSeason(SEASON_SPRING);
            }
            else if (dateFloat < 9.22)
            {
                return GetSeason(SEASON_SUMMER);
            }
            else
            {
                return GetSeason(SEASON_AUTUMN);
            }
        }

        public static DateTime Date_ToSeasonBeginDate(int season, int year,bool ofSouthernHemisphere)
        {
            var hemisphereConst = 0;
            if (ofSouthernHemisphere)
            {
                hemisphereConst = 2;
            }

            Func<int, int> GetSeason = northern =>
            {
                return (northern + hemisphereConst) % 4;
            };

            // The requested season is shifted for the hemisphere first, so the dates returned are
            // the calendar dates of the matching northern season. For example, southern
            // SEASON_SUMMER maps to SEASON_WINTER and begins on 21 December of the given year.
            var actualSeason = GetSeason( season);

            switch (actualSeason)
            {
                case SEASON_WINTER: return new DateTime(year, 12, 21);
                case SEASON_SPRING: return new DateTime(year, 3, 20);
                case SEASON_SUMMER: return new DateTime(year, 6, 21);
                // Any other value, including SEASON_AUTUMN, lands here.
                default: return new DateTime(year, 9, 22);
            }
        }

        public static DateTime Date_ToSeasonEndDate(int season, int year, bool ofSouthernHemisphere)
        {
            var hemisphereConst = 0;
            if (ofSouthernHemisphere)
            {
                hemisphereConst = 2;
            }

            Func<int, int> GetSeason = northern =>
            {
                return (northern + hemisphereConst) % 4;
            };

            var actualSeason = GetSeason(season);

            switch (actualSeason)
            {
                // Winter ends in the following calendar year, so a winter that begins on 21
                // December of year ends on 19 March of year + 1.
                case SEASON_WINTER: return new DateTime(year + 1, 3, 19);
                case SEASON_SPRING: return new DateTime(year, 6, 20);
                case SEASON_SUMMER: return new DateTime(year, 9, 21);
                default: return new DateTime(year, 12, 20);
            }
        }
        #endregion

        #region Time functions
        public static string Time_ToString(double totalSeconds)
        {
            // Adding 0.5 before the int cast rounds non-negative seconds to the nearest whole
            // second. For example, 59.6 gives 60 and "0:01:00".
            totalSeconds = totalSeconds + 0.5;
            return Time_ToString(new TimeSpan(0, 0, (int)totalSeconds));
        }

        public static string Time_ToString_Short(double totalSeconds)
        {
            totalSeconds = totalSeconds + 0.5;
            
            int iSeconds = (int)totalSeconds;
            TimeSpan ts = new TimeSpan(0, 0, iSeconds);
            // Shows hours and minutes once the span reaches an hour, and minutes and seconds
            // otherwise. For example, 3725.4 s gives "01:02" and 125 s gives "02:05".
            if (ts.Hours > 0)
                return string.Format("{0,2:00}:{1,2:00}", ts.Hours, ts.Minutes);
            else
                return string.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);
        }

        public static string Time_ToString(TimeSpan timeSpan)
        {
            string m = "";
            // Uses the span's Hours component and pads minutes and seconds to two digits. For
            // example, 1 h 2 min 5 s gives "1:02:05".
            m = m + string.Format("{0,1:0}:{1,2:00}:{2,2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            return m;
        }
        #endregion

        #region Unit functions

        /// <summary>
        /// Returns the number of meters in one display unit, either a kilometre or an international
        /// mile.
        /// </summary>
        public static double Unit_ToStepSize(UnitsTypeEnum Units)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return 1000;
            }
            else
            {
                return 1609.344;
            }
        }

        public static string Unit_ToClimbString(UnitsTypeEnum Units)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return CLIMBUNITS_EURO;
            }
            else
            {
                return CLIMBUNITS_US;
            }
        }
        public static string Unit_ToSpeedString(UnitsTypeEnum Units)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return SPEEDUNITS_EURO;
            }
            else
            {

                return SPEEDUNITS_US;
            }
        }

        public static string Unit_ToPaceString(UnitsTypeEnum Units)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return PACEUNITS_EURO;
            }
            else
            {
                return PACEUNITS_US;
            }
        }

        public static string Unit_ToDistanceString(UnitsTypeEnum Units)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return DISTANCEUNITS_EURO;
            }
            else
            {
                return DISTANCEUNITS_US;
            }

        }

        #endregion

        #region Distance functions

        /// <summary>
        /// Takes meters and returns kilometres or miles. For example, 5000 m gives 5 or about
        /// 3.107.
        /// </summary>
        public static double Distance_ToUnits(UnitsTypeEnum Units, double distance)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return distance /1000;
            }
            else
            {
                return distance * 0.000621371;
            }
        }

        public static string Distance_ToUnits_ToString(UnitsTypeEnum Units, double distance)
        {
            distance = Distance_ToUnits(Units, distance);

            return Distance_ToString(distance);
        }

        /// <summary>
        /// Precision drops as the value grows: two decimals below 10 ("5.23"), one decimal from 10
        /// to under 100 ("12.3"), none from 100 ("142"). A NaN matches no branch and returns an
        /// empty string. Formatting uses the current culture's decimal separator.
        /// </summary>
        public static string Distance_ToString(double distance)
        {
            string m = "";
            if (distance < 10.0d)
            {
                m = string.Format("{0:0.00}", distance);
            }
            if (distance >= 10.0d && distance < 100.0d)
            {
                m = string.Format("{0:0.0}", distance);
            }
            if (distance >= 100.0d)
            {
                m = string.Format("{0:0}", distance);
            }

            return m;
        }

        /// <summary>
        /// Converts meters to meters or to yards.
        /// </summary>
        public static double Meter_ToUnits(UnitsTypeEnum Units, double distance)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return distance / 1;
            }
            else
            {
                return distance * 1.09361;
            }
        }

        /// <summary>
        /// Inverts Distance_ToUnits, turning kilometres or miles back into meters.
        /// </summary>
        public static double Distance_FromUnits(UnitsTypeEnum Units, double distance)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return distance* 1000;
            }
            else
            {
                return distance / 0.000621371;
            }
        }

        /// <summary>
        /// Meters stay as they are for European units and become feet otherwise. Null passes
        /// through as null.
        /// </summary>
        public static double? Elevation_ToUnits(UnitsTypeEnum Units, double? elevation)
        {
            if (elevation != null)
            {
                if (Units == UnitsTypeEnum.UNIT_EUROPE)
                {
                    return elevation;
                }
                else
                {
                    return elevation * 3.28084;
                }
            }
            return null;
        }

        public static string Elevation_ToUnits_ToString(UnitsTypeEnum units, double? elevation)
        {
            if (elevation != null)
            {
                elevation = Elevation_ToUnits(units, elevation);
                // The int cast drops the fractional part. For example, 100.9 m in US units is
                // about 331.04 ft and shows "331".
                return ((int)elevation).ToString();
            }
            return "";
        }
        #endregion  

        #region Speed functions

        //speed m/s -> km/h
        public static double Speed_ToUnits(UnitsTypeEnum Units, double speed)
        {
            // Takes meters per second. For example, 2.5 m/s gives 9 km/h or about 5.59 mph.
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return speed * 3.6;
            }
            else
            {
                return speed * 2.2369;
            }
        }

        public static string Speed_ToUnits_ToString(UnitsTypeEnum units, double speed)
        {
            speed = Speed_ToUnits(units, speed);
            return Speed_ToString(speed);
        }

        public static string Speed_ToString(double speed)
        {
            // Always shows two decimals, so 9 gives "9.00".
            return string.Format("{0:0.00}", speed);
        }

        /// <summary>
        /// Inverts Speed_ToUnits, returning meters per second.
        /// </summary>
        public static double Speed_FromUnits(UnitsTypeEnum Units, double speed)
        {
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return speed / 3.6;
            }
            else
            {
                return speed / 2.2369;
            }
        }


        #endregion

        #region pace functions

        //pace s/m -> s/Km
        public static double Pace_ToUnits(UnitsTypeEnum Units, double pace)
        {
            // Takes seconds per meter and returns seconds per kilometre or per mile. For example,
            // 0.33 s/m gives 330 s/km.
            if (Units == UnitsTypeEnum.UNIT_EUROPE)
            {
                return pace * 1000;
            }
            else
            {
                return pace * 1609.344;
            }
        }
        public static string Pace_ToUnits_ToString(UnitsTypeEnum units, double pace)
        {
            pace = Pace_ToUnits(units, pace);
            return Pace_ToString(pace);
        }

        public static string Pace_ToString(double pace)
        {
            string m = "";
            // Minutes and seconds are formatted below; the total minutes decide the ">30" marker.
            TimeSpan ts = new TimeSpan(0, 0, 0, (int)pace);
            if (ts.Minutes < 12)
            {
                m = string.Format("{0,1:0}:{1,2:00}", ts.Minutes, ts.Seconds);
            }

            if (ts.Minutes >= 12 && ts.Minutes < 30)
            {
                m = string.Format("{0,1:0}:{1,1:00}", ts.Minutes, ts.Seconds);
            }

            // Checked last so that it overrides both formats above. It reads TotalMinutes, so
            // paces of an hour or more still show ">30" even though their Minutes component wraps.
            if (ts.TotalMinutes >= 30)
            {
                m = ">30";
            }

            return m;
        }

        #endregion

        #region User

        /// <summary>
        /// Converts a weight in the user's unit to kilograms. Null gives 0.
        /// </summary>
        public static double Weight_FromUnit(UnitWeightTypeEnum UnitsWeight, float? weight)
        {
            if (weight==null)
            {
                return 0;
            }

            if (UnitsWeight==UnitWeightTypeEnum.UNITS_KG)
            {
               return ((float)weight); 
            }
            else
            {
               
                return ((float)weight) / 2.20462262185;
            }
        }

        /// <summary>
        /// Converts kilograms to the user's unit, kilograms or pounds. Null gives 0, and 70 kg
        /// gives about 154.32 lb.
        /// </summary>
        public static double Weight_ToUnits(UnitWeightTypeEnum UnitsWeight, double? weight)
        {
            if (weight==null)
            {
                return 0;
            } 
            
            if (UnitsWeight == UnitWeightTypeEnum.UNITS_KG)
            {
                return ((double)weight);
            }

            return ((double)weight) * 2.20462262185;
            
        }

        public static string Weight_ToWeightString(UnitWeightTypeEnum Weight)
        {
            if (Weight==UnitWeightTypeEnum.UNITS_KG)
            {
                return "Kg";
            }
            return "lb";
        }
        #endregion

        #region Activity

        public static string Activity_ToIconString(short fitnessActivityTypeId, short? FitnessEquipmentTypeId)
        {
            return "\uE805";
        }

        public static Color WorkoutSegment_ToColor(int? type)
        {
            // A null type and any value outside 0 to 4 both give purple, and types 3 and 4 share
            // grey.
            if (type.HasValue)
            {
                switch (type)
                {
                    case 0://EASY
                        return ColorGreenPrinovo;
                    case 1://INTERVAL
                        return ColorOrangePrinovo;
                    case 2://REST
                        return ColorRedPrinovo;
                    case 3://WARMUP
                    case 4://COOLDOWN
                        return ColorGrey;
                    default:
                        return ColorPurple;
                }
            }
            else
            {
                return ColorPurple;
            }
        }

        #endregion

        /// <summary>
        /// Each read builds a new opaque Color, since FromArgb with three arguments sets alpha to
        /// 255.
        /// </summary>
        public static Color ColorYellowPrinovo
        {
            get
            {
                
                return Color.FromArgb(255, 216, 0);
            }
        }

        /// <summary>
        /// Same RGB as ColorYellowPrinovo as a 24-bit integer with no alpha byte.
        /// </summary>
        public static int GetArgbColorYellowPrinovo()
        {
            return 0xFFD800;
        }
        public static Color ColorGreenPrinovo
        {
            get
            {
                return Color.FromArgb(59, 128, 114);
            }
        }

        public static Color ColorOrangePrinovo
        {
            get
            {
                return Color.FromArgb(255, 153, 1);
            }
        }

        public static Color ColorRedPrinovo
        {
            get
            {
                return Color.FromArgb(227, 30, 6);
            }
        }

        public static Color ColorGrey
        {
            get
            {
                return Color.FromArgb(100, 100, 100);
            }
        }

                public static Color ColorPurple
        {
            get
            {
                return Color.FromArgb(128, 0, 128);
            }
        }
    }
}
