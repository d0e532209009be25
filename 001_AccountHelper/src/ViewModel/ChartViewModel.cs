namespace AccountHelper.ViewModel
{
    #region

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Visiblox.Charts;
    using AccountHelper.Model;
    using AccountHelper.Common;
    using System.Windows;
    using System;

    #endregion

    /// <summary>
    /// 图表页面绑定
    /// </summary>
    public class ChartViewModel : ViewModelBase
    {
        private DataSeries<string, double> series;

        public double TotalCharge { get; set; }
        public double TotalCost { get; set; }

        /// <summary>
        /// Values are read when the view model is built. The locator builds a new instance each time
        /// the chart page opens, so the chart shows the current user's totals at that moment.
        /// </summary>
        public ChartViewModel()
        {
            series = new DataSeries<string, double>();
            series.Add(new DataPoint<string, double>("收入", App.CurrentUser.CurCharge));
            // CurCost 以负数累计，饼图取支出的金额（正数）
            series.Add(new DataPoint<string, double>("支出", Math.Abs(App.CurrentUser.CurCost)));
        }




        public DataSeries<string, double> Series
        {
            get
            {
                return this.series;
            }
            set
            {
                this.series = value;
                RaisePropertyChanged("Series");
            }
        }
    }
}
