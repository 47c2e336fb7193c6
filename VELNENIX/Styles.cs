/*
 * Builds a fixed set of explicit Xamarin.Forms styles for labels, buttons, entries, pickers,
 * separators and the navigation bar. Each style is a static readonly field built once, the first
 * time the class is used. Its setter values come from Colours and from Device.OnPlatform, which
 * picks the iOS, Android or Windows Phone value at that moment. Styles that set BaseResourceKey
 * derive from the platform title or body style, and their own setters override what that base
 * supplies. Styles that target VELNENIXLabel, VELNENIXEntry or VELNENIXButton carry the Cervo font
 * and apply only to those controls or their subclasses.
 */
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using FontAttributes = Xamarin.Forms.FontAttributes;

namespace VELNENIX
{
	/// <summary>
	/// Holds only static fields and no instance state. One Style object is shared by every control
	/// it is assigned to, so a style's setters cannot be changed for one control without changing
	/// it for all of them.
	/// </summary>
	public class Styles
	{
		/// <summary>
		/// Sets only the text colour. The font family, size and other attributes come from the
		/// platform title style that TitleStyleKey names.
		/// </summary>
		public static readonly Style TitleFontLabel = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// A setter declared here overrides the same property if the base title style
					// also sets it.
					Property = Label.TextColorProperty,
					Value = Colours.mainFontColour,
				}
			}
		};

		/// <summary>
		/// This is the same as TitleFontLabel except for the white text colour, so font and size
		/// still come from the platform title style.
		/// </summary>
		public static readonly Style TitleFontLabelWhite = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.whiteFontColour,
				}
			}
		};

		/// <summary>
		/// This targets VELNENIXLabel but sets Label properties. That works because the bindable
		/// properties are inherited. The style can only be applied to VELNENIXLabel or its
		/// subclasses, not to a plain Label.
		/// </summary>
		public static readonly Style TitleFontVELNENIXLabel = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// Device.OnPlatform takes the iOS, Android and Windows Phone values in that
					// order. iOS gets the font's family name. Android gets null, which leaves the
					// family unset so the platform default font is used. Windows Phone gets an
					// asset path followed by "#" and the family name.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 27,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.mainFontColour
				},
				new Setter {
					Property = Label.VerticalTextAlignmentProperty,
					Value = TextAlignment.Center
				}
			}
		};

		/// <summary>
		/// This matches TitleFontVELNENIXLabel apart from the orange text colour. Nothing links the
		/// title variants, so a change to the font, the size of 27 or the alignment must be
		/// repeated in each of them.
		/// </summary>
		public static readonly Style TitleFontVELNENIXLabelOrange = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// Android again gets null here, so orange titles on Android use the default
					// font at size 27.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 27,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.orangeFontColour,
				},
				new Setter {
					Property = Label.VerticalTextAlignmentProperty,
					Value = TextAlignment.Center
				}
			}
		};

		/// <summary>
		/// Unlike the other title variants, this one sets VerticalOptions to EndAndExpand instead
		/// of VerticalTextAlignment. The label asks its parent layout for extra space and sits at
		/// the end of it, and its text keeps the default vertical alignment.
		/// </summary>
		public static readonly Style TitleFontVELNENIXLabelBlue = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// The font setter is the same as in the other title variants, so only the
					// colour and the vertical setter differ.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 27,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.ElmeVikBlue,
				},
				new Setter {
					Property = Label.VerticalOptionsProperty,
					Value = LayoutOptions.EndAndExpand
				}
			}
		};

		/// <summary>
		/// This is the white counterpart of TitleFontVELNENIXLabel: size 27, vertically centred
		/// text and Cervo on iOS and Windows Phone.
		/// </summary>
		public static readonly Style TitleFontVELNENIXLabelWhite = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// The Windows family name after "#" must match the family declared inside the
					// font file, or Windows Phone falls back to its default font.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 27,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.whiteFontColour,
				},
				new Setter {
					Property = Label.VerticalTextAlignmentProperty,
					Value = TextAlignment.Center
				}
			}
		};

		/// <summary>
		/// The two Landing styles are the title styles at font size 40 instead of 27. Everything
		/// else, including the base title style, is the same.
		/// </summary>
		public static readonly Style LandingTitleFontVELNENIXLabelWhite = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// With size 40 and a null family on Android, landing titles on Android show
					// the default font at this larger size.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 40,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.whiteFontColour,
				},
				new Setter {
					Property = Label.VerticalTextAlignmentProperty,
					Value = TextAlignment.Center
				}
			}
		};

		/// <summary>
		/// This is the orange landing variant. It matches LandingTitleFontVELNENIXLabelWhite except
		/// for the colour.
		/// </summary>
		public static readonly Style LandingTitleFontVELNENIXLabelOrange = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 40,
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.orangeFontColour,
				},
				new Setter {
					Property = Label.VerticalTextAlignmentProperty,
					Value = TextAlignment.Center
				}
			}
		};

		/// <summary>
		/// This one still derives from the title style rather than the body style, but it overrides
		/// the size to 16 and uses the faded colour. Any other attribute the title base sets stays
		/// in effect.
		/// </summary>
		public static readonly Style VELNENIXFontLabel = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					// Setter order inside a style does not matter, because each setter targets a
					// different property. Here the colour is listed before the size.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.fadedFontColour,
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 16
				}
			}
		};

		/// <summary>
		/// This adds Bold to the Cervo-Regular family at size 24 in the main colour. The bold face
		/// is requested through FontAttributes, not through a separate bold font file.
		/// </summary>
		public static readonly Style VELNENIXFontLabelBold = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.mainFontColour,
				},
				new Setter {
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 24
				}
			}
		};

		/// <summary>
		/// This is the same as VELNENIXFontLabelBold except that the text colour is ElmeVikBlue.
		/// </summary>
		public static readonly Style VELNENIXFontLabelBoldBlue = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.TitleStyleKey,
			Setters = {
				new Setter {
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.ElmeVikBlue,
				},
				new Setter {
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = 24
				}
			}
		};

		/// <summary>
		/// There is no BaseResourceKey, so only these three setters shape the button text. The size
		/// is 27 on iOS, 16 on Android and 27 on Windows Phone.
		/// </summary>
		public static readonly Style VELNENIXButtonTitleText = new Style (typeof(VELNENIXButton)) {
			Setters = {
				new Setter {
					// Button has its own bindable properties, so these setters use
					// Button.FontFamilyProperty and not the Label ones. Android again gets null
					// and the default font.
					Property = Button.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.whiteFontColour,
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (27, 16, 27)
				}
			}
		};

		/// <summary>
		/// All three OnPlatform slots hold the same Small named size, so the result equals a single
		/// GetNamedSize call for Label on the running platform. It is measured once, when the field
		/// is initialised.
		/// </summary>
		public static readonly Style StandardFontLabel = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					// The colour overrides the body style; the family and other attributes still
					// come from BodyStyleKey.
					Property = Label.TextColorProperty,
					Value = Colours.mainFontColour
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// This is StandardFontLabel with FontAttributes.Bold added.
		/// </summary>
		public static readonly Style StandardFontLabelBold = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.mainFontColour
				},
				new Setter {
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// This is the bold body label in the orange colour. It targets plain Label, so it does not
		/// set the Cervo family.
		/// </summary>
		public static readonly Style StandardFontLabelBoldOrange = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.orangeFontColour
				},
				new Setter {
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// This is the only body-based style that targets VELNENIXLabel and sets the Cervo family.
		/// Otherwise it matches StandardFontLabelBoldOrange.
		/// </summary>
		public static readonly Style StandardFontVELNENIXLabelBoldOrange = new Style (typeof(VELNENIXLabel)) {
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					// Android gets null here as well, so on Android this renders the same as
					// StandardFontLabelBoldOrange.
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform (
						"Cervo-Regular",
						null,
						"\\Assets\\Fonts\\CervoRegular.otf#Cervo-Regular")
				},
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.orangeFontColour
				},
				new Setter {
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// Only the colour is set, so the size comes from the body style. That size can differ from
		/// the explicit Small size used by the other Standard label styles.
		/// </summary>
		public static readonly Style StandardFontLabelWhite = new Style (typeof(Label)) { 
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.whiteFontColour,
				},
			}
		};

		/// <summary>
		/// Only the blue colour and the Small size are applied. The style adds no underline and no
		/// tap handling, so any link behaviour must be attached to the label separately.
		/// </summary>
		public static readonly Style StandardFontLabelHyperlink = new Style (typeof(Label)) {
			BaseResourceKey = Device.Styles.BodyStyleKey,
			Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Colours.ElmeVikBlue,
				},
				new Setter {
					Property = Label.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}

		};

		/// <summary>
		/// The background and the 1-unit border are both ElmeVikBlue, so the border blends into the
		/// fill. The size of 40 is a HeightRequest, which the parent layout may still override.
		/// </summary>
		public static readonly Style StandardButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					// The button font size is taken from Label's Small named size, not from
					// Button's, so button text matches the Standard label styles.
					Property = Button.BackgroundColorProperty,
					Value = Colours.ElmeVikBlue,
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.ButtonTextColour
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Colours.ElmeVikBlue
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 1
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				},
				new Setter {
					Property = Button.HeightRequestProperty,
					Value = 40
				}
			}
		};

		/// <summary>
		/// This has the same shape as StandardButtonStyle, with a different fill and a separate
		/// border colour that makes the 1-unit outline visible.
		/// </summary>
		public static readonly Style GreyBackgroundButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					Property = Button.BackgroundColorProperty,
					Value = Colours.AlternateBackgroundColour,
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.ButtonTextColour
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Colours.ButtonAlternateShadowColour
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 1
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				},
				new Setter {
					Property = Button.HeightRequestProperty,
					Value = 40
				}
			}
		};

		/// <summary>
		/// This is the orange-filled button. It shares the text colour, border colour, size and
		/// height of 40 with the grey style.
		/// </summary>
		public static readonly Style OrangeBackgroundButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					Property = Button.BackgroundColorProperty,
					Value = Colours.ButtonOrangeBackgroundColour
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.ButtonTextColour
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Colours.ButtonAlternateShadowColour
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 1
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				},
				new Setter {
					Property = Button.HeightRequestProperty,
					Value = 40
				}
			}
		};

		/// <summary>
		/// The background is transparent, but the 1-unit border is still drawn, so this gives an
		/// outlined button with text in the main font colour.
		/// </summary>
		public static readonly Style EmptyBackgroundButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					Property = Button.BackgroundColorProperty,
					Value = Color.Transparent,
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.mainFontColour
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Colours.ButtonAlternateShadowColour
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 1
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				},
				new Setter {
					Property = Button.HeightRequestProperty,
					Value = 40
				}
			}
		};

		/// <summary>
		/// The border is transparent and its width is 0, so only the text shows. No HeightRequest
		/// is set, so the height comes from the text and the platform.
		/// </summary>
		public static readonly Style FormTextButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					// This uses ButtonMainTextColour rather than the ButtonTextColour that the
					// filled buttons use.
					Property = Button.BackgroundColorProperty,
					Value = Color.Transparent,
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.ButtonMainTextColour
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Color.Transparent
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 0
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// This is FormTextButtonStyle with ElmeVikBlue text instead of ButtonMainTextColour.
		/// </summary>
		public static readonly Style FormTextBlueButtonStyle = new Style (typeof (Button)) {
			Setters = {
				new Setter {
					Property = Button.BackgroundColorProperty,
					Value = Color.Transparent,
				},
				new Setter {
					Property = Button.TextColorProperty,
					Value = Colours.ElmeVikBlue
				},
				new Setter {
					Property = Button.BorderColorProperty,
					Value = Color.Transparent
				},
				new Setter {
					Property = Button.BorderWidthProperty,
					Value = 0
				},
				new Setter {
					Property = Button.FontSizeProperty,
					Value = Device.OnPlatform (
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)),
						Device.GetNamedSize (NamedSize.Small, typeof (Label)))
				}
			}
		};

		/// <summary>
		/// OnPlatform&lt;int&gt; gives a HeightRequest of 1 on iOS and Windows Phone and 0 on
		/// Android. On Android the separator therefore asks for no height at all.
		/// </summary>
		public static readonly Style FormSeparatorBoxView = new Style (typeof (BoxView)) {
			Setters = {
				new Setter {
					// The colour takes effect only where the BoxView gets a non-zero height.
					Property = BoxView.ColorProperty,
					Value = Colours.CellSeparatorOtherAlternateColour
				},
				new Setter {
					Property = BoxView.HeightRequestProperty,
					Value = Device.OnPlatform<int> (1, 0, 1)
				}
			}
		};

		/// <summary>
		/// Device.OnPlatform selects a separate background colour for Android, while iOS and
		/// Windows Phone share EntryBackgroundColour.
		/// </summary>
		public static readonly Style StandardEntryStyle = new Style (typeof(Entry)) {
			Setters = {
				new Setter {
					Property = Entry.BackgroundColorProperty,
					Value = Device.OnPlatform(
						Colours.EntryBackgroundColour,
						Colours.EntryBackgroundColourDroid,
						Colours.EntryBackgroundColour)
				},
				new Setter {
					Property = Entry.TextColorProperty,
					Value = Colours.EntryTextColour
				}
			}
		};

		/// <summary>
		/// This has the same setters as StandardEntryStyle but targets VELNENIXEntry, because a
		/// style can only be applied to controls of its target type or a subclass of it.
		/// </summary>
		public static readonly Style StandardVELNENIXEntryStyle = new Style (typeof(VELNENIXEntry)) {
			Setters = {
				new Setter {
					Property = Entry.BackgroundColorProperty,
					Value = Device.OnPlatform(
						Colours.EntryBackgroundColour,
						Colours.EntryBackgroundColourDroid,
						Colours.EntryBackgroundColour)
				},
				new Setter {
					Property = Entry.TextColorProperty,
					Value = Colours.EntryTextColour
				}

			}
		};

		/// <summary>
		/// This keeps the standard entry background choice but makes both the typed text and the
		/// placeholder white, so the hint text and the entered text look the same.
		/// </summary>
		public static readonly Style WhiteVELNENIXEntryStyle = new Style (typeof(VELNENIXEntry)) {
			Setters = {
				new Setter {
					Property = Entry.BackgroundColorProperty,
					Value = Device.OnPlatform(
						Colours.EntryBackgroundColour,
						Colours.EntryBackgroundColourDroid,
						Colours.EntryBackgroundColour)
				},
				new Setter {
					Property = Entry.TextColorProperty,
					Value = Colours.whiteFontColour
				},
				new Setter {
					Property = Entry.PlaceholderColorProperty,
					Value = Colours.whiteFontColour
				}
			}
		};

		/// <summary>
		/// HeightRequestProperty is declared on VisualElement, so naming it through Entry refers to
		/// the same bindable property, and the setter applies to the Picker. Pickers request a
		/// height of 50, while the buttons here request 40.
		/// </summary>
		public static readonly Style StandardPickerStyle = new Style (typeof(Picker)) {
			Setters = {
				new Setter {
					Property = Picker.BackgroundColorProperty,
					Value = Device.OnPlatform(
						Colours.EntryBackgroundColour,
						Colours.EntryBackgroundColourDroid,
						Colours.EntryBackgroundColour)
				},
				new Setter {
					Property = Entry.HeightRequestProperty,
					Value = 50
				}
			}
		};

		/// <summary>
		/// This sets the bar background to ElmeVikBlue and the bar text to white. It affects only
		/// the NavigationPage it is assigned to, not the pages pushed inside it.
		/// </summary>
		public static readonly Style StandardNavPageStyle = new Style (typeof(NavigationPage)) {
			Setters = {
				new Setter {
					Property = NavigationPage.BarBackgroundColorProperty,
					Value = Colours.ElmeVikBlue
				},
				new Setter {
					Property = NavigationPage.BarTextColorProperty,
					Value = Colours.whiteFontColour
				}
			}
		};
	}
}
