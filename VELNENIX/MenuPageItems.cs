/*
 * Defines the menu's entries. MenuItem is a plain holder for display text, icon file, text colour,
 * the page type to open and an optional Action tag. MenuListData fills itself with fixed entries
 * in the order the list shows them.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace VELNENIX
{
    public class MenuItem
    {
        public MenuItem ()
		{
		}

        public string Title { get; set; }
        public string IconSource { get; set; }
        public Color TextColor { get; set; }
        /// <summary>
        /// Holds a page type, not a page instance, so no page is created while the menu data is
        /// built.
        /// </summary>
        public Type TargetType { get; set; }
        /// <summary>
        /// Left null on entries whose target page alone decides what to show.
        /// </summary>
        public string Action { get; set; }
	}

    public class MenuListData : List<MenuItem>
    {
        public MenuListData()
        {
            // Some titles are literals and others come from Strings. Editing Strings.MyAccount,
            // ShareUs, ContactUs or OrderHistory does not change these menu titles.
            Add(new MenuItem() { Title = "My Bags", IconSource = "home.png", TargetType = typeof(HomePage), TextColor = Colours.whiteFontColour });
            Add(new MenuItem() { Title = "Share Us", IconSource = "share.png", TargetType = typeof(ShareUsPage), TextColor = Colours.whiteFontColour });
            // Two entries share ElmeVikSitePage and two share HelpAboutPage, so Action is what
            // tells the target page which content to show; keep these values in step with whatever
            // compares against them.
            Add(new MenuItem() { Title = "ElmeVik", IconSource = "sendBag.png", TargetType = typeof(ElmeVikSitePage), TextColor = Colours.whiteFontColour, Action = "ElmeVik"});
            Add(new MenuItem() { Title = "Contact Us", IconSource = "contact.png", TargetType = typeof(ContactUsPage), TextColor = Colours.whiteFontColour });
            Add(new MenuItem() { Title = "My Account", IconSource = "account.png", TargetType = typeof(MyAccountPage), TextColor = Colours.whiteFontColour });
            Add(new MenuItem() { Title = "Order History", IconSource = "orderHistory.png", TargetType = typeof(OrderHistoryPage), TextColor = Colours.whiteFontColour });
            Add(new MenuItem() { Title = Strings.VisitWebsite, IconSource = "web.png", TargetType = typeof(ElmeVikSitePage), TextColor = Colours.whiteFontColour, Action = "VisitWebsite" });
            Add(new MenuItem() { Title = Strings.Help, IconSource = "help.png", TargetType = typeof(HelpAboutPage), TextColor = Colours.whiteFontColour, Action = "Help" });
            Add(new MenuItem() { Title = Strings.AboutUs, IconSource = "about.png", TargetType = typeof(HelpAboutPage), TextColor = Colours.whiteFontColour, Action = "About" });
            // The sign-out entry opens the sign-in page and is marked by its Action. Every entry
            // uses the same white text colour.
            Add(new MenuItem() { Title = Strings.LogOut, IconSource = "logout.png", TargetType = typeof(SignInPage), TextColor = Colours.whiteFontColour, Action = "LogOut" });
        }
    }
}
