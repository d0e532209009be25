namespace AccountHelper
{
	using System.Windows;
	using AccountHelper.Common;
	using AccountHelper.ViewModel;

    /// <summary>
    /// 页面ViewModel
    /// </summary>
    public class MvvmViewModelLocator
    {
        #region 单一实例

        private static MvvmViewModelLocator instance = null;
        private MainViewModel _mainVM;
        private SettingViewModel _settingVM;
        private NewChargeViewModel _newChargeVM;
        private ChartViewModel _chartVM;

        public MvvmViewModelLocator()
        {

        }

        /// <summary>
        /// Returns the instance XAML created under the "Locator" resource key, so code and bindings
        /// share the same cached view models; a separately constructed locator would hold its own
        /// set. Returns null if that resource is missing or of another type.
        /// </summary>
        public static MvvmViewModelLocator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Application.Current.Resources["Locator"] as MvvmViewModelLocator;
                }
                return instance;
            }
        }

        #endregion

        public static void Cleanup()
        {
        }

        /// <summary>
        /// 主界面ViewModel
        /// </summary>
        public MainViewModel MainVM
        {
            // Each view model is created on first access and then reused, so returning to a page
            // shows the same state. ChartVM alone is built anew on each access.
            get
            {
                return _mainVM ?? (_mainVM = new MainViewModel());
            }
        }


        /// <summary>
        /// 设置界面ViewModel
        /// </summary>
        public SettingViewModel SettingVM
        {
            get
            {
                return _settingVM ?? (_settingVM = new SettingViewModel());
            }
        }


        /// <summary>
        /// 新记录界面ViewModel
        /// </summary>
        public NewChargeViewModel NewChargeVM
        {
            get
            {
                return _newChargeVM ?? (_newChargeVM = new NewChargeViewModel());
            }
        }

        /// <summary>
        /// 图表查看ViewModel
        /// </summary>
        public ChartViewModel ChartVM
        {
            get
            {
                // 每次打开图表页都按当前合计重新生成，不沿用第一次打开时的数值
                return _chartVM = new ChartViewModel();
            }
        }
    }
}
