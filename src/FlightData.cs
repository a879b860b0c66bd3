/*
 * Holds the display-side models for recorded flight positions and per-flight log entries.
 * FlightPosition is an immutable set of latitude, longitude, relative altitude and ABS altitude.
 * FlightDataView flattens one numbered position and its timestamp into read-only properties, with
 * the time preformatted as text. FlightDialys wraps one take-off/landing pair, any part of which
 * may be null, and derives date, time, position and duration strings from the nullable *Org
 * values, using a placeholder text when a value is missing. Each FlightDialys gets a sequential ID
 * from a static counter, and its TotalFlightTime stays null until SetTotalFlightTime or its setter
 * assigns it.
 */
using System;

namespace FlightRecordViewer
{
    public class FlightPosition
    {
        public double Latitude { get; }
        public double Longitude { get; }
        public double Altitude { get; }
        public double ABSAltitude { get; }

        public FlightPosition(double latitude, double longitude, double altitude, double absAltitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Altitude = altitude;
            this.ABSAltitude = absAltitude;
        }
    }
    public class FlightDataView
    {
        public int Number { get; }
        public double Latitude { get; }
        public double Longitude { get; }
        public double Altitude { get; }
        public double ABSAltitude { get; }
        public string DateTime { get; }

        public FlightDataView(int number, FlightPosition position, DateTime datetime)
        {
            this.Number = number;
            this.Latitude = position.Latitude;
            this.Longitude = position.Longitude;
            this.Altitude = position.Altitude;
            this.ABSAltitude = position.ABSAltitude;
            // In this .NET custom format, "/" and ":" are the current culture's date and time
            // separators, so the text can differ between PCs; fff keeps milliseconds.
            this.DateTime = datetime.ToString("yyyy/MM/dd HH:mm:ss.fff");

        }
    }
    public class FlightDialys
    {
        /// <summary>
        /// Escaped colons make this a TimeSpan custom format; "hh" wraps at 24, so a 25-hour span
        /// prints as 01:00:00. The total flight time is therefore written with whole hours.
        /// </summary>
        static private readonly string FLIGHT_TIME_FORMAT = @"hh\:mm\:ss";
        /// <summary>
        /// FlightTime returns this when either the take-off time or the landing time is missing.
        /// </summary>
        static public readonly string NOT_FLIGHT_TIME = "不明";

        /// <summary>
        /// Shared by all instances and post-incremented in the constructor, so IDs run 0, 1, 2 and
        /// so on within the process.
        /// </summary>
        static long orgID = 0;

        /// <summary>
        /// Returns the take-off date, else the landing date when take-off is null, else null for an
        /// entry with neither time.
        /// </summary>
        public string? FlightDate
        {
            get
            {
                if(TakeOffTimeOrg == null)
                {
                    if(LandingTimeOrg == null)
                    {
                        return null;
                    }
                    else
                    {
                        return ((System.DateTime)LandingTimeOrg).ToString("yyyy/MM/dd");
                    }
                }
                else
                {
                    return ((System.DateTime)TakeOffTimeOrg).ToString("yyyy/MM/dd");
                }
            }
        }
        /// <summary>
        /// The choice between placeholder and coordinates depends only on whether the take-off time
        /// is set; invariant formatting keeps a decimal point in the coordinates.
        /// </summary>
        public string TakeOffPosition
        {
            get {
                if (TakeOffTimeOrg == null)
                {
                    return "記録なし";
                }
                else
                {
                    return FormattableString.Invariant($"緯度:{TakeOffPositionOrg.Latitude},経度:{TakeOffPositionOrg.Longitude}");
                }
            }
        }
        public string LandingPosition
        {
            get
            {
                if (LandingTimeOrg == null)
                {
                    return "記録なし";
                }
                else
                {
                    return FormattableString.Invariant($"緯度:{LandingPositionOrg.Latitude},経度:{LandingPositionOrg.Longitude}");
                }
            }
        }
        public string? TakeOffTime
        {
            get
            {
                if (TakeOffTimeOrg == null)
                {
                    return "記録なし";
                }
                else
                {
                    return ((System.DateTime)TakeOffTimeOrg).ToString("HH:mm:ss");
                }
            }
        }
        public System.DateTime? TakeOffTimeOrg { get; }
        public FlightPosition? TakeOffPositionOrg { get; }

        public string? LandingTime
        {
            get
            {
                if (LandingTimeOrg == null)
                {
                    return "記録なし";
                }
                else
                {
                    return ((System.DateTime)LandingTimeOrg).ToString("HH:mm:ss");
                }
            }
        }
        public System.DateTime? LandingTimeOrg { get; set; }
        public FlightPosition? LandingPositionOrg { get; set; }

        public string? FlightTime
        {
            get
            {
                return GetFlightTime();
            }
        }
        public string? TotalFlightTime { get; set; }

        public long ID { get; }

        public FlightDialys( DateTime? beginTime, DateTime? endTime, FlightPosition? takeOffPosition, FlightPosition? landingPosition)
        {
            this.TakeOffTimeOrg = beginTime;
            this.LandingTimeOrg = endTime;
            this.TakeOffPositionOrg = takeOffPosition;
            this.LandingPositionOrg = landingPosition;
            this.ID = orgID++;
        }
        
        private String? GetFlightTime()
        {
            string flightTime=NOT_FLIGHT_TIME;
            if(TakeOffTimeOrg != null&& LandingTimeOrg != null)
            {
                // Landing minus take-off; for example, 10:15:30 to 11:20:45 gives 01:05:15.
                flightTime = ((DateTime)LandingTimeOrg - (DateTime)TakeOffTimeOrg).ToString(FLIGHT_TIME_FORMAT);
            }
            return flightTime;
        }

        public void SetTotalFlightTime(TimeSpan time)
        {
            // The hours come from TotalHours, so they do not wrap: 25 h 3 min 7 s gives
            // (int)25.05… = 25, then "03:07", so the result is "25:03:07"; spans under ten hours
            // are zero-padded, so 2 h gives "02".
            this.TotalFlightTime = $"{(int)time.TotalHours:00}:{time.ToString(@"mm\:ss")}";
        }

    }
}
