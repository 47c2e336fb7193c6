/*
 * Code-behind for the registration screen. The constructor resets the active page, binds a new
 * RegisterViewModel and builds the XAML controls. It then fills the reason picker, applies
 * platform styling and appends a newsletter checkbox whose changes are copied to the view model.
 * Reasons come from the view model, or from AccountService when the view model has none, and are
 * listed in priority order. Choosing a reason stores its Id on the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
    public partial class SignUpPage : ContentPage
    {
        private RegisterViewModel ViewModel
        {
            get { return BindingContext as RegisterViewModel; }
        }


        #region Constructor

        public SignUpPage()
        {
            Settings.ActivePage = CurrentPageEnum.Undefined;
            BindingContext = new RegisterViewModel();
             
            // Setup user interface
            InitializeComponent();
            // SetUpReasons is async void and is not awaited, so the constructor can return before
            // the reasons are fetched and the picker is filled.
            SetUpReasons();
            SetUpStyles();

            var chkSubscribe = new VELNENIXCheckBox
            {
                TextColor = Colours.EntryTextColour,
                DefaultText = Strings.SubscribeToNewsletter,
                BindingContext = ViewModel.SubscribeToNewsletter,
                StyleId = "chkSubscribe"
            };
            // The checkbox's BindingContext holds only the flag's value at construction, so this
            // handler pushes later changes back to the view model.
            chkSubscribe.PropertyChanged += checkbox_PropertyChanged;
            formLayout.Children.Add(chkSubscribe);
        }

        #endregion

        private async void SetUpReasons()
        {
            if(ViewModel.ReasonsForUsingUs == null)
            {
                await AccountService.Instance.GetReasonsForUsingUs();
                ViewModel.ReasonsForUsingUs = AccountService.Instance.ReasonsForUsingUs;
            }

            var reasons = ViewModel.ReasonsForUsingUs.ToList();

            if(reasons != null)
            {
                // OrderBy sorts ascending, so reasons with priorities 2 and 1 list the priority-1
                // reason first.
                foreach(var u in reasons.OrderBy(r => r.Priority))
                {
                    reasonForUsingUsPicker.Items.Add(u.Name);
                }

                reasonForUsingUsPicker.SelectedIndexChanged += (sender, args) => 
                {
                    if(reasonForUsingUsPicker.SelectedIndex != -1)
                    {
                        string reason = reasonForUsingUsPicker.Items[reasonForUsingUsPicker.SelectedIndex];
                        // This matches on display name, so if two reasons share a name, the first
                        // one in fetched (unsorted) order wins.
                        ViewModel.ReasonForUsingUsID = reasons.Where(r => r.Name == reason).First().Id;
                    }
                };
            }
        }
 
        private void SetUpStyles()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Hide the navigation bar
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = Strings.Register;
                NavigationPage.SetBackButtonTitle(this, "");
            }

            BackgroundColor = Colours.ElmeVikBlue;
            BackgroundImage = "gradient.jpg";
        }

        private void checkbox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ViewModel.SubscribeToNewsletter = cb.Checked;
        }
    }
}
