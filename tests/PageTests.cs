/*
 * Drives the real App through the plug-in host and checks its text screen against a station feed
 * that each test sets up. A test opens a Station with settings text and a data line, waits through
 * Station.WaitFor until the rendered screen holds the expected lines, and clicks elements by name
 * through Plugin.Click. Reading is one full data line built from numbered fields, which one test
 * reuses and edits. Colours and brushes, which the text screen does not show, are read off the
 * live elements on the UI thread through Plugin.Invoke.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;

namespace CumulusRealtime.Tests
{
    // Each test starts the real App on the plug-in stand-in; the plug-in holds one app at a time, so
    // the tests of this one class run one after another.
    public class PageTests
    {
        /// <summary>
        /// Each pair is a field number and its text. The values reappear in the expected screen
        /// lines: field 2 "21.5" as tempvaluelabel and field 6 "12.7" as gustvaluelabel.
        /// </summary>
        static readonly string Reading = Station.Fields((1, "12:34:56"), (2, "21.5"), (3, "64"), (4, "14.2"), (5, "8.3"), (6, "12.7"), (7, "90"),
            (9, "3.2"), (10, "1012.4"), (13, "mph"), (14, "C"), (15, "mb"), (16, "mm"), (18, "1.5"), (19, "41.0"), (20, "250.5"),
            (24, "19.8"), (25, "-0.4"), (26, "23.0"), (28, "12.0"), (30, "15.0"), (32, "24.0"), (34, "1015.0"), (36, "1010.0"), (40, "18.0"));

        /// <summary>
        /// The casts need the named element to be a TextBlock with a solid foreground brush.
        /// Anything else throws on the UI thread, and Plugin.Invoke rethrows it into the test.
        /// </summary>
        static Color Foreground(string name)
        {
            return Plugin.Invoke(() => ((SolidColorBrush)((TextBlock)Application.Current.RootVisual.FindName(name)).Foreground).Color);
        }

        [Fact]
        public void SettingsFileSetsTitleLabelsAndColoursOrItsErrorShows()
        {
            // Colours are given as six hex digits RRGGBB, so FF8000 becomes alpha 255, red 255,
            // green 128 and blue 0, as the first assert checks.
            using (new Station("<sitename>Hilltop</sitename><gustlabel>Peak</gustlabel><fontcolour>FF8000</fontcolour>"
                + "<backgroundtopcolour>102030</backgroundtopcolour><backgroundbottomcolour>405060</backgroundbottomcolour>", null))
            {
                Station.WaitFor("myTextBlock: Hilltop- please wait...", "gustlabel: Peak");
                Assert.Equal(Color.FromArgb(255, 255, 128, 0), Foreground("tempgaugelabel"));
                // The stops are sorted by offset before comparing, so the order in which the page
                // adds them doesn't matter. The top colour must sit at 0 and the bottom colour at
                // 1.
                var stops = Plugin.Invoke(() => ((LinearGradientBrush)((Grid)Application.Current.RootVisual.FindName("LayoutRoot")).Background).GradientStops);
                Assert.Equal(new[] { (0.0, Color.FromArgb(255, 0x10, 0x20, 0x30)), (1.0, Color.FromArgb(255, 0x40, 0x50, 0x60)) },
                    stops.Select(stop => (stop.Offset, stop.Color)).OrderBy(stop => stop.Offset));
            }
            // With no settings text the request fails, and the web error's message takes the title
            // line in place of the site name.
            using (new Station(null, null))
            {
                Station.WaitFor("myTextBlock: The remote server returned an error: (404) Not Found.");
            }
            // A colour that is not hex, such as orange, leaves the label white rather than
            // stopping the load; the site name still shows.
            using (new Station("<sitename>Hilltop</sitename><fontcolour>orange</fontcolour>", null))
            {
                Station.WaitFor("myTextBlock: Hilltop- please wait...");
                Assert.Equal(Colors.White, Foreground("tempgaugelabel"));
            }
        }

        [Fact]
        public void GoodLineSetsEveryReadingAndShortLineChangesNothing()
        {
            using (Station station = new Station("<sitename>Hilltop</sitename>", Reading))
            {
                // Values that the page prints as given keep their field text. Pressure and rain
                // get two decimals and the pressure trend gets a sign: 1012.4 shows as 1012.40 and
                // 1.5 as +1.50.
                string[] screen = Station.WaitFor("myTextBlock: Hilltop - 12:34:56", "gustvaluelabel: 12.7", "windvaluelabel: 8.3",
                    "tempvaluelabel: 21.5", "temptrendvaluelabel: -0.4", "dpvaluelabel: 14.2", "wcvaluelabel: 19.8", "humvaluelabel: 64",
                    "barvaluelabel: 1012.40", "presstrendvaluelabel: +1.50", "raintodayvaluelabel: 3.20", "rainmonthvaluelabel: 41.00",
                    "rainyearvaluelabel: 250.50", "unitsbutton: Units");
                // Once a reading arrives the loading window is closed. A RadWindow shows only
                // while open, so its header line leaves the screen.
                Assert.DoesNotContain("loadingwindow: Loading", screen);

                // Take(47) keeps only the first 47 space-separated fields, which makes the line
                // short, and the line also carries a new time and temperature. The screen must
                // keep 12:34:56 and 21.5 after three more requests.
                station.Line = string.Join(" ", Reading.Replace("12:34:56", "12:35:00").Replace("21.5", "25.0").Split(' ').Take(47));
                station.WaitForRequests(3);
                Station.WaitFor("myTextBlock: Hilltop - 12:34:56", "tempvaluelabel: 21.5");

                // An empty file, as while the station uploads it, is dropped too; the plug-in
                // reports no exception from the handler.
                TextWriter standardError = Console.Error;
                StringWriter errors = new StringWriter();
                Console.SetError(errors);
                station.Line = "";
                station.WaitForRequests(3);
                // Standard error is restored before the assert, so a failing assert does not leave
                // the later tests writing into the StringWriter.
                Console.SetError(standardError);
                Assert.Equal("", errors.ToString());
                Station.WaitFor("myTextBlock: Hilltop - 12:34:56", "tempvaluelabel: 21.5");
            }
        }

        [Fact]
        public void WindDirectionNeedleRunsToTheBearingTheShortWayAcrossNorth()
        {
            // One poll each, so that no later poll moves the needle on.
            using (Station station = new Station("", null))
            {
                station.Once = true;
                station.Line = Station.Fields((7, "350"));
                Station.WaitFor("winddirneedle: 350", "winddirvaluelabel: 350");
                station.Line = Station.Fields((7, "5"));
                // Crossing north from 350 to 5, the needle must end at the plain bearing 5. The
                // label pads the bearing to three digits, so 5 shows as 005.
                Station.WaitFor("winddirneedle: 5", "winddirvaluelabel: 005");
            }
        }

        [Fact]
        public void WindChartGetsAPointPerPollAndAWindUnitChangeEmptiesIt()
        {
            // Fields 5, 6 and 40 feed the three series: Wind Speed ends at 8.3, Wind Gust at 12.7
            // and Peak Gust at 18.
            using (Station station = new Station("", Station.Fields((5, "8.3"), (6, "12.7"), (7, "90"), (40, "18"))))
            {
                station.WaitForRequests(2);
                station.Line = null;
                station.WaitForRequests(2);
                // Each series is expected to hold one point for each reading the station has
                // served, so the count is read from station.Served rather than fixed.
                Station.WaitFor("windChart: Wind Gust: " + station.Served + " points, last 12.7",
                    "windChart: Peak Gust: " + station.Served + " points, last 18", "windChart: Wind Speed: " + station.Served + " points, last 8.3");

                Plugin.Click("unitsbutton");
                Plugin.Click("kmhrb");
                // Choosing km/h in the units dialog empties all three series, so mph points are
                // not mixed with points in the new unit.
                Station.WaitFor("windChart: Wind Gust: 0 points", "windChart: Peak Gust: 0 points", "windChart: Wind Speed: 0 points");
            }
        }

        [Fact]
        public void UnitsDialogConvertsWindTemperaturePressureAndRain()
        {
            using (new Station("", Station.Fields((2, "20"), (6, "10"), (9, "25.4"), (10, "1013"))))
            {
                Station.WaitFor("unitsbutton: Units");
                Plugin.Click("unitsbutton");
                Station.WaitFor("unitdialog: Units", "mphrb: mph (checked)", "crb: °C (checked)", "mbrb: mb (checked)", "mmrb: mm (checked)");
                foreach (string radioButton in new[] { "kmhrb", "frb", "inhgrb", "inrb" })
                {
                    Plugin.Click(radioButton);
                }
                // Worked conversions: 10 mph × 1.609 is 16.09, shown as 16.1 km/h. 20 °C × 9/5 +
                // 32 is 68.0 °F. 1013 mb is about 29.91 inHg, and 25.4 mm is 1.00 in.
                Station.WaitFor("gustvaluelabel: 16.1", "gustunitlabel: km/h", "tempvaluelabel: 68.0", "tempunitlabel: °F",
                    "barvaluelabel: 29.91", "barunitlabel: inHg", "raintodayvaluelabel: 1.00", "raintodayunitlabel: in");
            }
        }

        [Fact]
        public void FullScreenButtonTurnsItOnAndOff()
        {
            using (new Station("", null))
            {
                Plugin.Click("fsbutton");
                // Each click toggles full screen, which the host's text screen shows as an extra
                // line "full screen".
                Assert.Contains("full screen", Plugin.Render().Split('\n'));
                Plugin.Click("fsbutton");
                Assert.DoesNotContain("full screen", Plugin.Render().Split('\n'));
            }
        }

        [Fact]
        public void TemperatureScalesTakeTheirBoundsFromTheDaysLowAndHighInTheShownUnit()
        {
            using (Station station = new Station("", Station.Fields((14, "C"), (26, "55"))))
            {
                // Field 14 names the feed's temperature unit and field 26 the day's high. A 55 °C
                // high gives scales of -10..60 on all three temperature gauges.
                Station.WaitFor("templinearScale: -10..60", "dewpointScale: -10..60", "windchillScale: -10..60");
                // 45 °C is 113 °F and -5 °C is 23 °F.
                station.Line = Station.Fields((14, "C"), (26, "45"), (28, "-5"));
                Plugin.Click("frb");
                Station.WaitFor("tempunitlabel: °F", "templinearScale: 0..120", "dewpointScale: 0..120", "windchillScale: 0..120");
            }
            using (new Station("", Station.Fields((14, "F"), (26, "125"))))
            {
                // A feed already in °F with a high of 125 gives 0..150 without any unit change.
                Station.WaitFor("templinearScale: 0..150", "dewpointScale: 0..150", "windchillScale: 0..150");
            }
        }

        [Fact]
        public void RainScaleDoublesUntilTheTotalFitsOnTheFirstPoll()
        {
            using (Station station = new Station("", null))
            {
                station.Once = true;
                station.Line = Station.Fields((9, "25"));
                // Only one poll is made, so the 0..40 read here is the bound chosen on the first
                // poll, the doubled maximum that first holds 25.
                Station.WaitFor("raintodayvaluelabel: 25.00", "raintodayScale: 0..40");
            }
        }
    }
}
