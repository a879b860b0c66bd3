/*
 * Defines the parsed-data models and the summary built from one parsed log. TimeRange, FlightData
 * and FlightStatus are plain immutable holders: a nullable begin/end pair, a numbered position
 * with its time, and a take-off/landing pair whose times and positions may be null. FlightDataInfo
 * walks the point list once to compute the latitude/longitude bounding box, the ABS altitude
 * range, a base ABS altitude and the first and last timestamps, and builds two thinned copies of
 * the track. It keeps the given lists themselves rather than copying them.
 */
using System;
using System.Collections.Generic;

namespace FlightRecordViewer
{
    public class TimeRange
    {
        public DateTime? beginTime { get; }
        public DateTime? endTime { get; }
        public TimeRange(DateTime? beginTime, DateTime? endTime)
        {
            this.beginTime = beginTime;
            this.endTime =  endTime;
        }
    }
    public class FlightData
    {
        public int Number { get;}
        public FlightPosition Position { get; } 
        public DateTime DateTime { get; }
        public FlightData(int number, FlightPosition position, DateTime datetime)
        {
            this.Number = number;
            this.Position = position;
            this.DateTime = datetime;
        }
    }

    public class FlightStatus
    {
        public DateTime? TakeOffDateTime { get; }
        public DateTime? LandingDateTime { get; }
        public FlightPosition? TakeOffPosition { get; }
        public FlightPosition? LandingPosition { get; }

        public FlightStatus(DateTime? takeOff, DateTime? landing, FlightPosition? takeOffPosition, FlightPosition? landingPosition)
        {
            this.TakeOffDateTime = takeOff;
            this.LandingDateTime = landing;
            this.TakeOffPosition = takeOffPosition;
            this.LandingPosition = landingPosition;
        }
    }

    public class FlightDataInfo
    {
        /// <summary>
        /// These are bounding-box corners: latitude, longitude and ABS altitude hold the minimum
        /// (or maximum) values, while relative Altitude is always 0.
        /// </summary>
        public FlightPosition minPosition { get; }
        public FlightPosition maxPosition { get; }

        /// <summary>
        /// ABS altitude minus relative altitude of the first point; for example, ABS 120.5 with
        /// relative 20.5 gives 100. It is 0 when the list is empty.
        /// </summary>
        public double BaseABSAltitude { get; }

        /// <summary>
        /// Taken from the first and last elements in list order, not the earliest and latest times;
        /// both are the construction time when the list is empty.
        /// </summary>
        public DateTime BeginDateTime { get; }
        public DateTime EndDateTime { get; }

        public List<FlightData> NoAltitudeFlightDatas { get; } = new List<FlightData>();
        public List<FlightData> AltitudeFlightDatas { get; } = new List<FlightData>();
        public List<FlightData> FlightDatas { get; }

        public List<FlightStatus> FlightStatuses { get; }
        public FlightDataInfo(List<FlightData> list, List<FlightStatus> flightStatuses)
        {
            double minLatitude = 0;
            double maxLatitude = 0;
            double minLongitude = 0;
            double maxLongitude = 0;
            double minABSAltitude = 0;
            double maxABSAltitude = 0;
            double baseABSAltitude = 0;
            bool firstData = true;
            DateTime beginDateTime = System.DateTime.Now;
            DateTime endDateTime = System.DateTime.Now;

            // Starting at (0,0) keeps the first point unless it lies exactly at latitude 0,
            // longitude 0, in which case it is dropped.
            FlightPosition prevNoAltitudePosition = new FlightPosition(0,0,0,0);
            FlightPosition prevAltitudePosition = new FlightPosition(0, 0, double.NaN, 0);
            list.ForEach((FlightData flightData) =>
            {
                // The first point seeds every minimum and maximum, so a track lying wholly away
                // from zero is not pulled toward the zero initial values.
                if (firstData)
                {
                    minLatitude = flightData.Position.Latitude;
                    maxLatitude = flightData.Position.Latitude;
                    minLongitude = flightData.Position.Longitude;
                    maxLongitude = flightData.Position.Longitude;

                    minABSAltitude = flightData.Position.ABSAltitude;
                    maxABSAltitude = flightData.Position.ABSAltitude;
                    baseABSAltitude = flightData.Position.ABSAltitude - flightData.Position.Altitude;

                    beginDateTime = flightData.DateTime;
                    firstData = false;
                }
                minLatitude = minLatitude > flightData.Position.Latitude ? flightData.Position.Latitude : minLatitude;
                maxLatitude = maxLatitude < flightData.Position.Latitude ? flightData.Position.Latitude : maxLatitude;

                minLongitude = minLongitude > flightData.Position.Longitude ? flightData.Position.Longitude : minLongitude;
                maxLongitude = maxLongitude < flightData.Position.Longitude ? flightData.Position.Longitude : maxLongitude;

                minABSAltitude = minABSAltitude > flightData.Position.ABSAltitude ? flightData.Position.ABSAltitude : minABSAltitude;
                maxABSAltitude = maxABSAltitude < flightData.Position.ABSAltitude ? flightData.Position.ABSAltitude : maxABSAltitude;

                endDateTime = flightData.DateTime;

                // Keeps only the first of a run of points at identical coordinates; the kept
                // FlightData shares the original Position object.
                if (prevNoAltitudePosition.Longitude != flightData.Position.Longitude ||
                    prevNoAltitudePosition.Latitude != flightData.Position.Latitude)
                {
                    NoAltitudeFlightDatas.Add(new FlightData(flightData.Number, flightData.Position, flightData.DateTime));
                    prevNoAltitudePosition = flightData.Position;
                }
                // Keeps a point only when relative altitude changed; the NaN start keeps the first
                // point whatever its altitude.
                if(prevAltitudePosition.Altitude != flightData.Position.Altitude)
                {
                    AltitudeFlightDatas.Add(new FlightData(flightData.Number, flightData.Position, flightData.DateTime));
                    prevAltitudePosition = flightData.Position;
                }
            }
            );

            this.minPosition = new FlightPosition(minLatitude, minLongitude,0,minABSAltitude);
            this.maxPosition = new FlightPosition(maxLatitude, maxLongitude,0, maxABSAltitude);
            this.BaseABSAltitude = baseABSAltitude;

            this.BeginDateTime = beginDateTime;
            this.EndDateTime = endDateTime;

            // Stored by reference, so later changes to the caller's list show through here.
            this.FlightDatas = list;
            this.FlightStatuses = flightStatuses;
        }
    }
}
