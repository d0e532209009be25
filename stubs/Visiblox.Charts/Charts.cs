// Stand-in for the Visiblox.Charts library, written from this code base's callers (ChartViewModel,
// ChartView.xaml): a data series of points and a pie chart that takes one. It draws nothing; the
// host shows the chart's points.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Visiblox.Charts
{
    public class DataPoint<TX, TY>
    {
        public DataPoint(TX x, TY y)
        {
            X = x;
            Y = y;
        }

        public TX X { get; set; }
        public TY Y { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", X, Y);
        }
    }

    public class DataSeries<TX, TY> : ObservableCollection<DataPoint<TX, TY>>
    {
    }

    public class PieChart : Control
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register("Series", typeof(IEnumerable), typeof(PieChart), null);

        /// <summary>The points the pie shows, one slice each.</summary>
        public IEnumerable Series
        {
            get { return (IEnumerable)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }
    }
}
