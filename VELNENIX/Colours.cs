/*
 * Holds the app's fixed colour palette as static read-only Color fields, each parsed once from a
 * hex string when the class is first used.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public static class Colours
	{
		/// <summary>
		/// ElmeVikBlue, ButtonBackgroundColour and StandardButtonBackgroundColour hold the same hex
		/// value, so a change to that colour must be made in all three.
		/// </summary>
		public static readonly Color ElmeVikBlue = Color.FromHex ("#1E88E5");
		public static readonly Color mainFontColour = Color.FromHex ("#222222");
		public static readonly Color whiteFontColour = Color.White;
		/// <summary>
		/// The orange font, orange button and attention button colours share one hex value, while
		/// HighButtonBackgroundColour has a value of its own.
		/// </summary>
		public static readonly Color orangeFontColour = Color.FromHex ("#E8731A");
		public static readonly Color fadedFontColour = Color.FromHex ("#8C8C8C");

		public static readonly Color BackgroundColour = Color.White;
		public static readonly Color AlternateBackgroundColour = Color.FromHex ("#757575");
		public static readonly Color FormBackgroundColour = Color.White;

		public static readonly Color ButtonBackgroundColour = Color.FromHex ("#1E88E5");
		public static readonly Color ButtonOrangeBackgroundColour = Color.FromHex ("#E8731A");
		public static readonly Color AttentionButtonBackgroundColour = Color.FromHex ("#E8731A");
		public static readonly Color HighButtonBackgroundColour = Color.FromHex ("#D32F2F");
		public static readonly Color StandardButtonBackgroundColour = Color.FromHex ("#1E88E5");
		public static readonly Color ButtonTextColour = Color.White;
		public static readonly Color ButtonMainTextColour = Color.FromHex ("#222222");
		public static readonly Color ButtonShadowColour = Color.FromHex ("#1565C0");
		public static readonly Color ButtonAlternateShadowColour = Color.FromHex ("#616161");

		public static readonly Color CellSeparatorColour = Color.FromHex ("#DDDDDD");
		public static readonly Color CellSeparatorAlternateColour = Color.FromHex ("#BDBDBD");
		public static readonly Color CellSeparatorOtherAlternateColour = Color.FromHex ("#9E9E9E");

		/// <summary>
		/// EntryBackgroundColourDroid is a separate field but holds the same white as
		/// EntryBackgroundColour.
		/// </summary>
		public static readonly Color EntryBackgroundColour = Color.White;
		public static readonly Color EntryBackgroundColourDroid = Color.White;
		/// <summary>
		/// EntryTextColour repeats the value of mainFontColour, as ButtonMainTextColour does.
		/// </summary>
		public static readonly Color EntryTextColour = Color.FromHex ("#222222");
	}
}
