using System;
using System.Collections.ObjectModel;
using AccountHelper.Model;
using AccountHelper.Common;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using AccountHelper.Languages;

namespace AccountHelper.ViewModel
{
    public class SettingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        // 用户设置
        private UserSettings _userDataSettings;
        public UserSettings UserDataSettings
        {
            get { return _userDataSettings; }

            set
            {
                //保存更改
                if (_userDataSettings != value)
                {
                    // Persists only when the reference changes, so assigning the same instance
                    // saves nothing and in-place edits to its fields are never written.
                    PersistHelper.SaveObjectToStorage<UserSettings>(value);
                }
                _userDataSettings = value;
                RaisePropertyChanged("UserDataSettings");
            }
        }

        private ObservableCollection<string> _backgroundImageList;

        private ObservableCollection<string> _languagesList;

        public SettingViewModel()
        {
            Init();
        }


        private void Init()
        {
            // Replaced right away by the stored copy on the next line, which is what the page
            // actually binds to.
            UserDataSettings = new UserSettings();
            // This assignment is what writes the loaded settings back through the setter, because
            // it differs from the fresh instance above.
            UserDataSettings = PersistHelper.LoadObjectFromStorage<UserSettings>();
            BackgroundImageList = new ObservableCollection<string>();
            BackgroundImageList.Clear();
            BackgroundImageList.Add("/AccountHelper;component/Images/Backgound/background1.jpg");
            BackgroundImageList.Add("/AccountHelper;component/Images/Backgound/background2.jpg");
            _languagesList = new ObservableCollection<string>();
            _languagesList.Clear();
            // Display names only; SettingsSelectIndex is the position in this list, so reordering
            // changes which language an index selects.
            _languagesList.Add("简体中文");
            _languagesList.Add("英文");
        }
        public ObservableCollection<string> BackgroundImageList
        {
            get { return _backgroundImageList; }
            set
            {
                _backgroundImageList = value;
                RaisePropertyChanged("BackgroundImageList");
            }
        }

        public ObservableCollection<string> LanguagesList
        {
            get { return _languagesList; }
            set
            {
                _languagesList = value;
                RaisePropertyChanged("LanguagesList");
            }
        }

        //图片透明度
        private double _backgroundOpacity;
        public double BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set { _backgroundOpacity = value; }
        }

        //图片画刷
        private Brush _backgroundImageBrush;
        public Brush BackgroundImageBrush
        {
            get { return _backgroundImageBrush; }
            set { _backgroundImageBrush = value; }
        }

        private int settingsSelectIndex;

        public int SettingsSelectIndex
        {
            get { return settingsSelectIndex; }
            set
            {
                settingsSelectIndex = value;
                RaisePropertyChanged("SettingsSelectIndex");
            }
        }

        private void UpdateBackgroundImage()
        {
            Color cv = (Color)Application.Current.Resources["PhoneForegroundColor"];

            string selectImage = UserDataSettings.SelectedBackgroundImage;
            ImageBrush bgImageB = new ImageBrush();
            bgImageB.ImageSource = new BitmapImage( new Uri(selectImage, UriKind.RelativeOrAbsolute));
            // "#DE000000" is the foreground of the light theme; a dark text colour means a light
            // background, so the image is kept fainter there.
            if (cv.ToString() == "#DE000000")
            {
                BackgroundOpacity = 0.3;
            }
            else
            {
                BackgroundOpacity = 0.5;
            }
            // The opacity field is set before the brush is built so both read the same value;
            // neither property raises change notification.
            bgImageB.Opacity = BackgroundOpacity;
            BackgroundImageBrush = bgImageB;
        }
    }
}
