/*
 * Reads flight logs from one or more subtitle files, passes their lines to the app for analysis,
 * and shows the result as a route drawing, an altitude-over-time graph and two list views of
 * position samples and flight rows. The analysis result in _flightDataInfo and the two observable
 * collections are shared by every handler, and both draw methods return early until a load
 * succeeds. Flight rows can be deleted or merged in place, after which running totals are
 * recomputed. Selecting rows marks their time spans on the altitude graph. Size changes and view
 * switches rebuild the canvases from scratch.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;

namespace FlightRecordViewer
{
    /// <summary>
    /// メインウィンドウ.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turns the raw lines read by the load button into a FlightDataInfo.
        /// </summary>
        FlightRecordViewerApp _app = new FlightRecordViewerApp();

        /// <summary>
        /// These are bound once in OnLoaded as list sources, so they are cleared and refilled
        /// rather than replaced; a new instance would not reach the views.
        /// </summary>
        ObservableCollection<FlightDataView> _flightDatas = new ObservableCollection<FlightDataView>();
        ObservableCollection<FlightDialys> _flightDialyDatas = new ObservableCollection<FlightDialys>();
        /// <summary>
        /// Stays null until a load succeeds, and every draw method returns early while it is null.
        /// </summary>
        FlightDataInfo? _flightDataInfo;

        /// <summary>
        /// Shared brushes used for strokes, fills and label text on both canvases.
        /// </summary>
        Brush redPen = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        Brush blackPen = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        Brush bluePen = new SolidColorBrush(Color.FromRgb(32, 32, 255));
        Brush whitePen = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        Brush grayPen = new SolidColorBrush(Color.FromRgb(128, 128, 128));
        Brush yellowPen = new SolidColorBrush(Color.FromRgb(255, 255, 0));

        /// <summary>
        /// Holds the time spans of the currently selected flight rows. It is rebuilt on each
        /// selection change and drawn as yellow bands by DrawAltitudeArea.
        /// </summary>
        List<TimeRange> _selectTime = new List<TimeRange>();

        public MainWindow()
        {
            InitializeComponent();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // SelectedIndexだけ初期化時に表示しないので,初期化時に１番最初を選択しておく
            viewselect_comboBox.SelectedIndex = 0;

            // ListBoxのソース(データソース)に適応(ループで回す必要はない. 列の数はソースに合わせて自動で増える)
            positionListView.ItemsSource = _flightDatas;
            flightDialyView.ItemsSource = _flightDialyDatas;

        }
        private void load_button_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();

            fileDialog.Filter = "字幕ファイル (*.srt)|*.srt|全てのファイル (*.*)|*.*";
            // Several files may be picked, and they are read as one sequence of lines.
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog() == true)
            {
                List<string> contents = new List<string>();   // Flightrecorderの動画と同じ名前に/1,/2,/3…と番号をつけた字幕ファイルをマルチファイルセレクトしたものが入る
                // Files are sorted by name, ignoring case and with numbers by value (2 before 10), so
                // the numbered parts of one recording are read in sequence and form one continuous log.
                fileDialog.FileNames.OrderBy(s => s, StringComparer.Create(CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.NumericOrdering))
                .ToList()
                .ForEach(file =>
                {
                    // Each file is read line by line as UTF-8 and its lines are appended to
                    // contents, so the app sees all selected parts as one text.
                    using (var sr = new StreamReader(file, Encoding.GetEncoding("UTF-8")))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            contents.Add(line);
                        }
                    }
                });

                // 得られた情報をグラフ展開(アプリの処理を呼び出して、データを得る)
                var flightDataInfo = _app.AnalyseData(contents);
                // 読めない行があった(null)か位置情報が1つもない時は、表示中のデータを残す
                if (flightDataInfo == null || flightDataInfo.FlightDatas.Count == 0)
                {
                    MessageBox.Show("飛行データを読み込めませんでした", "読込エラー", MessageBoxButton.OK);
                    return;
                }
                // Only a successful result replaces the current data; both lists are rebuilt from
                // it below.
                _flightDataInfo = flightDataInfo;

                // Cleared and refilled in place because positionListView is bound to this
                // instance.
                _flightDatas.Clear();
                _flightDataInfo.FlightDatas.ForEach(data =>
                {
                    _flightDatas.Add(new FlightDataView(data.Number, data.Position, data.DateTime));
                });

                _flightDialyDatas.Clear();
                _flightDataInfo.FlightStatuses.ForEach(data =>
                {
                    _flightDialyDatas.Add(new FlightDialys(data.TakeOffDateTime, data.LandingDateTime, data.TakeOffPosition, data.LandingPosition));
                });

                // Totals are computed first, then both graphs are redrawn; DrawFlightRoute does
                // nothing while the route view is hidden.
                PutTotalFlightTime();

                DrawAltitudeArea();
                DrawFlightRoute();
                
            }
        }

        //サイズ変更があった時
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both graphs take their sizes from the canvases' current ActualWidth or ActualHeight,
            // so they are rebuilt on every resize.
            DrawAltitudeArea();
            DrawFlightRoute();
        }

        //グラフ表示切替
        private void OnSelected(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;
            switch (comboBox.SelectedIndex)
            {
                case 0:  //飛行経路
                    flightrouteCanvas.Visibility = Visibility.Visible;
                    flightDialyView.Visibility = Visibility.Hidden;
                    positionListView.Visibility = Visibility.Hidden;
                    // The route is redrawn when shown because DrawFlightRoute skips its work while
                    // the canvas is hidden, so a load or resize in another view would otherwise
                    // leave it out of date.
                    DrawFlightRoute();
                    break;
                case 1:  //飛行記録
                    flightrouteCanvas.Visibility = Visibility.Hidden;
                    flightDialyView.Visibility = Visibility.Visible;
                    positionListView.Visibility = Visibility.Hidden;
                    break;
                case 2:  //位置情報
                    flightrouteCanvas.Visibility = Visibility.Hidden;
                    flightDialyView.Visibility = Visibility.Hidden;
                    positionListView.Visibility = Visibility.Visible;
                    break;
            }
        }

        //リストビューアイテムダブルクリック処理
        private void OnListViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBlock block = e.OriginalSource as TextBlock;


            //半角カンマで分割する
            if (block != null && block.Text != null && block.Text.StartsWith("緯度"))
            {
                // The cell text is split on ':' and ','. Parts 1 and 3 are used as the two
                // numbers, so the text is taken to look like "緯度:x,経度:y".
                var position = block.Text.Split(new char[] { ':', ',' });
                // The two parts become the q query of a Google Maps URL; with UseShellExecute the
                // shell opens the URL in the default browser.
                string url = $"https://www.google.co.jp/maps?q={position[1]},{position[3]}&z=20&t=h";

                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true,
                };
                Process.Start(psi);
            }
        }

        //リストビューキーアップ
        private void OnKeyUpListView(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Only the Delete key acts, and the rows removed are those selected in the list
                // that raised the event.
                case Key.Delete: // Deleteキー
                    var checkListView = sender as ListView;
                    DeleteFlightData(checkListView);
                    break;
            }
        }

        //フライト対象リストボックスの選択時処理
        private void OnSelectionChangedListView(object sender, SelectionChangedEventArgs e)
        {
            // The items are cast to FlightDialys below, and the cast throws for any other item
            // type.
            IList listViewItems = (sender as ListView).SelectedItems;

            _selectTime.Clear();
            for (int i = 0; i < listViewItems.Count; i++)
            {
                //定義したクラスにキャストして代入する
                FlightDialys dialyData = (FlightDialys)listViewItems[i];

                // A row with neither time known adds no band. A row with one known time still adds
                // a band, and DrawAltitudeArea stretches the missing end to the plot edge.
                if (dialyData.TakeOffTimeOrg == null && dialyData.LandingTimeOrg == null)
                    continue;

                _selectTime.Add(new TimeRange(dialyData.TakeOffTimeOrg, dialyData.LandingTimeOrg));
            }
            // Redraws so the bands follow the new selection at once.
            DrawAltitudeArea();
        }

        //フライトリストメニュー削除ボタン押下処理
        private void OnDeleteFlightData(object sender, RoutedEventArgs e)
        {
            DeleteFlightData(flightDialyView);
        }

        //フライトリストメニューマージボタン押下処理
        private void OnMergeFlightData(object sender, RoutedEventArgs e)
        {
            IList dialyListViewItems = flightDialyView.SelectedItems;

            if (dialyListViewItems.Count != 2)
            {
                MessageBox.Show("飛行データを2つ選択してください", "マージエラー", MessageBoxButton.OK);
                return;
            }

            FlightDialys dialyData1 = (FlightDialys)dialyListViewItems[0];
            FlightDialys dialyData2 = (FlightDialys)dialyListViewItems[1];

            // Both rows need both times, since the merged row keeps one row's takeoff and the
            // other row's landing.
            if (dialyData1.TakeOffTimeOrg == null || dialyData1.LandingTimeOrg == null ||
                dialyData2.TakeOffTimeOrg == null || dialyData2.LandingTimeOrg == null)
            {
                MessageBox.Show("飛行時間が不明な飛行情報を含むマージはできません", "マージエラー", MessageBoxButton.OK);
                return;
            }

            FlightDialys earlierDialyData;
            FlightDialys laterDialyData;
            int index;
            // The rows are ordered by takeoff time, not by selection order; with equal takeoff
            // times the first selected row counts as earlier. Example: rows 10:00–10:05 and
            // 10:20–10:30 merge into one row 10:00–10:30, and the 10:20 row is removed.
            if (dialyData1.TakeOffTimeOrg > dialyData2.TakeOffTimeOrg)
                earlierDialyData = dialyData2;
            else
                earlierDialyData = dialyData1;

            if (dialyData1.TakeOffTimeOrg > dialyData2.TakeOffTimeOrg)
                laterDialyData = dialyData1;
            else
                laterDialyData = dialyData2;

            index = _flightDialyDatas.IndexOf(earlierDialyData);
            // The earlier row is changed in place: it keeps its takeoff time and position and
            // takes the later row's landing time and position.
            _flightDialyDatas[index].LandingTimeOrg = laterDialyData.LandingTimeOrg;
            _flightDialyDatas[index].LandingPositionOrg = laterDialyData.LandingPositionOrg;

            index = _flightDialyDatas.IndexOf(laterDialyData);
            if (index != -1)
                _flightDialyDatas.RemoveAt(index);

            // Removing a row changes the running total of every row after it, so the totals are
            // recomputed and the graph is redrawn.
            PutTotalFlightTime();
            DrawAltitudeArea();

        }

        //トータル飛行時間を記入する処理
        private void PutTotalFlightTime()
        {
            // Builds a running total: each row gets the sum of its own and all earlier rows'
            // flight times, in list order. A row whose FlightTime equals NOT_FLIGHT_TIME adds
            // nothing but still gets the current total. Example: rows of 0:30, unknown and 1:00
            // get 0:30, 0:30 and 1:30.
            TimeSpan totalTime = new TimeSpan();

            _flightDialyDatas.ToList().ForEach(data =>
            {
                if (data.FlightTime.CompareTo(FlightDialys.NOT_FLIGHT_TIME) != 0)
                    totalTime += (TimeSpan)(data?.LandingTimeOrg - data?.TakeOffTimeOrg);

                data.SetTotalFlightTime(totalTime);
            });

            // Refresh makes the list re-read every row, so values changed in place here and by a
            // merge are shown.
            flightDialyView.Items.Refresh();
        }

        //飛行経路データ出力ボタン押下時処理
        private void OnOutputDialy(object sender, RoutedEventArgs e)
        {
            // Builds one tab-separated line per row, in list order, each ended by "\n": date,
            // takeoff and landing positions, takeoff and landing times, and flight time.
            string dialyOutput = string.Empty;

            _flightDialyDatas.ToList().ForEach(dialy =>
            {
                dialyOutput += $"{dialy.FlightDate}\t{dialy.TakeOffPosition}\t{dialy.LandingPosition}\t{dialy.TakeOffTime}\t{dialy.LandingTime}\t{dialy.FlightTime}\n";
            });

            Clipboard.SetData(DataFormats.Text, dialyOutput);
            MessageBox.Show("飛行データをクリップボードにコピーしました", "飛行データコピー", MessageBoxButton.OK);
        }

        //飛行経路データ削除処理
        private void DeleteFlightData(ListView target)
        {
            IList listViewItems = target.SelectedItems;

            // Walks from the last selected item down. If removing a row also drops it from
            // SelectedItems, the items still to be visited keep their indices.
            for (int i = listViewItems.Count - 1; i >= 0; i--)
            {
                //定義したクラスにキャストして代入する
                FlightDialys dialyData = (FlightDialys)listViewItems[i];

                int index = _flightDialyDatas.IndexOf(dialyData);
                if (index != -1)
                    _flightDialyDatas.RemoveAt(index);
            }

            // Recomputes the running totals for the rows that are left.
            PutTotalFlightTime();
        }

        // 高度グラフ表示処理
        private void DrawAltitudeArea()
        {
            if (_flightDataInfo == null)
                return;

            //飛行データ個数
            int length = _flightDataInfo.FlightDatas.Count;

            //キャンバスマージンサイズ
            int margin_LTop = 60;
            int margin_RDwn = 20;
            int margin_Top = 10;
            int margin_Dwn = 20;

            //縦グラフ描画可能幅算出
            var yMax = _flightDataInfo.maxPosition.ABSAltitude - _flightDataInfo.minPosition.ABSAltitude;
            yMax = yMax == 0 ? 1 : yMax;

            // The total recording time in milliseconds is what GetAltitudeCanvasHolizontalPosition
            // uses to map a time to an x offset.
            TimeSpan keikadaysec = _flightDataInfo.EndDateTime - _flightDataInfo.BeginDateTime;
            double keikadaymilsec = keikadaysec.TotalMilliseconds;

            //横グラフ描画可能幅算出
            var xMax = altitude_canvas.ActualWidth - margin_LTop - margin_RDwn;

            //キャンバス描画可能エリア値
            //キャンバス描画可能最大値
            int square = 7;
            // Plots every 7th sample, giving length/7 segments, unless that exceeds the plot width
            // in pixels; then it plots one sample per pixel column with a step of length/width.
            // Example: 7000 samples and 800 px give 1000 > 800, so segment is 800, square is 8 and
            // the last index is 799*8 = 6392. With 700 samples, segment is 100 and the step is 7.
            int segment = length / square;

            if ((length / square) > xMax)
            {
                segment = (int)xMax;
                square = (int)(length / xMax);
            }

            //キャンバス縦最大値
            var grapMax = altitude_canvas.Height - margin_Top - margin_Dwn;

            // 離陸高さ算出
            var pos_OffAlt = grapMax - (_flightDataInfo.BaseABSAltitude - _flightDataInfo.minPosition.ABSAltitude) / yMax * grapMax;

            // Everything is rebuilt on each call, so earlier lines, labels and bands are removed
            // first.
            altitude_canvas.Children.Clear();

            // 分時点線
            for (int i = 0; i < (int)keikadaysec.TotalMinutes; i++)
            {
                // Draws one grey line for each full minute after the start, labelled with the
                // minute count. A 3.5-minute recording gets lines at 1, 2 and 3 minutes.
                TimeSpan addsec = new TimeSpan(0, i + 1, 0);
                DateTime horLineTimeMin = _flightDataInfo.BeginDateTime + addsec;

                var offset_x = margin_LTop + GetAltitudeCanvasHolizontalPosition(_flightDataInfo.BeginDateTime, keikadaymilsec, horLineTimeMin, xMax);
                Line horLine = new Line()
                {
                    X1 = offset_x,
                    Y1 = margin_Top,
                    X2 = offset_x,
                    Y2 = grapMax + margin_Top,
                    StrokeThickness = 1,
                    Stroke = grayPen,
                };
                altitude_canvas.Children.Add(horLine);

                // 時表示ラベル

                    Label label_row = new Label
                    {
                        Content = $"{i + 1}:00",
                        FontSize = 12,
                        Foreground = blackPen,
                    };
                 altitude_canvas.Children.Add(label_row);
                // The label is shifted 15 px left of its line and placed just below the plot.
                Canvas.SetLeft(label_row, offset_x - 15);
                Canvas.SetTop(label_row, grapMax + margin_Top - 3);

            }

            // 縦表記
            Label label_Number1 = new Label
            {
                //最大高度
                Content = _flightDataInfo.maxPosition.ABSAltitude.ToString("0.00") + " m",
                FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = blackPen,
            };
            altitude_canvas.Children.Add(label_Number1);
            Canvas.SetLeft(label_Number1, 0);
            // With distinct altitudes this evaluates to -6, at the top; when all altitudes are
            // equal it evaluates to grapMax - 6.
            Canvas.SetTop(label_Number1, grapMax - (_flightDataInfo.maxPosition.ABSAltitude - _flightDataInfo.minPosition.ABSAltitude) / yMax * grapMax - 6);

            Label label_Number2 = new Label
            {
                //打点(基準高度)
                Content = _flightDataInfo.BaseABSAltitude.ToString("0.00") + " m",
                FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = blackPen,
            };
            altitude_canvas.Children.Add(label_Number2);
            Canvas.SetLeft(label_Number2, 0);
            Canvas.SetTop(label_Number2, pos_OffAlt + margin_Top - 12);

            //縦軸
            Line yLine = new Line
            {
                X1 = margin_LTop,
                Y1 = pos_OffAlt + margin_Top,
                X2 = xMax + margin_LTop,
                Y2 = pos_OffAlt + margin_Top,
                StrokeThickness = 1,
                Stroke = redPen,
            };

            //横軸
            Line xLine = new Line
            {
                X1 = margin_LTop,
                Y1 = margin_Top,
                X2 = margin_LTop,
                Y2 = grapMax + margin_Top,
                StrokeThickness = 1,
                Stroke = blackPen,
            };

            // The red line runs horizontally at the base-altitude height. The black line is the
            // vertical left edge of the plot.
            altitude_canvas.Children.Add(yLine);
            altitude_canvas.Children.Add(xLine);

            // 縦グラフ群表示
            var preData = _flightDataInfo.FlightDatas[0];
            // Needs at least one sample, which the load handler ensures. Each segment joins the
            // previous plotted sample to the next sampled one. A segment is thick and black when
            // both ends have an Altitude of exactly 0, and thin and blue otherwise. Height uses
            // ABSAltitude. With fewer than 14 samples, segment is at most 1 and no segment is
            // drawn.
            var preAltitude = _flightDataInfo.FlightDatas[0].Position.Altitude;
            bool onGround = false;
            for (int i = 1; i < segment; i++)
            {
                var pos = _flightDataInfo.FlightDatas[i * square];
                onGround = (preAltitude == 0 && pos.Position.Altitude == 0) ? true : false;
                Line graph = new Line
                {
                    X1 = margin_LTop + GetAltitudeCanvasHolizontalPosition(_flightDataInfo.BeginDateTime, keikadaymilsec, preData.DateTime, xMax),
                    Y1 = margin_Top + grapMax - (preData.Position.ABSAltitude - _flightDataInfo.minPosition.ABSAltitude) / yMax * grapMax,
                    X2 = margin_LTop + GetAltitudeCanvasHolizontalPosition(_flightDataInfo.BeginDateTime, keikadaymilsec, pos.DateTime, xMax),
                    Y2 = margin_Top + grapMax - (pos.Position.ABSAltitude - _flightDataInfo.minPosition.ABSAltitude) / yMax * grapMax,
                    StrokeThickness = onGround ? 2.0 : 1.0,
                    Stroke = onGround ? blackPen : bluePen,
                };
                altitude_canvas.Children.Add(graph);
                preData = pos;
                preAltitude = pos.Position.Altitude;
            }

            //選択フライト箇所表示
            for (int i = 0; i < _selectTime.Count; i++)
            {
                // An end that is missing falls back to a plot edge: the begin to the left margin,
                // the end to the right end of the plot.
                double begin_offset = _selectTime[i].beginTime != null ? margin_LTop + GetAltitudeCanvasHolizontalPosition(_flightDataInfo.BeginDateTime, keikadaymilsec, (DateTime)_selectTime[i].beginTime, xMax) : margin_LTop;
                double end_offset = _selectTime[i].endTime != null ? margin_LTop + GetAltitudeCanvasHolizontalPosition(_flightDataInfo.BeginDateTime, keikadaymilsec, (DateTime)_selectTime[i].endTime, xMax) : margin_LTop + xMax;

                // The band covers the selected times over the full plot height, at quarter opacity
                // so the graph shows through.
                Rectangle rect = new Rectangle
                {
                    Width = end_offset - begin_offset,
                    Height = grapMax,
                    Opacity = 0.25,
                    Fill = yellowPen,
                    StrokeThickness = 1,
                    Stroke = yellowPen,
                };
                altitude_canvas.Children.Add(rect);
                Canvas.SetLeft(rect, begin_offset);
                Canvas.SetTop(rect, margin_Top);
            }
        }
        private double GetAltitudeCanvasHolizontalPosition(DateTime beginDateTime, double totalMillisec, DateTime currentDateTime, double canvasWidth)
        {
            // Maps a time linearly onto the plot width. Example: a 10-minute recording (600000
            // ms), a width of 800 and a time 2.5 minutes after the start give 150000/600000*800 =
            // 200.
            return (currentDateTime - beginDateTime).TotalMilliseconds / totalMillisec * canvasWidth;
        }

        // 飛行経路表示
        private void DrawFlightRoute()
        {

            // The route is also skipped while hidden; OnSelected redraws it when it is shown.
            if (_flightDataInfo == null || flightrouteCanvas.Visibility == Visibility.Hidden)
                return;

             
            //飛行データ個数
            int length = _flightDataInfo.FlightDatas.Count;

            //キャンバスマージンサイズ
            int margin_LTop = 20;
            int margin_RDwn = 20;
            int margin_Top = 20;
            int margin_Dwn = 20;


            //描画最大値
            int dotSize = 10;
            //描画線最大値
            double thickness = 2;

            //縦グラフ描画可能幅算出
            double yMax = _flightDataInfo.maxPosition.Longitude - _flightDataInfo.minPosition.Longitude;
            //横グラフ描画可能幅算出
            double xMax = _flightDataInfo.maxPosition.Latitude - _flightDataInfo.minPosition.Latitude;

            //キャンバス描画可能エリア値
            var xPosMax = flightrouteCanvas.ActualWidth - margin_LTop - margin_RDwn;
            var yPosMax = flightrouteCanvas.ActualHeight - margin_Top - margin_Dwn;

            var ratio_x = xMax / yMax;
            var ratio_y = xPosMax / yPosMax;

            // canvasMax becomes the smaller of the drawable width and height, so the route fills a
            // square of that side, with each coordinate range stretched to it separately. Example:
            // a 600×400 area gives ratio_y 1.5 and canvasMax 400.
            double canvasMax;
            if (ratio_x > 1)
                canvasMax = (ratio_y > 1) ? yPosMax : xPosMax;
            else
                canvasMax = (ratio_y > 1) ? yPosMax : xPosMax;

            // The maximum altitude shown is measured above BaseABSAltitude, not as an absolute
            // value.
            info_textBox.Text = $"開始日 : {_flightDataInfo.BeginDateTime.ToString("yyyy/MM/dd")}\n" +
                $"開始時間 : {_flightDataInfo.BeginDateTime.ToString("HH:mm:ss")}\n" +
                $"終了日 : {_flightDataInfo.EndDateTime.ToString("yyyy/MM/dd")}\n" +
                $"終了時間 : {_flightDataInfo.EndDateTime.ToString("HH:mm:ss")}\n" +
                $"記録時間 : {(_flightDataInfo.EndDateTime - _flightDataInfo.BeginDateTime).ToString(@"hh\:mm\:ss")}\n" +
                $"最大高度 : {(_flightDataInfo.maxPosition.ABSAltitude - _flightDataInfo.BaseABSAltitude).ToString("0.00")} m\n";

            //キャンバス描画可能最大値
            int square = 70;
            int segment = length / square;

            //経路起点
            var posX = _flightDataInfo.FlightDatas[0].Position.Longitude;
            var posY = _flightDataInfo.FlightDatas[0].Position.Latitude;

            //着陸点
            var landingData = _flightDataInfo.FlightDatas[_flightDataInfo.FlightDatas.Count - 1];
            flightrouteCanvas.Children.Clear();

            // 開始点(離陸時)
            Ellipse startDot = new Ellipse
            {
                Width = dotSize,
                Height = dotSize,
                StrokeThickness = 2,
                Stroke = whitePen,
                Fill = redPen,
            };

            flightrouteCanvas.Children.Add(startDot);
            // Latitude is measured up from the bottom of the area because canvas y grows downward.
            // Half the dot size (5, by integer division) is subtracted so the dot is centred on
            // the point.
            Canvas.SetLeft(startDot,
                margin_LTop + (posX - _flightDataInfo.minPosition.Longitude) / yMax * canvasMax - dotSize / 2);
            Canvas.SetTop(startDot,
                margin_Top + yPosMax - (posY - _flightDataInfo.minPosition.Latitude) / xMax * canvasMax - dotSize / 2);


            // 終了点(着陸時)
            Ellipse landingDot = new Ellipse
            {
                Width = dotSize,
                Height = dotSize,
                StrokeThickness = 2,
                Stroke = whitePen,
                Fill = bluePen,
            };

            flightrouteCanvas.Children.Add(landingDot);
            Canvas.SetLeft(landingDot,
                margin_LTop + (landingData.Position.Longitude - _flightDataInfo.minPosition.Longitude) / yMax * canvasMax - dotSize / 2);
            Canvas.SetTop(landingDot,
                margin_Top + yPosMax - (landingData.Position.Latitude - _flightDataInfo.minPosition.Latitude) / xMax * canvasMax - dotSize / 2);
            
            // 飛行経路表示
            for (int i = 1; i < segment; i++)
            {
                FlightData pos = _flightDataInfo.FlightDatas[i * square];
                Line line = new Line();
                SetLineProperty(line,
                                margin_LTop,
                                margin_Top,
                                posX,
                                posY,
                                pos.Position.Longitude,
                                pos.Position.Latitude,
                                yMax,
                                xMax,
                                _flightDataInfo.minPosition.Longitude,//xMin,
                                _flightDataInfo.minPosition.Latitude,//yMin,
                                canvasMax,
                                yPosMax,
                                thickness,
                                bluePen);

                flightrouteCanvas.Children.Add(line);
                // Each line starts where the previous one ended.
                posX = pos.Position.Longitude;
                posY = pos.Position.Latitude;
            }

            // 着陸点追加
            Line line2 = new Line();
            // This closing line runs from the last sampled point to the final sample, so the route
            // reaches the landing dot.
            SetLineProperty(line2,
                            margin_LTop,
                            margin_Top,
                            posX,
                            posY,
                            landingData.Position.Longitude,
                            landingData.Position.Latitude,
                            yMax,
                            xMax,
                            _flightDataInfo.minPosition.Longitude,
                            _flightDataInfo.minPosition.Latitude, 
                            canvasMax,
                            yPosMax,
                            thickness,
                            bluePen);

            flightrouteCanvas.Children.Add(line2);
        }

        
        /// <summary>
        /// Called with longitude as x and latitude as y, so its xMax and yMax receive the longitude
        /// and latitude spans.
        /// </summary>
        private void SetLineProperty(Line line, double xOffset, double yOffset, double prevX, double prevY, double curX, double curY,
                                            double xMax, double yMax, double xMin, double yMin, double canvasMaxSize, double canvasHeight,
                                            double thickness, Brush pen)
        {
            // Normalises each endpoint to 0..1 within its range; a zero range maps to 0 instead of
            // dividing. Both axes are scaled by canvasMaxSize, and y is flipped upward from
            // canvasHeight below yOffset.
            double xStart = ((xMax != 0) ? (prevX - xMin) / xMax : 0);
            double yStart = ((yMax != 0) ? (prevY - yMin) / yMax : 0);

            double xEnd = ((xMax != 0) ? (curX - xMin) / xMax : 0);
            double yEnd = ((yMax != 0) ? (curY - yMin) / yMax : 0);

            line.X1 = xOffset + xStart * (canvasMaxSize);
            line.Y1 = yOffset + canvasHeight - yStart * (canvasMaxSize);
            line.X2 = xOffset + xEnd * (canvasMaxSize);
            line.Y2 = yOffset + canvasHeight - yEnd * (canvasMaxSize);
            line.StrokeThickness = thickness;
            line.Stroke = pen;
        }
    }
}
