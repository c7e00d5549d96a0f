/*
 * Represents one sample of a recorded activity: time, optional coordinates, distance covered,
 * calories, steps and a point type. It also holds the geometry and calorie helpers used on such
 * samples. Point type codes map to names through a lazily built static dictionary. DistanceFrom
 * measures a flat-earth distance to a previous sample. BurnedCalories picks either a heart-rate
 * formula or a per-activity rate.
 */
using MvvmCross.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravoLia.Commons.Models
{

    public class FitnessActivityPoint
    {

        /// <summary>
        /// Built on the first read of Types and reused afterwards.
        /// </summary>
        private static Dictionary<int, string> _types;
        public const int POINTTYPE_START = 1;
        public const int POINTTYPE_GPS = 0;
        public const int POINTTYPE_END = 2;
        public const int POINTTYPE_PAUSE = 3;
        public const int POINTTYPE_RESUME = 4;
        public const int POINTTYPE_MANUAL = 5;


        public double ActivityTimestamp { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Altitude { get; set; }
        public double DistanceCovered { get; set; }
        public double CaloriesBurned { get; set; }
        public int StepCount { get; set; }
        public int PointType { get; set; }
        public static Dictionary<int, string> Types {

            get{
                if (_types == null)
                {

                    _types = new Dictionary<int, string>();
                    
                    
                    
                    _types.Add(POINTTYPE_START,"start");
                    _types.Add(POINTTYPE_END,"end");
                    _types.Add(POINTTYPE_GPS,"gps");
                    _types.Add(POINTTYPE_PAUSE,"pause");
                    _types.Add(POINTTYPE_RESUME,"resume");
                    _types.Add(POINTTYPE_MANUAL, "manual");
                }
                return _types;
            }
        }

        public static KeyValuePair<int,string> GetPointTypeByKey(int id)
        {
           
            // A known id returns its pair; any other id returns the first entry the dictionary
            // enumerates instead of throwing.
            if (Types.ContainsKey(id)){
            return Types.Where(a => a.Key == id).FirstOrDefault();
                 }
            else
                return Types.ElementAt(0);
        }

        public static KeyValuePair<int, string> GetPointTypeByValue(string value)
        {
            
            // Uses the same fallback as GetPointTypeByKey, but matches on the name; the comparison
            // is case-sensitive, so "GPS" does not match "gps".
            if (Types.ContainsValue(value)) { 
            return Types.Where(a => a.Value == value).FirstOrDefault();
            }
             else 
              return  Types.ElementAt(0);
            
        }

        public double DistanceFrom(FitnessActivityPoint previous)
        {
            if (previous != null)
            {

                // Equirectangular approximation: the longitude difference is scaled by the cosine
                // of the mean latitude, combined with the latitude difference by Pythagoras, and
                // multiplied by the earth radius R in meters. Example: same longitude with
                // latitudes 0.001 degrees apart gives y = 1.745e-5 rad, about 111 m. Both points
                // need Latitude and Longitude, because casting a null double? throws.
                var φ1 = DegreesToRadians((double)Longitude);
                var φ2 = DegreesToRadians((double)Latitude);

                var Δλ = DegreesToRadians((double)previous.Longitude);
                var Δψ = DegreesToRadians((double)previous.Latitude);


                var R = 6371e3;
                var x = ((Δλ - φ1) * Math.Cos((φ2 + Δψ) / 2));
                var y = (Δψ - φ2);
                var d = Math.Sqrt(x * x + y * y) * R;

                return d;
            }
            // A null previous point adds no distance.
            return 0d;

        }

        private double DegreesToRadians(double degrees)
        {
            return (Math.PI * degrees) / 180;
        }

        public static double BurnedCalories(double distance, double seconds, double? userWeight, int ActivityType, bool isMale, double Age, double? HR)
        {
            // The heart-rate formula is used only when age, weight and HR are all present and
            // nonzero; otherwise the per-activity rate applies.
            if (Age != 0 && userWeight != null && userWeight != 0 && HR != null && HR != 0)
                return burnedCaloriesHR(seconds, (double)userWeight, isMale, Age, (double)HR);
            else return burnedCalories(distance, seconds, userWeight, ActivityType);

        }


        private static double burnedCalories(double distance, double seconds, double? userWeight, int ActivityType)
        {
            double caloriesPerMinutePerKG = 0;
            switch (ActivityType) { 
                case 0:
                    caloriesPerMinutePerKG = 0.18f;
                    break;
                case 3:
                    caloriesPerMinutePerKG = 0.08f;
                    break;
                case 1:
                    caloriesPerMinutePerKG = 0.1f;
                    break;
                case 6:
                    caloriesPerMinutePerKG = 0.1f;
                    break;
                case 4:
                    caloriesPerMinutePerKG = 0.16f;
                    break;
                case 8:
                    caloriesPerMinutePerKG = 0.12f;
                    break;
                case 24:
                    caloriesPerMinutePerKG = 0.14f;
                    break;
                default:
                    caloriesPerMinutePerKG = 0.1f;
                    break;
                
             }


            // A missing or zero weight is treated as 70 kg.
            userWeight = (userWeight == 0 || userWeight == null )? 70 : userWeight;

            // Example: type 0, 70 kg and 1800 seconds give 70 * 1800 / 60 * 0.18, about 378.
            return (((double)userWeight * seconds / 60 * caloriesPerMinutePerKG));
        }

        private static double burnedCaloriesHR(double seconds, double W, bool isMale, double A, double HR)
        {
            //Male
            //C = [(-55.0969 + 0.6309 x HR + 0.1988 x W + 0.2017 x A)/4.184] x 60 x T

            //Female
            //C = [(-20.4022 + 0.4472 x HR - 0.1263 x W + 0.074 x A)/4.184] x 60 x T

            //C = kilocalories burned
            //T = exercise duration time (h)
			//HR = heart rate (beats/min)
			//W = body weight (kg)
			//A = age (years)

            var T = (seconds / 60 / 60);

            // Example, male, HR 150, W 70, A 30, 1800 s: (-55.0969 + 94.635 + 13.916 + 6.051) /
            // 4.184 * 60 * 0.5 is about 426.7. Results are not clamped, so low heart rates can
            // give negative values.
            if (isMale)
                return ((-55.0969 + 0.6309 * HR + 0.1988 * W + 0.2017 * A) / 4.184) * 60 * T;
            else
                return ((-20.4022 + 0.4472 * HR - 0.1263 * W + 0.074 * A) / 4.184) * 60* T;
        }

    }
}
