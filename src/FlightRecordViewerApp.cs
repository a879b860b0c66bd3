/*
 * Parses text log lines into a FlightDataInfo with a three-step state machine: wait for a line
 * that parses as an integer, then for a timestamp line, then for a line starting with "[iso" that
 * carries coordinates and altitudes, and then return to waiting for a number. Lines that do not
 * fit the current step are skipped. Each accepted position becomes a numbered FlightData, and a
 * second state (ground or airborne), driven by whether the Altitude value is exactly zero, cuts
 * the track into FlightStatus entries. Any exception during parsing, such as a malformed number,
 * discards everything and makes AnalyseData return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlightRecordViewer
{
    class FlightRecordViewerApp
    {
        List<FlightData> flightDatas = new List<FlightData>();

        private enum ANALYSE_STATUS
        {
            SearchNumber,
            SearchDateTime,
            SearchPosition
        }
        private enum FLIGHT_STATUS
        {
            Landing,
            TakeOff
        }
        public FlightDataInfo? AnalyseData(List<string> list)
        {
            FlightDataInfo? ret = null;
            List<FlightData> flightDatas = new List<FlightData>();
            List<FlightStatus> flightStatusList = new List<FlightStatus>();


            int flightNumber = 0;
            // Sequence number given to each accepted position, starting at 1 and independent of
            // the integer parsed in the number step.
            int number=1;

            int year = 0;

            // Holds the last parsed timestamp; the position step is only reached after a timestamp
            // step, so the initial value is never stored.
            DateTime dateTime = System.DateTime.Now;

            FlightRecordViewerApp.ANALYSE_STATUS status = FlightRecordViewerApp.ANALYSE_STATUS.SearchNumber;
            FlightRecordViewerApp.FLIGHT_STATUS flightStatus = FlightRecordViewerApp.FLIGHT_STATUS.Landing;

            DateTime? takeOffDateTime = null;
            DateTime? landingDateTime = null;
            FlightPosition? takeOffPosition = null;
            FlightPosition? landingPosition = null;


            try
            {
                list.ForEach(
                    delegate (String stringData) {
                        switch (status)
                        {
                            default:
                                break;
                            case FlightRecordViewerApp.ANALYSE_STATUS.SearchNumber:
                                if (int.TryParse(stringData, out flightNumber))
                                {
                                    // 番号変換可能
                                    status = FlightRecordViewerApp.ANALYSE_STATUS.SearchDateTime;
                                }
                                break;
                            case FlightRecordViewerApp.ANALYSE_STATUS.SearchDateTime:
                                // Fixed-column timestamp: year at 0–3, month 5–6, day 8–9, hour
                                // 11–12, minute 14–15, second 17–18 and milliseconds 20–22; the
                                // separators at 4, 7, 10, 13, 16 and 19 are not checked. Only the
                                // year is tried softly; a bad later field or an out-of-range value
                                // throws and ends the whole parse with null.
                                if (stringData.Length >= 23 && int.TryParse(stringData.Substring(0,4), out year))
                                {
                                    // 日時変換
                                    dateTime = new System.DateTime(year,
                                        int.Parse(stringData.Substring(5,2)),
                                        int.Parse(stringData.Substring(8,2)),
                                        int.Parse(stringData.Substring(11,2)),
                                        int.Parse(stringData.Substring(14,2)),
                                        int.Parse(stringData.Substring(17,2)),
                                        int.Parse(stringData.Substring(20,3)));
                                    status = ANALYSE_STATUS.SearchPosition;
                                }
                                break;
                            case FlightRecordViewerApp.ANALYSE_STATUS.SearchPosition:
                                if (stringData.Length >= 4 && stringData.Substring(0, 4).CompareTo("[iso") == 0)
                                {
                                    // Each field is the text between its start marker and the next
                                    // terminator after it; a missing start marker yields an empty
                                    // string.
                                    string latitudeString = GetString(stringData, "[latitude: ", "]");
                                    string longitudeString = GetString(stringData, "[longitude: ", "]");
                                    string relAltitudeString = GetString(stringData, "[rel_alt: ", " abs_alt:");
                                    string absAltitudeString = GetString(stringData, "abs_alt: ", "]");
                                    // This single altitude value stands in for whichever of
                                    // relative or ABS altitude is absent, so both can end up
                                    // equal.
                                    string alternalAltitudeString = GetString(stringData, "altitude: ", "]");

                                    // The log writes a decimal point whatever the PC's locale.
                                    FlightPosition position = new FlightPosition(double.Parse(latitudeString, CultureInfo.InvariantCulture),
                                        double.Parse(longitudeString, CultureInfo.InvariantCulture),
                                        String.IsNullOrEmpty(relAltitudeString) ? double.Parse(alternalAltitudeString, CultureInfo.InvariantCulture) : double.Parse(relAltitudeString, CultureInfo.InvariantCulture),
                                        String.IsNullOrEmpty(absAltitudeString) ? double.Parse(alternalAltitudeString, CultureInfo.InvariantCulture) : double.Parse(absAltitudeString, CultureInfo.InvariantCulture));

                                    if (flightDatas.Count == 0)
                                    {
                                        // Initial state comes from the first point: a log starting
                                        // airborne opens a flight whose take-off was not recorded.
                                        flightStatus = (position.Altitude == 0) ? FLIGHT_STATUS.Landing : FLIGHT_STATUS.TakeOff;
                                    }

                                    switch (flightStatus)
                                    {
                                        case FlightRecordViewerApp.FLIGHT_STATUS.Landing:
                                            // Leaving the ground: the first nonzero altitude marks
                                            // the take-off time and position.
                                            if ( position.Altitude != 0)
                                            {
                                                takeOffDateTime = dateTime;
                                                takeOffPosition = position;
                                                flightStatus = FLIGHT_STATUS.TakeOff;
                                            }
                                            break;
                                        case FlightRecordViewerApp.FLIGHT_STATUS.TakeOff:
                                            if (position.Altitude == 0)
                                            {
                                                landingDateTime = dateTime;
                                                landingPosition = position;

                                                // Flight closed on the first zero altitude; a log
                                                // starting airborne gives an entry with a null
                                                // take-off (記録なし).
                                                flightStatusList.Add(new FlightStatus(takeOffDateTime, landingDateTime, takeOffPosition, landingPosition));

                                                // Reset so the next flight starts empty; because
                                                // landingDateTime is cleared here, it is always null
                                                // after the loop.
                                                takeOffDateTime = null;
                                                landingDateTime  = null;
                                                takeOffPosition = null;
                                                landingPosition = null;
                                                flightStatus = FLIGHT_STATUS.Landing;
                                            }
                                            break;
                                    }
                                    flightDatas.Add(new FlightData(number, position, dateTime));

                                    number++;

                                    status = FlightRecordViewerApp.ANALYSE_STATUS.SearchNumber;
                                }
                                break;
                        }
                    }
                );

            // Adds a flight still airborne at the end of the log, with a null landing. A log that
            // starts airborne and never reaches zero altitude has no recorded take-off either, so
            // it gets no entry.
            if (takeOffDateTime != null || landingDateTime != null)
            {
                flightStatusList.Add(new FlightStatus(takeOffDateTime, landingDateTime, takeOffPosition, landingPosition));
            }
            // Also reached for an empty list, giving a FlightDataInfo with no points and no
            // flights.
            ret = new FlightDataInfo(flightDatas, flightStatusList);
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the text between the first findWord and the next terminalWord after it; for
        /// example, "[latitude: 35.5]" with "[latitude: " and "]" gives index 0, term "35.5]",
        /// keyIndex 4 and result "35.5". keyIndex is measured within term, so it serves directly as
        /// the length. It returns empty when findWord is absent; if terminalWord is absent,
        /// keyIndex is -1 and Substring throws.
        /// </summary>
        private string GetString(String target, String findWord, String terminalWord)
        {
            string ret = string.Empty;

            int index = target.IndexOf(findWord);
            if ( index == -1)
            {
                return ret;
            }

            var term = target.Substring(index + findWord.Length);
            int keyIndex = term.IndexOf(terminalWord);

            ret = target.Substring(index + findWord.Length, keyIndex);
            return ret;
        }

    }
}
