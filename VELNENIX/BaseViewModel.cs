using System.ComponentModel;
using System.Text.RegularExpressions;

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

		/// <summary>
		/// The address pattern the forms check an email against, matched case-insensitively over the
		/// whole string.
		/// </summary>
		protected static bool IsValidEmail(string email)
		{
			return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
