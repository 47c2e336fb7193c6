using System.ComponentModel;

namespace VELNENIX
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		public const string TitlePropertyName = "Title";

		public event PropertyChangedEventHandler PropertyChanged;

		bool isBusy;
		public bool IsBusy
		{
			get { return isBusy; }
			set { isBusy = value; OnPropertyChanged("IsBusy"); }
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
