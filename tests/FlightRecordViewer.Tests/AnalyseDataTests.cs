/*
 * Tests FlightRecordViewerApp.AnalyseData on fixed subtitle lines, checking the parsed positions,
 * the detected flights, the value ranges and the display rows built from them. Analyse wraps the
 * call and fails the test on a null result, and Dialys turns each flight status into a
 * FlightDialys row. Most tests share TwoFiles, which holds two files read back to back, each
 * restarting its record number at 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace FlightRecordViewer.Tests
{
    /// <summary>
    /// MainWindow.load_button_Click と同じ順で、AnalyseData の結果から一覧の行を作って確かめる
    /// </summary>
    public class AnalyseDataTests
    {
        // 2つの字幕ファイルを名前順に続けて読んだ行(1つ目のレコードの中に関係ない行がある)
        static readonly List<string> TwoFiles = new List<string>
        {
            "1",
            "2024-05-01 10:00:04.000",
            "[iso : 100] [latitude: 35.1000] [longitude: 139.2000] [rel_alt: 0.000 abs_alt: 50.000]",
            "",
            "2",
            "<font size=\"28\">FrameCnt: 2, DiffTime: 1000ms",
            "2024-05-01 10:00:05.000",
            "[iso : 100] [latitude: 35.1001] [longitude: 139.2001] [rel_alt: 3.500 abs_alt: 53.500]",
            "",
            // 2つ目のファイル
            "1",
            "2024-05-01 10:12:35.000",
            "[iso : 100] [latitude: 35.1003] [longitude: 139.2003] [rel_alt: 0.000 abs_alt: 50.000]",
            "",
            "2",
            "2024-05-01 10:13:00.000",
            "[iso : 100] [latitude: 35.1004] [longitude: 139.1999] [rel_alt: 12.000 abs_alt: 62.000]",
        };

        static FlightDataInfo Analyse(List<string> lines)
        {
            var info = new FlightRecordViewerApp().AnalyseData(lines);
            Assert.NotNull(info);
            // The null-forgiving operator is sound here because Assert.NotNull has already thrown
            // if the result was null.
            return info!;
        }

        static List<FlightDialys> Dialys(FlightDataInfo info)
        {
            // Takeoff time, landing time, takeoff position and landing position are passed in that
            // order, one row per flight status.
            return info.FlightStatuses.Select(data => new FlightDialys(data.TakeOffDateTime, data.LandingDateTime, data.TakeOffPosition, data.LandingPosition)).ToList();
        }

        [Fact]
        public void 読込_全位置に通し番号と飛行と範囲が入る()
        {
            var info = Analyse(TwoFiles);

            // Numbers run 1 to 4 across both files even though each file restarts at "1". The
            // FrameCnt line inside the first record does not add or drop a position.
            Assert.Equal(new[] { 1, 2, 3, 4 }, info.FlightDatas.Select(d => d.Number));
            Assert.Equal(new[] { 35.1000, 35.1001, 35.1003, 35.1004 }, info.FlightDatas.Select(d => d.Position.Latitude));

            Assert.Equal(2, info.FlightStatuses.Count);
            var first = info.FlightStatuses[0];
            // Takeoff is expected at the first airborne record (rel_alt 3.5 at 10:00:05), not at
            // the ground record before it (10:00:04).
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 5), first.TakeOffDateTime);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 12, 35), first.LandingDateTime);
            Assert.Equal(139.2001, first.TakeOffPosition!.Longitude);
            Assert.Equal(35.1003, first.LandingPosition!.Latitude);
            var open = info.FlightStatuses[1];
            Assert.Equal(new DateTime(2024, 5, 1, 10, 13, 0), open.TakeOffDateTime);
            // The last record is still at rel_alt 12, so the second flight stays open with no
            // landing time.
            Assert.Null(open.LandingDateTime);

            Assert.Equal(35.1000, info.minPosition.Latitude);
            Assert.Equal(35.1004, info.maxPosition.Latitude);
            // The minimum longitude 139.1999 comes from the last record, while the minimum
            // latitude comes from the first, so each bound is taken per field.
            Assert.Equal(139.1999, info.minPosition.Longitude);
            Assert.Equal(139.2003, info.maxPosition.Longitude);
            Assert.Equal(50.0, info.minPosition.ABSAltitude);
            Assert.Equal(62.0, info.maxPosition.ABSAltitude);
            // 50.0 equals the abs_alt of the ground records.
            Assert.Equal(50.0, info.BaseABSAltitude);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 4), info.BeginDateTime);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 13, 0), info.EndDateTime);
        }

        [Fact]
        public void 飛行記録_着陸済みと記録途中の行()
        {
            var rows = Dialys(Analyse(TwoFiles));

            Assert.Equal("2024/05/01", rows[0].FlightDate);
            Assert.Equal("緯度:35.1001,経度:139.2001", rows[0].TakeOffPosition);
            Assert.Equal("緯度:35.1003,経度:139.2003", rows[0].LandingPosition);
            Assert.Equal("10:00:05", rows[0].TakeOffTime);
            Assert.Equal("10:12:35", rows[0].LandingTime);
            // 10:12:35 minus 10:00:05 gives 12 minutes 30 seconds.
            Assert.Equal("00:12:30", rows[0].FlightTime);

            Assert.Equal("10:13:00", rows[1].TakeOffTime);
            Assert.Equal("記録なし", rows[1].LandingPosition);
            Assert.Equal("記録なし", rows[1].LandingTime);
            Assert.Equal(FlightDialys.NOT_FLIGHT_TIME, rows[1].FlightTime);
        }

        [Fact]
        public void 位置情報_日時はミリ秒まで()
        {
            var data = Analyse(TwoFiles).FlightDatas[1];
            var row = new FlightDataView(data.Number, data.Position, data.DateTime);

            // The time is formatted down to milliseconds.
            Assert.Equal("2024/05/01 10:00:05.000", row.DateTime);
        }

        [Fact]
        public void 空中から始まる記録は離陸が記録なしで日付は着陸日()
        {
            var info = Analyse(new List<string>
            {
                "1",
                "2024-05-01 23:59:30.000",
                "[iso : 100] [latitude: 35.1] [longitude: 139.2] [altitude: 20.0]",
                "2",
                "2024-05-02 00:00:30.000",
                "[iso : 100] [latitude: 35.1] [longitude: 139.2] [altitude: 0]",
            });

            // A plain altitude field, with no rel_alt or abs_alt, is expected to land in
            // ABSAltitude.
            Assert.Equal(20.0, info.FlightDatas[0].Position.ABSAltitude);
            var row = Assert.Single(Dialys(info));
            Assert.Equal("記録なし", row.TakeOffPosition);
            Assert.Equal("記録なし", row.TakeOffTime);
            Assert.Equal("00:00:30", row.LandingTime);
            // With no takeoff time, the flight date falls back to the landing day, which is past
            // midnight.
            Assert.Equal("2024/05/02", row.FlightDate);
        }

        [Fact]
        public void 閉じない括弧はnullを返す()
        {
            var info = new FlightRecordViewerApp().AnalyseData(new List<string>
            {
                "1",
                "2024-05-01 10:00:00.000",
                "[iso : 100] [latitude: 35.1] [longitude: 139.2] [altitude: 20.0",
            });

            // One bracket left unclosed makes the whole analysis return null, not just skip that
            // line.
            Assert.Null(info);
        }
    }
}
