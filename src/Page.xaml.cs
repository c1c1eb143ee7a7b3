/*
 * Polls a weather station's realtime text file, parses one space-separated line of readings, and
 * shows them on gauges, labels and a wind chart in units the visitor can switch. On load the page
 * reads an XML settings file that supplies the data URL, poll interval, labels and colours. It
 * then starts a timer whose ticks start at most one web read at a time. Each completed read parses
 * the line, fixes the station's units from the first usable line, and pushes the values through
 * the Set…Values methods, which convert from the station unit (units) to the visitor's chosen unit
 * (userunits). The wind direction needle is animated, and new points reach the three chart series
 * only when that animation ends; the radio-button handlers change userunits, rebuild the scales
 * and redraw the stored readings.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using System.Xml.Linq;
using System.Globalization;
using System.Reflection;
namespace CumulusRealtime
{
    public partial class Page : UserControl
    {
        //enums   
        #region "units"
        #region " Read Data enums"

        const int timeindex = 1;
        /// <summary>
        /// Each constant is a zero-based position in the array made by splitting the realtime line
        /// on spaces; the gaps (0, 8, 11 and so on) are fields this page doesn't read.
        /// </summary>
        const int outtempindex = 2;
        const int humidityindex = 3;
        const int dewpointindex = 4;
        const int averagewindindex = 5;
        const int latestwindindex = 6;
        const int winddirindex = 7;
        const int todayrainindex = 9;
        const int pressureindex = 10;
        const int windunitindex = 13;
        const int tempunitindex = 14;
        const int pressunitindex = 15;
        const int rainunitindex = 16;
        const int presstrendindex = 18;
        const int monthrainindex = 19;
        const int yearrainindex = 20;
        const int windchillindex = 24;
        const int temptrendindex = 25;
        const int tempmaxindex = 26;
        const int tempminindex = 28;
        const int windmaxindex = 30;
        const int gustmaxindex = 32;
        const int pressuremaxindex = 34;
        const int pressureminindex = 36;
        const int gust10highindex = 40;
        /// <summary>
        /// A line is used only when it splits into more than this many fields, so at least 48,
        /// which covers the highest index read here (40).
        /// </summary>
        const int minrealtimeitems = 47;

        #endregion
        #region"speed enum"
        /// <summary>
        /// True until the first usable line has fixed the station units; the one-time setup in
        /// webClient_OpenReadCompleted clears it, so later lines never re-read the unit fields.
        /// </summary>
        bool unitsneeded = true;

        /// <summary>
        /// Background gradient colours as six hex digits, read two at a time as red, green and
        /// blue; the settings file may replace them, and text that fails to parse falls back to a
        /// fixed colour in wc_OpenReadCompleted.
        /// </summary>
        string backbottomcolour = "000000";
        string backtopcolour = "B4B4B4";
        /// <summary>
        /// Each rain scale's maximum is its per-unit start value times its multiplier; the
        /// multipliers only ever double and are kept across unit switches.
        /// </summary>
        int raintodaymaxmultiplier = 1;
        int rainmonthmaxmultiplier = 1;
        int rainyearmaxmultiplier = 1;
        double linethickness = 5;
        /// <summary>
        /// Unit sets understood by the converters; GetUnits maps the station's unit text onto them,
        /// with mph, c, mb and mm as the fallbacks.
        /// </summary>
        enum windunits { ms, mph, kph, kts };
        enum tempunits { c, f };
        enum pressureunits { hPa, mb, inHg };
        enum rainunits { mm, inch };
        #endregion
        #region "speed struct"  
        /// <summary>
        /// One unit choice per measured quantity; being a struct, assigning userunits = units
        /// copies the choices, so a later change to one doesn't touch the other.
        /// </summary>
        struct unitstruct
        {
            public pressureunits punit;
            public rainunits runit;
            public windunits wunit;
            public tempunits tunit;
        }
        /// <summary>
        /// Units the station reports in, taken from the first usable line and not changed
        /// afterwards.
        /// </summary>
        unitstruct units;
        /// <summary>
        /// Units the visitor has picked with the radio buttons; every Convert method returns its
        /// input untouched when this matches units.
        /// </summary>
        unitstruct userunits;
        #endregion

        /// <summary>
        /// Set from the settings file, after defaults are applied first in wc_OpenReadCompleted;
        /// updateintervalsecs is the poll period in seconds.
        /// </summary>
        string RealtimeURL;
        string sitename;
        int updateintervalsecs;
        DispatcherTimer timer;

        /// <summary>
        /// Public access to the latest average wind in station units, before any conversion.
        /// </summary>
        public double WindSpeed
        {
            get { return windSpeed; }
            set { windSpeed = value; }
        }
        /// <summary>
        /// Latest readings kept in the station's units, so a unit switch can re-convert them
        /// without a new fetch.
        /// </summary>
        double windSpeed;
        double windMax;
        double windGust;
        double gustMax;
        double gust10high;
        double outTemp;
        double tempMin;
        double tempMax;
        double tempTrend;
        double dewPoint;
        double windChill;
        double pressure;
        double pressMin;
        double pressMax;
        double pressTrend;
        double rainToday;
        double rainMonth;
        double rainYear;

        /// <summary>
        /// Client used for every poll; its IsBusy flag keeps a second read from starting while one
        /// is pending.
        /// </summary>
        WebClient webClient;

        /// <summary>
        /// Per-unit starting maxima for the three rain scales, set by SetRainUnits and multiplied
        /// by the matching multiplier.
        /// </summary>
        int raintodaymaxstart;
        int rainmonthmaxstart;
        int rainyearmaxstart;

        /// <summary>
        /// Source of the throwaway query number appended to each request URL.
        /// </summary>
        Random random;

        /// <summary>
        /// Chart series for the latest gust, gust10high and the average wind; their points hold
        /// already converted values, so SetWindUnits clears them on a wind-unit change.
        /// </summary>
        Telerik.Windows.Controls.Charting.DataSeries gustDataSeries;
        Telerik.Windows.Controls.Charting.DataSeries peakgustDataSeries;
        Telerik.Windows.Controls.Charting.DataSeries windDataSeries;

        /// <summary>
        /// State for a direction move split into two legs across north; Storyboard_Completed reads
        /// these to start the second leg, and a new reading that arrives first overwrites them.
        /// </summary>
        bool doubleAnimation;
        double secondFromValue;
        double secondToValue;

        #endregion
        #region" Methods"
        public Page()
        {
            InitializeComponent();
            WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);

            //initialise event handlers
            Loaded += new System.Windows.RoutedEventHandler(Page_Loaded);
            //make sure fullscreen is called
            fsbutton.Click += new System.Windows.RoutedEventHandler(fsbuttonClick);
            //define script button to popup options window
            unitsbutton.IsEnabled = false;
            // The units button stays disabled until the first reading has set the station units
            // and attached the radio-button handlers.
            unitsbutton.Click += new System.Windows.RoutedEventHandler(unitsbutton_Click);
            random = new Random();

            // X values are OLE Automation dates (see AddChartPoints), labelled with the short time
            // pattern "t".
            windChart.DefaultView.ChartArea.AxisX.IsDateTime=true;
            windChart.DefaultView.ChartArea.AxisX.DefaultLabelFormat= "t";
            windChart.DefaultView.ChartArea.EnableAnimations = false;

            // The three series share the same settings: plain lines without point marks, item
            // labels or tooltips, at thickness 2.
            gustDataSeries = new Telerik.Windows.Controls.Charting.DataSeries();
            gustDataSeries.Definition = new Telerik.Windows.Controls.Charting.LineSeriesDefinition();
            gustDataSeries.Label = "Wind Gust";
            gustDataSeries.Definition.ShowItemLabels = false;
            gustDataSeries.Definition.ShowItemToolTips = false;
            (gustDataSeries.Definition as Telerik.Windows.Controls.Charting.LineSeriesDefinition).ShowPointMarks = false; //turns on or off point markers
            gustDataSeries.Definition.Appearance.StrokeThickness = 2;

            peakgustDataSeries = new Telerik.Windows.Controls.Charting.DataSeries();
            peakgustDataSeries.Definition = new Telerik.Windows.Controls.Charting.LineSeriesDefinition();
            peakgustDataSeries.Label = "Peak Gust";
            peakgustDataSeries.Definition.ShowItemLabels = false;
            peakgustDataSeries.Definition.ShowItemToolTips = false;
            (peakgustDataSeries.Definition as Telerik.Windows.Controls.Charting.LineSeriesDefinition).ShowPointMarks = false; //turns on or off point markers
            peakgustDataSeries.Definition.Appearance.StrokeThickness = 2;

            windDataSeries = new Telerik.Windows.Controls.Charting.DataSeries();
            windDataSeries.Definition = new Telerik.Windows.Controls.Charting.LineSeriesDefinition();
            windDataSeries.Label = "Wind Speed";
            windDataSeries.Definition.ShowItemLabels = false;
            windDataSeries.Definition.ShowItemToolTips = false;
            (windDataSeries.Definition as Telerik.Windows.Controls.Charting.LineSeriesDefinition).ShowPointMarks = false; //turns on or off point markers
            windDataSeries.Definition.Appearance.StrokeThickness = 2;

            windChart.DefaultView.ChartArea.DataSeries.Add(gustDataSeries);
            windChart.DefaultView.ChartArea.DataSeries.Add(peakgustDataSeries);
            windChart.DefaultView.ChartArea.DataSeries.Add(windDataSeries);
            
            // The dialog is closed by the first read that succeeds; a feed that keeps failing
            // leaves it open.
            loadingwindow.ShowDialog();
        }

        /// <summary>
        /// Starts at most one read per tick; if the previous read is still pending the tick is
        /// skipped, so slow responses lower the update rate instead of stacking requests.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (!webClient.IsBusy)
            {
                // A random number is added as a query value so the request URL differs from one
                // tick to the next.
                string r = RealtimeURL + "?Unused=" + random.Next().ToString() ;
                webClient.OpenReadAsync(new Uri(r));
            }
        }

        /// <summary>
        /// Handles each poll response. It reads the first line, and if that has enough fields it
        /// sets the units once and then parses and shows every reading; errors and short lines are
        /// dropped silently and the previous values stay on screen.
        /// </summary>
        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            //you must test for the error state first

            if (e.Error != null)
            {
                // A failed request leaves the loading window and all gauges as they were; the next
                // tick tries again.
                return;
            }
            //close the loading window - if it is open
            if (loadingwindow.IsOpen) loadingwindow.Close();
            //read the results
            string dataString;

            using (System.IO.Stream dataStream = e.Result)
            {
                using (StreamReader dataReader = new System.IO.StreamReader(dataStream))
                {
                    // Only the first line of the file is read. Anything after it is ignored; an
                    // empty file gives no line, and is dropped below as a short line.
                    dataString = dataReader.ReadLine();
                    dataReader.Close();
                }
                dataStream.Close();
            }
            // A null line becomes an empty string, which splits into one field and fails the
            // length check below; fields must be separated by exactly one space, since two in a
            // row make an empty field and shift every later index.
            string[] data = (dataString ?? "").Split(' ');
            
            // Example: 48 fields passes (48 > 47); 47 fields fails and the line is ignored.
            if (data.Length > minrealtimeitems)
            {

                // Runs only for the first usable line: the unit fields set both units and
                // userunits, the radio buttons are ticked to match before their handlers are
                // attached, and the scales and labels are built for those units.
                if (unitsneeded)
                {
                    units = GetUnits(data[windunitindex], data[tempunitindex], data[pressunitindex], data[rainunitindex]);
                    // A struct copy, so the visitor starts in the station's own units and every
                    // conversion is a pass-through.
                    userunits = units;
                    // Ticking the buttons here, before the Checked handlers below are attached,
                    // means these assignments don't run the handlers.
                    SetCheckBoxes(userunits);

                    //initialise event handlers to avoid calling too early. Just for A1.2 Beta!!
                    mphrb.Checked += new System.Windows.RoutedEventHandler(mphrb_Checked);
                    kmhrb.Checked += new System.Windows.RoutedEventHandler(kmhrb_Checked);
                    knrb.Checked += new System.Windows.RoutedEventHandler(knrb_Checked);
                    msrb.Checked += new System.Windows.RoutedEventHandler(msrb_Checked);
                    mmrb.Checked += new System.Windows.RoutedEventHandler(mmrb_Checked);
                    inrb.Checked += new System.Windows.RoutedEventHandler(inrb_Checked);
                    crb.Checked += new System.Windows.RoutedEventHandler(crb_Checked);
                    frb.Checked += new System.Windows.RoutedEventHandler(frb_Checked);
                    mbrb.Checked += new System.Windows.RoutedEventHandler(mbrb_Checked);
                    hparb.Checked += new System.Windows.RoutedEventHandler(hparb_Checked);
                    inhgrb.Checked += new System.Windows.RoutedEventHandler(inhgrb_Checked);

                    // Builds labels, tick steps and maxima for each quantity; the rain maxima must
                    // exist before the scale-doubling loops further down compare against them.
                    SetWindUnits(units.wunit);
                    SetRainUnits(units.runit);
                    SetTempUnits(units.tunit);
                    SetPressureUnits(units.punit);
                    unitsbutton.IsEnabled = true;   // to enable unit pop-up box
                    unitsneeded = false;
                }

                // The heading shows the site name and the time field exactly as sent.
                myTextBlock.Text = sitename + " - " + data[timeindex];
                

                // Numbers are parsed with the invariant culture, so the feed must use '.' as its
                // decimal point whatever the visitor's locale; a non-numeric field throws out of
                // this handler.
                windGust = Convert.ToDouble(data[latestwindindex], CultureInfo.InvariantCulture);
                // gustMax and windMax drive the pointers that mark highs; gust10high feeds both a
                // pointer and the peak gust chart line.
                gustMax = Convert.ToDouble(data[gustmaxindex], CultureInfo.InvariantCulture);
                gust10high = Convert.ToDouble(data[gust10highindex], CultureInfo.InvariantCulture);
                windSpeed = Convert.ToDouble(data[averagewindindex], CultureInfo.InvariantCulture);
                windMax = Convert.ToDouble(data[windmaxindex], CultureInfo.InvariantCulture);
                // Updates the wind needles and labels at once; the chart gets its points later,
                // after the direction animation ends.
                SetWindValues();

                // Starts the direction needle moving from its current position; the chart points
                // for this reading are added when that animation completes.
                SetNewValue(Convert.ToDouble(data[winddirindex]));

                // Direction shown as at least three digits, e.g. "45" becomes "045"; longer text
                // is left as is.
                winddirvaluelabel.Text = data[winddirindex].PadLeft(3, '0');


                // Temperatures are stored raw in station units; SetTempValues converts them.
                outTemp = Convert.ToDouble(data[outtempindex], CultureInfo.InvariantCulture);
                
                tempMin = Convert.ToDouble(data[tempminindex], CultureInfo.InvariantCulture);
                tempMax = Convert.ToDouble(data[tempmaxindex], CultureInfo.InvariantCulture);
                tempTrend = Convert.ToDouble(data[temptrendindex], CultureInfo.InvariantCulture);
                dewPoint = Convert.ToDouble(data[dewpointindex], CultureInfo.InvariantCulture);
                windChill = Convert.ToDouble(data[windchillindex], CultureInfo.InvariantCulture);

                // Converts and shows the temperature values, then resizes the temperature scales
                // around them.
                SetTempValues();

                // Humidity is shown as received, with no unit conversion.
                humidityBar.Value = Convert.ToDouble(data[humidityindex], CultureInfo.InvariantCulture);
                humvaluelabel.Text = data[humidityindex];

                // Pressure and its trend are parsed here and converted in SetPressureValues.
                pressure = Convert.ToDouble(data[pressureindex], CultureInfo.InvariantCulture);
                pressMin = Convert.ToDouble(data[pressureminindex], CultureInfo.InvariantCulture);
                pressMax = Convert.ToDouble(data[pressuremaxindex], CultureInfo.InvariantCulture);
                pressTrend = Convert.ToDouble(data[presstrendindex], CultureInfo.InvariantCulture);
                SetPressureValues();

                rainToday = Convert.ToDouble(data[todayrainindex], CultureInfo.InvariantCulture);
                // When a reading passes the top of its rain scale, the scale doubles until the
                // total fits. Example: with mm, 5 becomes 10. The multiplier never goes back down.
                while (ConvertRain(rainToday) > raintodayScale.Max)
                {
                    raintodaymaxmultiplier *= 2;
                    raintodayScale.Max = raintodaymaxstart * raintodaymaxmultiplier;
                }

                // Same doubling as for today's total, against the month scale; e.g. with mm, 120
                // takes the scale from 50 to 100 and then to 200.
                rainMonth = Convert.ToDouble(data[monthrainindex], CultureInfo.InvariantCulture);
                while (ConvertRain(rainMonth) > rainmonthScale.Max)
                {
                    rainmonthmaxmultiplier *= 2;
                    rainmonthScale.Max = rainmonthmaxstart * rainmonthmaxmultiplier;
                }

                // Example with inches: a year total of 90 doubles the scale from 40 to 80, then to
                // 160.
                rainYear = Convert.ToDouble(data[yearrainindex], CultureInfo.InvariantCulture);
                while (ConvertRain(rainYear) > rainyearScale.Max)
                {
                    rainyearmaxmultiplier *= 2;
                    rainyearScale.Max = rainyearmaxstart * rainyearmaxmultiplier;
                }

                // Bars and labels are set after the loops, so each value falls within its widened
                // scale.
                SetRainValues();
            }
        }

        #region "conversions"
        /// <summary>
        /// Converts rain from station to visitor units; with only two units, differing units means
        /// the other one. Example: 10 mm x 0.0393700787 = 0.39 in, and 1 in x 25.4 = 25.4 mm.
        /// </summary>
        double ConvertRain(double rain)
        {
            double converted = rain;

            // Same unit means pass-through, which is what every call does until the visitor picks
            // another unit.
            if (units.runit == userunits.runit)
            {
                return rain;
            }
            switch (units.runit)
            {
                case rainunits.mm:
                    converted = rain * 0.0393700787;
                    break;
                case rainunits.inch:
                    converted = rain * 25.4;
                    break;
            }
            return converted;
        }
        /// <summary>
        /// Converts a pressure or its trend from station to visitor units. mb and hPa are treated
        /// as the same scale, so between them the value passes through unchanged.
        /// </summary>
        double ConvertPressure(double press)
        {
            double converted = press;

            if (units.punit == userunits.punit)
            {
                return press;
            }
            // Example: 1013 hPa x 0.0295301 = 29.91 inHg.
            switch (units.punit)
            {
                case pressureunits.mb:      // mb only has 1 value
                    {
                        if (userunits.punit == pressureunits.inHg)
                        {
                            converted = press * 0.0295301;
                        }
                        else  //convert to hpa?
                        {
                            converted = press;
                        }
                        break;
                    }

                case pressureunits.hPa:
                    {
                        if (userunits.punit == pressureunits.inHg)
                        {
                            converted = press * 0.0295301;
                        }
                        else //convert to hpa - no conversion needed!
                        {
                            converted = press;
                        }
                        break;
                    }
                // From inHg the visitor's unit can only be mb or hPa here, and both take the same
                // factor: 30 inHg x 33.8637526 = 1015.9.
                case pressureunits.inHg:
                    {
                        converted = press * 33.8637526;
                        break;
                    }
            }
            return converted;
        }
        #endregion
        /// <summary>
        /// Converts the stored gust, peaks and average wind to the visitor's unit and sets the
        /// needles, pointers and one-decimal labels; called on every reading and after a wind-unit
        /// change.
        /// </summary>
        void SetWindValues()
        {
            gustneedle.Value = ConvertWindSpeed(windGust);
            g_pointermax.Value = ConvertWindSpeed(gustMax);
            g_pointer10min.Value = ConvertWindSpeed(gust10high);
            
            
            gustvaluelabel.Text = ConvertWindSpeed(windGust).ToString("F1");

            windneedle.Value = ConvertWindSpeed(windSpeed);
            w_pointermax.Value = ConvertWindSpeed(windMax);
            windvaluelabel.Text = ConvertWindSpeed(windSpeed).ToString("F1");
        }

        /// <summary>
        /// Appends one point per series, all stamped with the same local time, then trims each
        /// series to its newest 720 points; at the default 5-second poll that is about an hour.
        /// </summary>
        void AddChartPoints()
        {
            DateTime dtNow=DateTime.Now;
            
            #region "Chart data points"
            Telerik.Windows.Controls.Charting.DataPoint gustDataPoint = new Telerik.Windows.Controls.Charting.DataPoint();
            gustDataPoint.IsDateTime = true;
            gustDataPoint.YValue = ConvertWindSpeed(windGust);
            // Stored as an OLE Automation date, a day count held in a double, to match the
            // date-time X axis.
            gustDataPoint.XValue = dtNow.ToOADate();
            gustDataSeries.Add(gustDataPoint);

            Telerik.Windows.Controls.Charting.DataPoint peakgustDataPoint = new Telerik.Windows.Controls.Charting.DataPoint();
            peakgustDataPoint.IsDateTime = true;
            // The peak gust series plots gust10high, not gustMax.
            peakgustDataPoint.YValue = ConvertWindSpeed(gust10high);
            peakgustDataPoint.XValue = dtNow.ToOADate();
            peakgustDataSeries.Add(peakgustDataPoint);

            Telerik.Windows.Controls.Charting.DataPoint windDataPoint = new Telerik.Windows.Controls.Charting.DataPoint();
            windDataPoint.IsDateTime = true;
            windDataPoint.YValue = ConvertWindSpeed(windSpeed);

            windDataPoint.XValue = dtNow.ToOADate();
            windDataSeries.Add(windDataPoint);

            // Removing from the front drops the oldest points; each loop normally removes one,
            // since one point was just added.
            while (gustDataSeries.Count > 720)
            {
                gustDataSeries.RemoveAt(0);
            };

            while (peakgustDataSeries.Count > 720)
            {
                peakgustDataSeries.RemoveAt(0);
            };

            while (windDataSeries.Count > 720)
            {
                windDataSeries.RemoveAt(0);
            };
            #endregion
        }

        /// <summary>
        /// Sets the temperature, dew point and wind chill gauges from the stored readings in the
        /// visitor's unit; the trend goes through ConvertTempTrend, which has no 32-degree offset.
        /// </summary>
        void SetTempValues()
        {

            templinearBar.Value = ConvertTemp(outTemp);
            mintempmarker.Value = ConvertTemp(tempMin);
            maxtempmarker.Value = ConvertTemp(tempMax);
            tempvaluelabel.Text = ConvertTemp(outTemp).ToString("F1");

            // Example: a trend of 1.5 shows as "+1.5", -0.3 as "-0.3" and 0 as "0.0".
            temptrendvaluelabel.Text = PlusSign(tempTrend) + ConvertTempTrend(tempTrend).ToString("F1");

            dewpointBar.Value = ConvertTemp(dewPoint);
            dpvaluelabel.Text = ConvertTemp(dewPoint).ToString("F1");

            windchillBar.Value = ConvertTemp(windChill);
            wcvaluelabel.Text = ConvertTemp(windChill).ToString("F1");
            // Scales are widened after the values are set, using readings and thresholds in the
            // visitor's unit.
            SetTempMaxMin(userunits.tunit);
        }

        /// <summary>
        /// Pressure is shown with two decimals; the trend goes through the same converter as the
        /// pressure, since a pure factor needs no offset.
        /// </summary>
        void SetPressureValues()
        {
            barometerBar.Value = ConvertPressure(pressure);
            minpressmarker.Value = ConvertPressure(pressMin);
            maxpressmarker.Value = ConvertPressure(pressMax);
            barvaluelabel.Text = ConvertPressure(pressure).ToString("F2");

            // Example: station in hPa, visitor in inHg, trend 2 gives 2 x 0.0295301 and shows
            // "+0.06".
            presstrendvaluelabel.Text = PlusSign(pressTrend) + ConvertPressure(pressTrend).ToString("F2");
        }

        /// <summary>
        /// Sets the three rain bars and two-decimal labels; it doesn't resize the scales, so after
        /// a unit switch each scale stays at start x multiplier until the next reading runs the
        /// doubling loops.
        /// </summary>
        void SetRainValues()
        {
            raintodayBar.Value = ConvertRain(rainToday);
            raintodayvaluelabel.Text = ConvertRain(rainToday).ToString("F2");

            rainmonthBar.Value = ConvertRain(rainMonth);
            rainmonthvaluelabel.Text = ConvertRain(rainMonth).ToString("F2");

            rainyearBar.Value = ConvertRain(rainYear);
            rainyearvaluelabel.Text = ConvertRain(rainYear).ToString("F2");
        }

        /// <summary>
        /// Returns "+" only for positive numbers; negatives already carry '-' from ToString, and
        /// zero or NaN get nothing.
        /// </summary>
        string PlusSign(double num)
        {
            if (num > 0)
            {
                return "+";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Example: 20 °C x 9 / 5 + 32 = 68 °F, and 68 °F gives (68 - 32) x 5 / 9 = 20 °C.
        /// </summary>
        double ConvertTemp(double temp)
        {
            double converted = temp;

            if (units.tunit == userunits.tunit)
            {
                return temp;
            }
            switch (units.tunit)
            {
                case tempunits.c:
                    converted = ((temp * 9) / 5 + 32);
                    break;
                case tempunits.f:
                    converted = ((temp - 32) * 5 / 9);
                    break;
            }
            return converted;
        }

        /// <summary>
        /// A trend is a change per hour, so only the scale factor applies, without the 32 offset: 1
        /// °C/hr becomes 1.8 °F/hr.
        /// </summary>
        double ConvertTempTrend(double temp)
        {
            double converted = temp;

            if (units.tunit == userunits.tunit)
            {
                return temp;
            }
            switch (units.tunit)
            {
                case tempunits.c:
                    converted = ((temp * 9) / 5);
                    break;
                case tempunits.f:
                    converted = (temp * 5 / 9);
                    break;
            }
            return converted;
        }

        /// <summary>
        /// Converts wind from the station's units to the visitor's. Example: 10 m/s x 3.6 = 36 km/h.
        /// </summary>
        double ConvertWindSpeed(double speed)
        {
            double converted = speed;

            if (units.wunit == userunits.wunit)     //no conversion needed!
            {
                return speed;
            }
            
            // The outer switch picks the station unit and the inner one the visitor's; the inner
            // switch always finds a case, because equal units have already returned above.
            switch ( units.wunit)
            {
                case windunits.ms:
                    {
                        switch (userunits.wunit)
                        {
                            case windunits.mph:
                                {
                                    converted = speed * 2.23693629;
                                    break;
                                }
                            case windunits.kph:
                                {
                                    converted = speed * 3.6;
                                    break;
                                }
                            case windunits.kts:
                                {
                                    converted = speed * 1.94384449;
                                    break;
                                }
                        }
                        break;
                    }
                // Example: 10 mph x 1.609344 = 16.1 km/h.
                case windunits.mph:
                    {
                        switch (userunits.wunit)
                        {
                            case windunits.ms:
                                {
                                    converted = speed * 0.44704;
                                    break;
                                }
                            case windunits.kph:
                                {
                                    converted = speed * 1.609344;  //note Davis uses 1.60965 for kph
                                    break;
                                }
                            case windunits.kts:
                                {
                                    converted = speed * 0.868976242;
                                    break;
                                }
                        }
                        break;
                    }
                case windunits.kph:
                    {
                        switch (userunits.wunit)
                        {
                            case windunits.mph:
                                {
                                    converted = speed * 0.621371192;
                                    break;
                                }
                            case windunits.ms:
                                {
                                    converted = speed * 0.277777778;
                                    break;
                                }
                            case windunits.kts:
                                {
                                    converted = speed * 0.539956803;
                                    break;
                                }
                        }
                        break;
                    }
              
                case windunits.kts:
                    {
                        switch (userunits.wunit)
                        {
                            case windunits.mph:
                                {
                                    converted = speed * 1.15077945;
                                    break;
                                }
                            case windunits.kph:
                                {
                                    converted = speed * 1.852;
                                    break;
                                }
                            case windunits.ms:
                                {
                                    converted = speed * 0.514444444;
                                    break;
                                }
                        }
                        break;
                    }
            }

            return converted;
        }

        // options button clicked to popup window
        void unitsbutton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the unit dialog; its radio buttons drive the Checked handlers in the options
            // region.
            unitdialog.ShowDialog();
        }

        /// <summary>
        /// Ticks one radio button per quantity to match the given units; any pressure other than mb
        /// or inHg ticks hPa, and any wind other than m/s, km/h or knots ticks mph. The parameter
        /// hides the field of the same name.
        /// </summary>
        void SetCheckBoxes(unitstruct units)
        {
            if (units.tunit == tempunits.f)
            {
                frb.IsChecked = true;
            }
            else
            {
                crb.IsChecked = true;
            }

            if (units.punit == pressureunits.mb)
            {
                mbrb.IsChecked = true;
            }
            else if (units.punit == pressureunits.inHg)
            {
                inhgrb.IsChecked = true;
            }
            else
            {
                hparb.IsChecked = true;
            }

            if (units.runit == rainunits.inch)
            {
                inrb.IsChecked = true;
            }
            else
            {
                mmrb.IsChecked = true;
            }

            if (units.wunit == windunits.ms)
            {
                msrb.IsChecked = true;
            }
            else if (units.wunit == windunits.kph)
            {
                kmhrb.IsChecked = true;
            }
            else if (units.wunit == windunits.kts)
            {
                knrb.IsChecked = true;
            }
            else    // mph
            {
                mphrb.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns the application resource stored under key p as text, or an empty string when
        /// that key has no value.
        /// </summary>
        string GetParam(string p)
        {
            if (Application.Current.Resources[p] != null)
            {
                return Application.Current.Resources[p].ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Maps the station's unit strings to enum values, with unknown text falling back to mph,
        /// c, mb and mm. It also seeds the stored pressure readings with a value for the chosen
        /// unit, which the caller's parsing then overwrites.
        /// </summary>
        unitstruct GetUnits(string wunitstr, string tunitstr, string punitstr, string runitstr)
        {
            unitstruct u;

            switch (wunitstr)
            {
                case "km/h":
                    {
                        u.wunit = windunits.kph;
                        break;
                    }
                case "m/s":
                    {
                        u.wunit = windunits.ms;
                        break;
                    }
                case "kts":
                    {
                        u.wunit = windunits.kts;
                        break;
                    }
                default:
                    {
                        u.wunit = windunits.mph;
                        break;
                    }
            }

            switch (tunitstr)
            {
                case "F":
                    {
                        u.tunit = tempunits.f;
                        break;
                    }
                default:
                    {
                        u.tunit = tempunits.c;
                        break;
                    }
            }

            // Pressure "in" selects inHg and "hPa" selects hPa; anything else, including "mb",
            // selects mb.
            switch (punitstr)
            {
                case "in":
                    {
                        u.punit = pressureunits.inHg;
                        pressure = 28;
                        pressMin = 28;
                        pressMax = 28;
                        break;
                    }
                case "hPa":
                    {
                        u.punit = pressureunits.hPa;
                        pressure = 950;
                        pressMin = 950;
                        pressMax = 950;
                        break;
                    }
                default:
                    {
                        u.punit = pressureunits.mb;
                        pressure = 950;
                        pressMin = 950;
                        pressMax = 950;
                        break;
                    }
            }

            // Rain "in" selects inches; anything else is mm.
            switch (runitstr)
            {
                case "in":
                    {
                        u.runit = rainunits.inch;
                        break;
                    }
                default:
                    {
                        u.runit = rainunits.mm;
                        break;
                    }
            }
            return u;
        }

        /// <summary>
        /// Shows the assembly version, then starts the asynchronous read of the XML settings file;
        /// polling starts only when that read completes in wc_OpenReadCompleted.
        /// </summary>
        void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // set the version string on the page
            string AssemblyInfo = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            System.Reflection.AssemblyName assemblyName = new AssemblyName(AssemblyInfo);
            // The version is the four-part version taken from the running assembly's full name.
            powered.Text = "Powered by Cumulus RealTime " + assemblyName.Version.ToString();
            // start loading the configuration file

            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            // A relative URI, resolved against the application's location; the random query value
            // makes each load's URL distinct.
            wc.OpenReadAsync(new Uri("CumulusRealtime.xml?Unused=" + random.Next().ToString(), UriKind.Relative));
            myTextBlock.Text = ("Reading...");

        }

        /// <summary>
        /// Applies the settings file over built-in defaults, colours the text and background, then
        /// creates the poll client and timer. On a read error it shows the message and returns, so
        /// polling never starts.
        /// </summary>
        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            //you must test for the error state first

            myTextBlock.Text = "Done";
            if (e.Error != null)
            {
                myTextBlock.Text = e.Error.Message;
                return;
            }

            // Defaults used when the file lacks an element; each element that is present replaces
            // one of them.
            RealtimeURL = "http://weather.example/weather/realtime.txt";
            updateintervalsecs = 5;
            sitename = "Weather";
            
                Stream stream = e.Result;
                // A malformed file makes Load throw here, and the timer below is never created.
                XDocument xmlfile = XDocument.Load(stream);
                stream.Close();

                // Every element named initialisation at any depth is applied in document order, so
                // a later one overrides an earlier one for the same setting.
                var doc = from item in xmlfile.Descendants() where item.Name == "initialisation" select item;
                foreach (var item in doc)
                {
                    if (item.Element("realtimeURL") != null) RealtimeURL = item.Element("realtimeURL").Value;
                    if (item.Element("sitename") != null) sitename = item.Element("sitename").Value;
                    myTextBlock.Text = sitename + "- please wait...";
                    if (item.Element("interval") != null)
                    {
                        string s = item.Element("interval").Value;
                        // Parsed with the current culture; non-numeric text throws and stops the
                        // rest of the setup.
                        updateintervalsecs = Convert.ToInt32(s);
                    }

                    if (item.Element("gustlabel") != null) gustlabel.Text = item.Element("gustlabel").Value;
                    if (item.Element("windlabel") != null) windlabel.Text = item.Element("windlabel").Value;
                    if (item.Element("winddirlabel") != null) winddirlabel.Text = item.Element("winddirlabel").Value;
                    if (item.Element("templabel") != null) tempgaugelabel.Text = item.Element("templabel").Value;
                    if (item.Element("dewpointlabel") != null) dpgaugelabel.Text = item.Element("dewpointlabel").Value;
                    if (item.Element("windchilllabel") != null) wcgaugelabel.Text = item.Element("windchilllabel").Value;
                    if (item.Element("humiditylabel") != null) humiditylabel.Text = item.Element("humiditylabel").Value;
                    if (item.Element("pressurelabel") != null) barometerlabel.Text = item.Element("pressurelabel").Value;
                    if (item.Element("dailyrainlabel") != null) raintodaylabel.Text = item.Element("dailyrainlabel").Value;
                    if (item.Element("monthlyrainlabel") != null) rainmonthlabel.Text = item.Element("monthlyrainlabel").Value;
                    if (item.Element("annualrainlabel") != null) rainyearlabel.Text = item.Element("annualrainlabel").Value;
                    if (item.Element("fullscreenlabel") != null) fsbutton.Content = item.Element("fullscreenlabel").Value;

                    // The top colour is the gradient stop at offset 0, and the bottom colour is the
                    // stop at offset 1.
                    if (item.Element("backgroundtopcolour") != null) backtopcolour = item.Element("backgroundtopcolour").Value;
                    if (item.Element("backgroundbottomcolour") != null) backbottomcolour = item.Element("backgroundbottomcolour").Value;

                    if (item.Element("fontcolour") != null)
                    {
                        // Expects six hex digits as red, green and blue pairs; text that is too
                        // short or not hex throws inside the try and leaves white.
                        string fc = item.Element("fontcolour").Value;
                        Color labelcolor;
                        try
                        {
                            labelcolor = Color.FromArgb(255, Convert.ToByte(fc.Substring(0, 2), 16), Convert.ToByte(fc.Substring(2, 2), 16), Convert.ToByte(fc.Substring(4, 2), 16));
                        }
                        catch (Exception)
                        {
                            labelcolor = Colors.White;
                        }
                        // A single brush shared by all the labels and scale labels set below.
                        SolidColorBrush sLabelBrush = new SolidColorBrush(labelcolor);
                        // update all the foreground colours
                        myTextBlock.Foreground = sLabelBrush;

                        tempgaugelabel.Foreground=sLabelBrush;
                        tempvaluelabel.Foreground=sLabelBrush;
                        tempunitlabel.Foreground=sLabelBrush;
                        temptrendvaluelabel.Foreground=sLabelBrush;
                        temptrendunitlabel.Foreground=sLabelBrush;
                        dpgaugelabel.Foreground=sLabelBrush;
                        dpvaluelabel.Foreground=sLabelBrush;
                        dpunitlabel.Foreground=sLabelBrush;
                        wcgaugelabel.Foreground=sLabelBrush;
                        wcvaluelabel.Foreground=sLabelBrush;
                        wcunitlabel.Foreground=sLabelBrush;
                        humiditylabel.Foreground=sLabelBrush;
                        humvaluelabel.Foreground=sLabelBrush;
                        humunitlabel.Foreground=sLabelBrush;
                        barometerlabel.Foreground=sLabelBrush;
                        barvaluelabel.Foreground=sLabelBrush;
                        barunitlabel.Foreground=sLabelBrush;
                        presstrendvaluelabel.Foreground=sLabelBrush;
                        presstrendunitlabel.Foreground=sLabelBrush;
                        raintodaylabel.Foreground=sLabelBrush;
                        raintodayvaluelabel.Foreground=sLabelBrush;
                        raintodayunitlabel.Foreground=sLabelBrush;
                        rainmonthlabel.Foreground=sLabelBrush;
                        rainmonthvaluelabel.Foreground=sLabelBrush;
                        rainmonthunitlabel.Foreground=sLabelBrush;
                        rainyearlabel.Foreground=sLabelBrush;
                        rainyearvaluelabel.Foreground=sLabelBrush;
                        rainyearunitlabel.Foreground = sLabelBrush;
                        powered.Foreground = sLabelBrush;

                        templinearScale.Label.Foreground = sLabelBrush;
                        dewpointScale.Label.Foreground = sLabelBrush;
                        windchillScale.Label.Foreground = sLabelBrush;

                        humidityScale.Label.Foreground = sLabelBrush;
                        humidityScale.Min = 1;//bugfix for value of 0
                        humidityScale.Min = 0;
                        barometerScale.Label.Foreground = sLabelBrush;
                        raintodayScale.Label.Foreground = sLabelBrush;
                        raintodayScale.Min = 1;
                        raintodayScale.Min = 0;
                        rainmonthScale.Label.Foreground = sLabelBrush;
                        rainmonthScale.Min = 1;
                        rainmonthScale.Min = 0;
                        rainyearScale.Label.Foreground = sLabelBrush;
                        rainyearScale.Min = 1;
                        rainyearScale.Min = 0;
                    }
                }
            

            // update background colours here also
            LinearGradientBrush background = new LinearGradientBrush();
            // A vertical gradient running from top centre to bottom centre.
            background.StartPoint = new Point(0.5, 0);
            background.EndPoint = new Point(0.5, 1);
            GradientStop gradientstop1 = new GradientStop();

            try
            {
                // Same pair-wise hex parse as the font colour; on failure the bottom stop is
                // black.
                gradientstop1.Color = Color.FromArgb(255, Convert.ToByte(backbottomcolour.Substring(0, 2), 16), Convert.ToByte(backbottomcolour.Substring(2, 2), 16), Convert.ToByte(backbottomcolour.Substring(4, 2), 16));
            }
            catch (Exception)
            {
                gradientstop1.Color = Color.FromArgb(255, 0, 0, 0);
                //use black
            }
            gradientstop1.Offset = 1;
            background.GradientStops.Add(gradientstop1);

            GradientStop gradientstop2 = new GradientStop();
            try
            {
                // On failure the top stop is grey.
                gradientstop2.Color = Color.FromArgb(255, Convert.ToByte(backtopcolour.Substring(0, 2), 16), Convert.ToByte(backtopcolour.Substring(2, 2), 16), Convert.ToByte(backtopcolour.Substring(4, 2), 16));
            }
            catch (Exception)
            {
                gradientstop2.Color = Color.FromArgb(255, 180, 180, 180);
                //use grey
            }
            gradientstop2.Offset =0;
            background.GradientStops.Add(gradientstop2);
            LayoutRoot.Background = background;

                // The poll client and timer are created only after the settings are applied, so
                // timer_Tick always has webClient and RealtimeURL.
                webClient = new WebClient();
                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);

                timer = new DispatcherTimer();
                //update time
                timer.Interval = TimeSpan.FromMilliseconds((updateintervalsecs * 1000));
                // Example: an interval of 5 gives 5000 ms. The first poll runs after one full
                // interval, not at once.
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
        }

        /// <summary>
        /// Toggles the host between full-screen and windowed display.
        /// </summary>
        void fsbuttonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Application.Current.Host.Content.IsFullScreen)
                Application.Current.Host.Content.IsFullScreen = false;
            else
                Application.Current.Host.Content.IsFullScreen = true;
        }

        /// <summary>
        /// Animates the direction needle from wherever it is now to the new heading.
        /// </summary>
        void SetNewValue(double newValue)
        {
            CreateAndRunAnimation(winddirneedle.Value, newValue);
        }

        /// <summary>
        /// Builds a storyboard with one animation that drives the direction needle's Value from
        /// fromValue to toValue; an unset (NaN) start is treated as 0.
        /// </summary>
        Storyboard CreateAnimation(double fromValue, double toValue, Duration duration)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = duration;

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(animation, winddirneedle);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(Needle.Value)"));

            animation.From = double.IsNaN(fromValue) ? 0 : fromValue;
            animation.To = toValue;

            return storyboard;
        }

        /// <summary>
        /// Picks the shorter way round the dial: a change of more than 180 degrees is split at
        /// north into two one-second legs, and anything else is one two-second move.
        /// </summary>
        void CreateAndRunAnimation(double fromValue, double toValue)
        {
            double absDif = Math.Abs(toValue - fromValue);
            Duration duration;
            if (absDif > 180)
            {
                doubleAnimation = true;
                // Example: 10 to 350 runs 10 to 0, then 360 to 350.
                if (toValue > 180)
                {
                    secondFromValue = 360;
                    secondToValue = toValue;
                    toValue = 0;
                }
                else if (fromValue > 180)
                {
                    // Example: 350 to 10 runs 350 to 360, then 0 to 10.
                    secondFromValue = 0;
                    secondToValue = toValue;
                    toValue = 360;
                }
                duration = new Duration(TimeSpan.FromSeconds(1));
            }
            else
            {
                doubleAnimation = false;
                duration = new Duration(TimeSpan.FromSeconds(2));
            }

            Storyboard storyboard = CreateAnimation(fromValue, toValue, duration);
            // On completion it either starts the second leg or, for a single move, adds the chart
            // points.
            storyboard.Completed += new EventHandler(Storyboard_Completed);
            storyboard.Begin();
        }

        /// <summary>
        /// Reads the shared doubleAnimation flag and second-leg values, as set by the latest
        /// CreateAndRunAnimation call.
        /// </summary>
        void Storyboard_Completed(object sender, EventArgs e)
        {
            if (doubleAnimation)
            {
                Duration duration = new Duration(TimeSpan.FromSeconds(1));
                Storyboard storyboard2 = CreateAnimation(secondFromValue, secondToValue, duration);
                storyboard2.Completed += new EventHandler(storyboard2_Completed);
                storyboard2.Begin();
            }
            else
            {
                AddChartPoints();
            }
        }

        /// <summary>
        /// Chart points for a split move are added only after its second leg ends.
        /// </summary>
        void storyboard2_Completed(object sender, EventArgs e)
        {
            AddChartPoints();
        }


        /// <summary>
        /// Looks the name up on the page first, then in each gauge and the chart in turn, and
        /// returns the first match or null. Declared new, so it runs only when called through a
        /// Page reference, not through a base-class one.
        /// </summary>
        public new object FindName(string name)
        {
            object obj = base.FindName(name);
            if (obj == null)
            {
            obj = this.GustGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.WindGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.WindDirGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.tempGauge.FindName(name);
            }

            if (obj == null)
            {
                obj = this.dewpointGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.windchillGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.humidityGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.barometerGauge.FindName(name);
            }

            if (obj == null)
            {
                obj = this.raintodayGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.rainmonthGauge.FindName(name);
            }
            if (obj == null)
            {
                obj = this.rainyearGauge.FindName(name);
            }

            if (obj == null)
            {
                obj = this.windChart.FindName(name);
            }
            return obj;
        }
        #region options code
        /// <summary>
        /// Each Checked handler records the visitor's unit, rebuilds the scales for it and redraws
        /// the stored readings; those readings stay in station units, so switching loses no data.
        /// </summary>
        void mphrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.wunit = windunits.mph;
            SetWindUnits(windunits.mph);
            SetWindValues();
        }
        /// <summary>
        /// Clears all chart points, since they hold values converted to the old unit, then sets the
        /// labels, scale maximum, tick steps and upper band for both gust and wind.
        /// </summary>
        void SetWindUnits(windunits windunit)
        {
            gustDataSeries.Clear();
            peakgustDataSeries.Clear();
            windDataSeries.Clear();

            switch (windunit)
            {
                case windunits.ms:
                    gustunitlabel.Text = "m/s";
                    // Zeroing the band first keeps Min at or below Max through each assignment:
                    // e.g. from km/h (100 to 130) to m/s, setting Max to 40 straight away would
                    // leave Min at 100, above it.
                    ZeroGustRange();
                    gustscale.Max=40;
                    gustrange.Max=40;
                    gustrange.Min=30;
                    gustscale.MiddleTicks=5;
                    gustscale.MajorTicks=16;
                    gustscale.MajorTickStep=5;
                    
                    windunitlabel.Text = "m/s";
                    ZeroWindRange();
                    windscale.Max=40;
                    windrange.Max=40;
                    windrange.Min=30;
                    windscale.MiddleTicks=5;
                    windscale.MajorTicks=16;
                    windscale.MajorTickStep=5;
                    break;
                // km/h and knots set only the tick step, so MajorTicks and MiddleTicks keep
                // whatever the previous unit left.
                case windunits.kph:
                    gustunitlabel.Text = "km/h";
                    ZeroGustRange();
                    gustscale.Max=130;
                    gustrange.Max=130;
                    gustrange.Min=100;
                    gustscale.MajorTickStep=10;
                    windunitlabel.Text = "km/h";
                    ZeroWindRange();
                    windscale.Max=130;
                    windrange.Max=130;
                    windrange.Min=100;
                    windscale.MajorTickStep=10;
                    break;
                case windunits.kts:
                    gustunitlabel.Text = "kts";
                    ZeroGustRange();
                    gustscale.Max=70;
                    gustrange.Max=70;
                    gustrange.Min=50;
                    gustscale.MajorTickStep=10;
                    windunitlabel.Text = "kts";
                    ZeroWindRange();
                    windscale.Max=70;
                    windrange.Max=70;
                    windrange.Min=50;
                    windscale.MajorTickStep=10;
                    break;
                default:
                    gustunitlabel.Text = "mph";
                    ZeroGustRange();
                    gustscale.Max=80;
                    gustrange.Max=80;
                    gustrange.Min=60;
                    gustscale.MajorTickStep=10;
                    gustscale.MajorTicks=8;
                    gustscale.MiddleTicks=5;
                    windunitlabel.Text = "mph";
                    ZeroWindRange();
                    windscale.Max=80;
                    windrange.Max=80;
                    windrange.Min=60;
                    windscale.MajorTickStep=10;
                    windscale.MajorTicks=8;
                    windscale.MiddleTicks=5;
                    break;
            }
        }

        void ZeroGustRange()
        {
            gustrange.Min = 0;
            gustrange.Max = 0;
        }

        void ZeroWindRange()
        {
            windrange.Min = 0;
            windrange.Max = 0;
        }

        /// <summary>
        /// Sets the unit labels, tick counts and each rain scale's start maximum, then Max = start
        /// x multiplier. Example: multiplier 2 gives today's scale 10 mm, or 2 in after a switch to
        /// inches.
        /// </summary>
        void SetRainUnits(rainunits rainunit)
        {
            switch (rainunit)
            {
                case rainunits.inch:
                    {
                        raintodayunitlabel.Text = "in";
                        // Inch start maxima are 1 for today, 4 for the month and 40 for the year;
                        // the mm branch uses 5, 50 and 500.
                        raintodaymaxstart = 1;
                        raintodayScale.Max = raintodaymaxstart * raintodaymaxmultiplier;
                        raintodayScale.MajorTicks = 2;
                        raintodayScale.MinorTicks = 10;

                        rainmonthunitlabel.Text = "in";
                        rainmonthmaxstart = 4;
                        rainmonthScale.Max = rainmonthmaxstart*rainmonthmaxmultiplier;
                        rainmonthScale.MajorTicks = 4;
                        rainmonthScale.MinorTicks = 4;

                        rainyearunitlabel.Text = "in";
                        rainyearmaxstart = 40;
                        rainyearScale.Max = rainyearmaxstart * rainyearmaxmultiplier;
                        rainyearScale.MajorTicks = 4;
                        rainyearScale.MinorTicks = 4;
                        break;
                    }

                default:
                    {
                        raintodayunitlabel.Text = "mm";
                        raintodaymaxstart = 5;
                        raintodayScale.Max = raintodaymaxstart * raintodaymaxmultiplier;
                        raintodayScale.MajorTicks = 10;
                        raintodayScale.MinorTicks = 1;

                        rainmonthunitlabel.Text = "mm";
                        rainmonthmaxstart = 50;
                        rainmonthScale.Max = rainmonthmaxstart * rainmonthmaxmultiplier;
                        rainmonthScale.MajorTicks = 10;
                        rainmonthScale.MinorTicks = 1;

                        rainyearunitlabel.Text = "mm";
                        rainyearmaxstart = 500;
                        rainyearScale.Max = rainyearmaxstart * rainyearmaxmultiplier;
                        rainyearScale.MajorTicks = 10;
                        rainyearScale.MinorTicks = 1;
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the unit labels and the barometer scale; Min and Max are assigned in an order that
        /// keeps Min below Max when moving between the 28 to 31 inHg range and the 950 to 1050
        /// range.
        /// </summary>
        void SetPressureUnits(pressureunits pressureunit)
        {
            switch (pressureunit)
            {
                case pressureunits.hPa:
                    barunitlabel.Text = "hPa";
                    presstrendunitlabel.Text = "hPa/hr";
                    barometerScale.MajorTickStep = 10;
                    barometerScale.MinorTicks = 5;
                    // Max comes first: coming from 28 to 31, setting Min to 950 first would put
                    // Min above Max.
                    barometerScale.Max = 1050;
                    barometerScale.Min = 950;
                    break;
                case pressureunits.mb:
                    barunitlabel.Text = "mb";
                    presstrendunitlabel.Text = "mb/hr";
                    barometerScale.MajorTickStep = 10;
                    barometerScale.MinorTicks = 5;
                    barometerScale.Max = 1050;
                    barometerScale.Min = 950;
                    break;
                case pressureunits.inHg:
                    barunitlabel.Text = "inHg";
                    // Min comes first: coming from 950 to 1050, setting Max to 31 first would put
                    // Max below Min.
                    barometerScale.Min = 28;
                    barometerScale.Max = 31;
                    barometerScale.MajorTickStep = 1;
                    barometerScale.MinorTicks = 10;
                    presstrendunitlabel.Text = "inHg/hr";
                    break;
            }
        }

        /// <summary>
        /// Resets the three temperature scales to the default range for the unit, -10 to 30 for °C
        /// and 0 to 80 for °F; SetTempMaxMin then adjusts them to the readings.
        /// </summary>
        void SetTempUnits(tempunits tempunit)
        {
            switch (tempunit)
            {
                case tempunits.f:
                    tempunitlabel.Text = "°F";
                    templinearScale.Min = 0;
                    templinearScale.Max = 80;
                    templinearScale.MajorTickStep = 20;
                    templinearScale.MinorTicks = 4;

                    dpunitlabel.Text = "°F";
                    dewpointScale.Min = 0;
                    dewpointScale.Max = 80;
                    dewpointScale.MajorTickStep = 20;
                    dewpointScale.MinorTicks = 4;

                    wcunitlabel.Text = "°F";
                    windchillScale.Min = 0;
                    windchillScale.Max = 80;
                    windchillScale.MajorTickStep = 20;
                    windchillScale.MinorTicks = 4;

                    temptrendunitlabel.Text = "°F/hr";
                    break;

                case tempunits.c:
                    tempunitlabel.Text = "°C";
                    templinearScale.Min = -10;
                    templinearScale.Max = 30;
                    templinearScale.MajorTickStep = 10;
                    templinearScale.MinorTicks = 5;

                    dpunitlabel.Text = "°C";
                    dewpointScale.Min = -10;
                    dewpointScale.Max = 30;
                    dewpointScale.MajorTickStep = 10;
                    dewpointScale.MinorTicks = 5;

                    wcunitlabel.Text = "°C";
                    windchillScale.Min = -10;
                    windchillScale.Max = 30;
                    windchillScale.MajorTickStep = 10;
                    windchillScale.MinorTicks = 5;

                    temptrendunitlabel.Text = "°C/hr";
                    break;
            }
        }

        /// <summary>
        /// Chooses one lower and one upper bound from fixed steps and applies them to all three
        /// temperature scales. The lower bound follows the lowest of the day's minimum, wind chill
        /// and dew point; the upper bound follows the day's maximum.
        /// </summary>
        void SetTempMaxMin(tempunits tempunit)
        {
            // The readings are converted, so the thresholds are compared in the unit shown.
            double minTemp = ConvertTemp(Math.Min(tempMin, Math.Min(windChill, dewPoint)));
            // This local hides the field, hence this.tempMax on the right.
            double tempMax = ConvertTemp(this.tempMax);

            switch (tempunit)
            {
                case tempunits.f:
                    // Example in °F: a low of -10 gives -30, and a high of 105 gives 120.
                    if (minTemp < -30)
                    {
                        templinearScale.Min = -50;
                        dewpointScale.Min = -50;
                        windchillScale.Min = -50;
                    }
                    else if (minTemp < 0)
                    {
                        templinearScale.Min = -30;
                        dewpointScale.Min = -30;
                        windchillScale.Min = -30;
                    }
                    else
                    {
                        templinearScale.Min = 0;
                        dewpointScale.Min = 0;
                        windchillScale.Min = 0;
                    }

                    // The thresholds are strict: a high of exactly 80 keeps the top at 80.
                    if (tempMax > 120)
                    {
                        templinearScale.Max = 150;
                        dewpointScale.Max = 150;
                        windchillScale.Max = 150;
                    }
                    else if (tempMax > 100)
                    {
                        templinearScale.Max = 120;
                        dewpointScale.Max = 120;
                        windchillScale.Max = 120;
                    }
                    else if (tempMax > 80)
                    {
                        templinearScale.Max = 100;
                        dewpointScale.Max = 100;
                        windchillScale.Max = 100;
                    }
                    else
                    {
                        templinearScale.Max = 80;
                        dewpointScale.Max = 80;
                        windchillScale.Max = 80;
                    }
                    break;

                case tempunits.c:
                    // Example in °C: a low of -15 gives -30 and a high of 35 gives 40; a high of
                    // exactly 30 keeps 30.
                    if (minTemp < -30)
                    {
                        templinearScale.Min = -50;
                        dewpointScale.Min = -50;
                        windchillScale.Min = -50;
                    }
                    else if (minTemp < -10)
                    {
                        templinearScale.Min = -30;
                        dewpointScale.Min = -30;
                        windchillScale.Min = -30;
                    }
                    else
                    {
                        templinearScale.Min = -10;
                        dewpointScale.Min = -10;
                        windchillScale.Min = -10;
                    }

                    if (tempMax > 50)
                    {
                        templinearScale.Max = 60;
                        dewpointScale.Max = 60;
                        windchillScale.Max = 60;
                    }
                    else if (tempMax > 40)
                    {
                        templinearScale.Max = 50;
                        dewpointScale.Max = 50;
                        windchillScale.Max = 50;
                    }
                    else if (tempMax > 30)
                    {
                        templinearScale.Max = 40;
                        dewpointScale.Max = 40;
                        windchillScale.Max = 40;
                    }
                    else
                    {
                        templinearScale.Max = 30;
                        dewpointScale.Max = 30;
                        windchillScale.Max = 30;
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike the other handlers, the scale and value updates are queued on the dispatcher, so
        /// they run after this Checked event has finished.
        /// </summary>
        void kmhrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.wunit = windunits.kph;
            base.Dispatcher.BeginInvoke(() =>
            {
                SetWindUnits(windunits.kph);
                SetWindValues();
            });
        }

        void msrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.wunit = windunits.ms;
            SetWindUnits(windunits.ms);
            SetWindValues();
        }

        void knrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.wunit = windunits.kts;
            SetWindUnits(windunits.kts);
            SetWindValues();
        }

        /// <summary>
        /// SetTempUnits resets the scales to their defaults before SetTempValues runs SetTempMaxMin
        /// again; in the reverse order the defaults would overwrite the resized range.
        /// </summary>
        void crb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.tunit = tempunits.c;
            SetTempUnits(tempunits.c);
            SetTempValues();
        }

        void frb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.tunit = tempunits.f;
            SetTempUnits(tempunits.f);
            SetTempValues();
        }

        void mbrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.punit = pressureunits.mb;
            SetPressureUnits(pressureunits.mb);
            SetPressureValues();
        }

        void hparb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.punit = pressureunits.hPa;
            SetPressureUnits(pressureunits.hPa);
            SetPressureValues();
        }

        void inhgrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.punit = pressureunits.inHg;
            SetPressureUnits(pressureunits.inHg);
            SetPressureValues();
        }

        /// <summary>
        /// Switching rain units rebuilds the scale maxima from start x multiplier; the doubling
        /// loops run again only on the next reading.
        /// </summary>
        void mmrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.runit = rainunits.mm;
            SetRainUnits(rainunits.mm);
            SetRainValues();
        }

        void inrb_Checked(object sender, RoutedEventArgs e)
        {
            userunits.runit = rainunits.inch;
            SetRainUnits(rainunits.inch);
            SetRainValues();
        }
        #endregion
        #endregion   
    }
}
