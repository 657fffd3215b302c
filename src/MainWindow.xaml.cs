/*
 * A WPF window that loads a CSV file, evaluates it with EucideanEvaluator and shows the results
 * three ways: a scatter chart of opportunity against threat, a bar chart of distances and a ranked
 * table. Loading stores the evaluation in euclidean and one grid row per candidate in cbis. The
 * drawing methods read both, so showGraph has to run before any of them. Handlers that redraw
 * check first that a file is loaded, using file_opened, euclidean or Chart. Each redraw builds a
 * new chart and puts it in place of the old one in its grid, and only rows whose Shown flag is set
 * are drawn or ranked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Wpf;
using LiveCharts.Defaults;
using LiveCharts.Configurations;
using Microsoft.Win32;
using System.IO;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using LiveCharts.Definitions.Charts;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using System.Globalization;
using System.Threading;
using System.Reflection;

namespace Itfdm
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Scatter chart currently shown in EGrid. Each DrawChart replaces it, and the zoom handler
        /// and screenshots read it.
        /// </summary>
        private CartesianChart Chart = null;
        /// <summary>
        /// Column chart currently shown in RGrid, replaced by each DrawBarChart.
        /// </summary>
        private CartesianChart BarChart = null;
        /// <summary>
        /// Results of the last evaluation, looked up by alternative name. It stays null until a
        /// file has loaded.
        /// </summary>
        private EvaluationResults euclidean = null;
        /// <summary>
        /// One row per candidate, bound to CoordinateDG. Its Shown flags filter what is drawn and
        /// ranked.
        /// </summary>
        private List<CoordBoxItem> cbis = null;
        /// <summary>
        /// Chart picked for screenshots from the selected tab's header, or null on tabs without a
        /// chart.
        /// </summary>
        private CartesianChart current = null;
        /// <summary>
        /// Becomes true only after a file has been read, evaluated and drawn.
        /// </summary>
        private bool file_opened;
        /// <summary>
        /// Set when the grid loses focus so that the ranking is rebuilt, and cleared after
        /// ShowTabView.
        /// </summary>
        private bool refresh_list;

        public MainWindow()
        {
            // When the runtime cannot find an assembly, this looks for a manifest resource whose
            // name ends in "<simple name>.dll" and loads it from memory. It is registered before
            // InitializeComponent, so it is already in place when the window's components are
            // created.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string resourceName = new AssemblyName(args.Name).Name + ".dll";
                string name = Array.Find(GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));
                if (name == null)
                {
                    // Returning null leaves the request unresolved, so normal resolution failure
                    // follows.
                    return null;
                }
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    Byte[] assemblyData = new Byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return Assembly.Load(assemblyData);
                }
            };

            InitializeComponent();

            file_opened = false;
            refresh_list = false;
        }

        /// <summary>
        /// Ranks the shown alternatives by distance from the point opportunity 1, threat 0,
        /// computed as sqrt((1 - Y)^2 + X^2). For example, Y = 0.8 and X = 0.3 give sqrt(0.04 +
        /// 0.09) ≈ 0.361.
        /// </summary>
        private void ShowTabView()
        {
            var ed = euclidean;

            List<T2<string, double>> vals = new List<T2<string, double>>();

            foreach (var cbi in cbis)
            {
                if (cbi.Shown)
                {
                    String alt = cbi.Alternative;
                    double n = Math.Sqrt(Math.Pow(1 - ed.Results[alt].Y[0], 2) + Math.Pow(ed.Results[alt].X[0], 2));
                    // Insertion sort in ascending order. The loop runs up to vals.Count inclusive
                    // so that the i == Count case appends when no larger distance exists. The test
                    // is strictly greater, so a new item goes after equal distances and ties keep
                    // their load order.
                    for (int i = 0; i <= vals.Count; i++)
                    {
                        if (i == vals.Count)
                        {
                            vals.Add(new T2<string, double>(alt, n));
                            break;
                        }
                        else
                        {
                            double buf = vals[i].Item2;
                            if (buf > n)
                            {
                                vals.Insert(i, new T2<string, double>(alt, n));
                                break;
                            }
                        }
                    }
                }
            }

            List<TabViewItem> items = new List<TabViewItem>();
            for (int i = 0; i < vals.Count; i++)
            {
                var val = vals[i];
                // Opportunity and threat are rounded to 2 places and the distance to 3. The rank
                // is the 1-based position in the sorted list.
                double opportunity = Math.Round(ed.Results[val.Item1].Y[0], 2);
                double threat = Math.Round(ed.Results[val.Item1].X[0], 2);
                double distance = Math.Round(val.Item2, 3);
                TabViewItem item = new TabViewItem(val.Item1, opportunity, threat, distance, i + 1);
                items.Add(item);
            }

            tabViewBox.ItemsSource = items;
        }

        private void OpenCSVButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "csv | *.csv";
            dlg.Title = "Open csv";
            // ShowDialog returns bool?, so comparing with true treats a cancel or a null result as
            // no selection.
            if (dlg.ShowDialog() == true)
            {
                showGraph(dlg.FileName);
            }
        }

        private void showGraph(String csvFile)
        {
            CSVContent csv;
            // An IOException is reported as the file being locked. Any other exception while
            // reading is reported as a formatting problem, and both leave the previous state
            // untouched.
            try
            {
                csv = CSVReader.ReadFromFile(csvFile);
            }catch(System.IO.IOException e)
            {
                MessageBox.Show("The csv file you tried to open is still opened in another program. Hence it can not be loaded", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }catch(Exception e)
            {
                MessageBox.Show("Your csv file is not correctly formatted!\nCheck the readme.txt file to see how it shall be formatted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Replaces any earlier results. The rows below are rebuilt too, so Shown choices from
            // a previous file are discarded.
            IEvaluator evaluator = new EucideanEvaluator();
            euclidean = evaluator.Eval(csv);

            cbis = new List<CoordBoxItem>();

            foreach (var c in csv.Candidates)
            {
                cbis.Add(new CoordBoxItem(c));
            }
            CoordinateDG.ItemsSource = cbis;

            // IsChecked is bool?, and the comparison maps null to false.
            bool ShowDataLabels = showNamesBox.IsChecked == true ? true : false;
            bool cwn = CoordsWithNamesBox.IsChecked == true ? true : false;

            DrawChart(ShowDataLabels, cwn);
            DrawBarChart();
            ShowTabView();

            // The tab is identified by its exact header text, which must match the XAML. The same
            // mapping is repeated in TakeScreenShot.
            string tabName = (Tabs.SelectedItem as TabItem).Header.ToString();
            if (tabName == "Euclidean Chart")
            {
                current = Chart;
            }
            else if (tabName == "Ranking")
            {
                current = BarChart;
            }
            else
            {
                current = null;
            }

            // Set only after everything has been drawn, so a failed load leaves the flag as it
            // was.
            file_opened = true;
        }

        /// <summary>
        /// Bar heights are each shown alternative's distance from ed.OptimalPoint, found through
        /// diff. ShowTabView measures from the fixed point (threat 0, opportunity 1) instead, so
        /// the two agree only when the ideal point is there.
        /// </summary>
        private void DrawBarChart()
        {
            var ed = euclidean;

            // Removes every child, so only the new chart remains in the grid.
            while(RGrid.Children.Count > 0)
            {
                RGrid.Children.RemoveAt(0);
            }

            BarChart = null;
            CartesianChart c = new CartesianChart();
            ColumnSeries b = new ColumnSeries();

            List<string> xValues = new List<string>();
            List<double> ys = new List<double>();

            b.Values = new ChartValues<double>();
            int decimals = 3;
            double avg = 0;
            double max = Double.NegativeInfinity;
            int cnt = 0;

            foreach (var cbi in cbis)
            {
                if (cbi.Shown)
                {
                    String alt = cbi.Alternative;
                    Result result = ed.Results[alt];
                    xValues.Add(alt);

                    var n = diff(result, ed.OptimalPoint);

                    b.Values.Add(n);
                    avg += n;
                    if(n > max)
                    {
                        max = n;
                    }
                    cnt++;
                }
            }

            Axis ax = new Axis();
            ax.Labels = xValues;
            ax.Title = "Alternatives";

            Axis ay = new Axis();
            ay.Title = "Euclidean distance";

            // Bar labels are rounded to 3 decimals.
            b.LabelPoint = p => Math.Round(p.Y, decimals).ToString();
            c.Series.Add(b);
            c.AxisX.Add(ax);
            c.AxisY.Add(ay);

            RGrid.Children.Add(c);
            BarChart = c;
        }

        /// <summary>
        /// Euclidean distance between the first X and Y components. For example, (0.3, 0.8) against
        /// (0, 1) gives dx = 0.3 and dy = -0.2, so the result is sqrt(0.13) ≈ 0.361.
        /// </summary>
        private double diff(Result r1, Result r2)
        {
            double dx = r1.X[0] - r2.X[0];
            double dy = r1.Y[0] - r2.Y[0];
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Rebuilds the scatter chart. Points are plotted as (Y, X), with opportunity on the
        /// horizontal axis, and the nadir and ideal points come first.
        /// </summary>
        private void DrawChart(bool ShowDataLabels, bool cwn)
        {
            var ed = euclidean;

            while(EGrid.Children.Count > 0)
            {
                EGrid.Children.RemoveAt(0);
            }

            Chart = null;
            CartesianChart c = new CartesianChart();
            // Labels are looked up by plotted coordinate. Points at the same coordinate share one
            // label that names them all, including the nadir or ideal point.
            Dictionary<T2<double, double>, string> labels = new Dictionary<T2<double, double>, string>();
            ChartValues<ObservablePoint> bestPos = new ChartValues<ObservablePoint>();
            ObservablePoint np = new ObservablePoint(ed.NadirPoint.Y[0], ed.NadirPoint.X[0]);
            ObservablePoint op = new ObservablePoint(ed.OptimalPoint.Y[0], ed.OptimalPoint.X[0]);
            // These two use Add on an empty dictionary. Alternatives added below use the indexer,
            // which adds their name to an existing entry instead of throwing.
            labels.Add(new T2<double, double>(ed.NadirPoint.Y[0], ed.NadirPoint.X[0]), "Nadir Point");
            labels.Add(new T2<double, double>(ed.OptimalPoint.Y[0], ed.OptimalPoint.X[0]), "Ideal Point");
            bestPos.Add(np);
            bestPos.Add(op);

            double avg_x = 0;
            double avg_y = 0;
            int avg_cnt = 0;

            foreach (var cbi in cbis)
            {
                if (cbi.Shown)
                {
                    String alt = cbi.Alternative;
                    double x = ed.Results[alt].X[0];
                    double y = ed.Results[alt].Y[0];
                    var ovp = new ObservablePoint(y, x);
                    var key = new T2<double, double>(y, x);
                    // Two alternatives A and B at the same coordinate give the label "A, B".
                    labels[key] = labels.ContainsKey(key) ? labels[key] + ", " + alt : alt;
                    bestPos.Add(ovp);

                    // avg_x collects Y (opportunity, the horizontal axis) and avg_y collects X
                    // (threat), matching the swapped plot order.
                    avg_x += y;
                    avg_y += x;
                    avg_cnt++;
                }
            }

            // The label closure captures labels and cwn and is called for each point when the
            // chart renders.
            ScatterSeries spos = new ScatterSeries { Values = bestPos, DataLabels = ShowDataLabels, LabelPoint = p => GenPointLabel(labels, p, cwn) };
            
            c.Series.Add(spos);

            Axis opportunityAxis = new Axis
            {
                Title = "Opportunity",
                Separator = new LiveCharts.Wpf.Separator()
                {
                    IsEnabled = true
                }
            };

            Axis threatAxis = new Axis
            {
                Title = "Threat",
                Separator = new LiveCharts.Wpf.Separator()
                {
                    IsEnabled = true
                }
            };

            // Averages are computed only when at least one alternative is shown, which keeps the
            // division away from zero.
            if (avg_cnt > 0)
            {
                avg_x = avg_x / avg_cnt;
                avg_y = avg_y / avg_cnt;

                if(showAverages.IsChecked == true)
                {
                    // sec marks the average opportunity on the horizontal axis and sec2 the
                    // average threat on the vertical axis.
                    AxisSection sec = new AxisSection();
                    AxisSection sec2 = new AxisSection();

                    sec.Value = avg_x;
                    sec2.Value = avg_y;

                    sec.ToolTip = "Average Opportunity";
                    sec2.ToolTip = "Average Thread";

                    sec.Stroke = Brushes.YellowGreen;
                    sec2.Stroke = Brushes.YellowGreen;

                    sec.StrokeThickness = 2;
                    sec2.StrokeThickness = 2;

                    opportunityAxis.Sections.Add(sec);
                    threatAxis.Sections.Add(sec2);
                }

                
                if(showOverallAveragesBox.IsChecked == true)
                {

                    // When the section lines are visible, the marker is transparent, so only its
                    // label shows where they cross. Otherwise it is filled.
                    ScatterSeries avgs = new ScatterSeries();
                    ObservablePoint coord = new ObservablePoint(avg_x, avg_y);

                    if (showAverages.IsChecked != true) {
                        avgs.Fill = Brushes.GreenYellow;
                    }
                    else
                    {
                        coord = new ObservablePoint(avg_x, avg_y);
                        avgs.Fill = Brushes.Transparent;
                    }

                    avgs.Values = new ChartValues<ObservablePoint>() { coord };
                    avgs.DataLabels = true;

                    // A separate one-entry dictionary keyed by (avg_x, avg_y), so GenPointLabel
                    // labels this point "Average" and always adds its coordinates.
                    var buffer = new Dictionary<T2<double, double>, string>();
                    buffer.Add(new T2<double, double>(coord.X, coord.Y), "Average");

                    avgs.LabelPoint = point => GenPointLabel(buffer, point, true);
              
                    c.Series.Add(avgs);

                }
            }

            // AxisX[0] is opportunity and AxisY[0] is threat. applyButton_Click sets index 0 of
            // each, and since every redraw builds new axes, zoom settings are lost on the next
            // DrawChart.
            c.AxisX.Add(opportunityAxis);
            c.AxisY.Add(threatAxis);

            c.Background = Brushes.White;

            EGrid.Children.Add(c);
            Chart = c;
        }

        private void TakeScreenShot()
        {

            // current is worked out again from the selected tab each time, because the tab may
            // have changed since the file was loaded.
            string tabName = (Tabs.SelectedItem as TabItem).Header.ToString();
            if (tabName == "Euclidean Chart")
            {
                current = Chart;
            }
            else if (tabName == "Ranking")
            {
                current = BarChart;
            }
            else
            {
                current = null;
            }

            if(!file_opened)
            {
                MessageBox.Show("You have to open a csv file first!", "Screenshot error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if(current == null)
            {
                MessageBox.Show("You can only screenshot tabs with graphs in it!", "Screenshot error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            
            // Renders the chart at its current on-screen size at 96 DPI.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)current.ActualWidth, (int)current.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(current);

            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();

            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "png | *.png";
            sfd.OverwritePrompt = true;
            // Cancelling writes nothing. File.Create overwrites an existing file after the
            // dialog's overwrite prompt.
            if (sfd.ShowDialog() == true) {
                using (var stream = File.Create(sfd.FileName))
                {
                    pngEncoder.Save(stream);
                }
            }
            
        }

        /// <summary>
        /// Finds the label by the plotted (p.X, p.Y), and points without an entry get an empty
        /// label. With wc set, the coordinates are appended, rounded to 2 places, with commas
        /// swapped for dots, so a point at (0.456, 0.7) labelled A shows "A\n(0.46, 0.7)".
        /// </summary>
        private static string GenPointLabel(Dictionary<T2<double,double>,string> labels, ChartPoint p, bool wc)
        {
            T2<double, double> coord = new T2<double, double>(p.X, p.Y);
            string label = "";
            if (!labels.ContainsKey(coord))
            {
                return "";
            }
            else
            {
                label = labels[coord];
                if (wc)
                {
                    label += "\n(" + Math.Round(p.X, 2).ToString().Replace(',', '.') + ", " + Math.Round(p.Y, 2).ToString().Replace(',', '.') + ")";
                }

                return label;
            }
        }

        /// <summary>
        /// Redraws only the scatter chart with the current check box options. Before any file
        /// loads, euclidean is null and nothing happens.
        /// </summary>
        private void EuclidOptionBox_Click(object sender, RoutedEventArgs e)
        {
            if (euclidean is null)
            {
                return;
            }
            else
            {
                bool ShowDataLabels = showNamesBox.IsChecked == true ? true : false;
                bool cwn = CoordsWithNamesBox.IsChecked == true ? true : false;
                DrawChart(ShowDataLabels, cwn);
            }
        }

        private void TakeScreenshotButton_Click(object sender, RoutedEventArgs e)
        {
            TakeScreenShot();
        }

        /// <summary>
        /// Tab switches do nothing until a file is loaded. After that, the charts are redrawn on
        /// every switch.
        /// </summary>
        private void TabControl_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (!file_opened)
            {
                return;
            }
            else
            {
                bool ShowDataLabels = showNamesBox.IsChecked == true ? true : false;
                bool cwn = CoordsWithNamesBox.IsChecked == true ? true : false;
                DrawChart(ShowDataLabels, cwn);
                DrawBarChart();

                if (refresh_list)
                {
                    ShowTabView();
                    refresh_list = false;
                }
            }
        }

        /// <summary>
        /// Redraws both charts and the ranking after grid edits, such as toggling Shown. This is
        /// skipped until a file is loaded.
        /// </summary>
        private void CoordinateDG_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!file_opened)
            {
                return;
            }

            refresh_list = true;

            bool ShowDataLabels = showNamesBox.IsChecked == true ? true : false;
            bool cwn = CoordsWithNamesBox.IsChecked == true ? true : false;

            DrawChart(ShowDataLabels, cwn);
            DrawBarChart();

            if (refresh_list)
            {
                ShowTabView();
                refresh_list = false;
            }
        }

        /// <summary>
        /// Shows the static About text.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Authors:\t\tAlex Sample and Robin Example\nVersion:\t\t1.0\n\nTo check for downloads visit the one of the following websides:\n\tdownloads-one.example/euclid.exe\n\tdownloads-two.example/euclid.exe\n\nTimestamp:\t20. May 2019 08:43:17", "About");
        }

        /// <summary>
        /// F2 is a keyboard shortcut for the same screenshot as the button.
        /// </summary>
        private void Window_KeyUp_1(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.F2)
            {
                TakeScreenShot();
            }
        }

        /// <summary>
        /// The header describes the action the next click will take.
        /// </summary>
        private void ExpanderView_Collapsed(object sender, RoutedEventArgs e)
        {
            (sender as Expander).Header = "Show zoom options";
        }

        private void ExpanderView_Expanded(object sender, RoutedEventArgs e)
        {
            (sender as Expander).Header = "Hide zoom options";
        }

        /// <summary>
        /// Zooms the scatter chart. The From and To boxes set the minimum and maximum of the
        /// opportunity (x) and threat (y) axes.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            if(Chart == null)
            {
                MessageBox.Show("Please open a csv file first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            double xf = 0;
            double yf = 0;
            double xt = 0;
            double yt = 0;


            string[] data = new string[4];
            data[0] = xFrom.Text;
            data[1] = yFrom.Text;
            data[2] = xTo.Text;
            data[3] = yTo.Text;

            //determine decimal separator

            if (double.Parse("1.15") == 1.15)
            {
                // If the current culture parses "1.15" as 1.15, its decimal separator is a dot, so
                // commas typed by the user become dots. Otherwise dots become commas, so "0,5" and
                // "0.5" both parse as 0.5.
                for (int i = 0; i < 4; i++)
                {
                    data[i] = data[i].Replace(',', '.');
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    data[i] = data[i].Replace('.', ',');
                }
            }

            if (double.TryParse(data[0], out xf) && double.TryParse(data[1], out yf) && double.TryParse(data[2], out xt) && double.TryParse(data[3], out yt))
            {
                // Lower bounds are checked against 0 and upper bounds against 1. For example, xf =
                // 0.2 and xt = 0.8 pass.
                if(xf < 0 || yf < 0 || xt > 1 || yt > 1)
                {
                    MessageBox.Show("The axis must contain values between 0 and 1", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Each range must be non-empty, so xf = 0.5 with xt = 0.5 is rejected.
                if(xf >= xt || yf >= yt)
                {
                    MessageBox.Show("The borders must not be equal. Also the lower border must be lower than the upper border!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                Chart.AxisX[0].MinValue = xf;
                Chart.AxisY[0].MinValue = yf;

                Chart.AxisX[0].MaxValue = xt;
                Chart.AxisY[0].MaxValue = yt;
            }
            else
            {
                MessageBox.Show("The X and Y values must be numerical!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

        }
    }
}
