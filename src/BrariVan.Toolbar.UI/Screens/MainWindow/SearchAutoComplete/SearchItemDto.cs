/*
 * Data for one search hit: a display name, the app key used to look up and launch the app, a
 * numeric id and an image view model. Each setter raises a change notification only when the new
 * value differs from the stored one.
 */
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
	public class SearchItemDto : NotifyPropertyChanged
	{
		private string _name;
		private string _appKey;
		private int _appId;
		private AppImageViewModel _appImageViewModel;
		
		public string Name
		{
			get { return _name; }
			set
			{
				if (value == _name) return;
				_name = value;
				OnPropertyChanged("Name");
			}
		}
		
		public string AppKey 
		{
			get { return _appKey; }
			set
			{
				if (value == _appKey) return;
				_appKey = value;
				OnPropertyChanged("AppKey");
			}
		}
		
		public int AppId 
		{
			get { return _appId; }
			set
			{
				if (value == _appId) return;
				_appId = value;
				OnPropertyChanged("AppId");
			}
		}

        public AppImageViewModel AppImageViewModel
        {
            get { return _appImageViewModel; }
            set
            {
                if (Equals(value, _appImageViewModel)) return;
                _appImageViewModel = value;
                OnPropertyChanged("AppImageViewModel");
            }
        }
	}
}
