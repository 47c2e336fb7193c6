/*
 * Holds app-wide state in static members. The authentication token and its expiry go through the
 * Plugin.Settings store, so they persist between launches. Every other property is an ordinary
 * static value kept only in memory for the life of the process.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;

namespace VELNENIX {
    public static class Settings
    {
        private const string TokenExpirationKey = "tokenexpiration_key";
        /// <summary>
        /// An expiry that was never stored reads back as DateTime.MinValue, which is earlier than
        /// any real time.
        /// </summary>
        private static readonly DateTime TokenExpirationDefault = System.DateTime.MinValue;

        private const string AuthenticationTokenKey = "authenticationtoken_key";
        private static readonly string AuthenticationTokenDefault = string.Empty;

        /// <summary>
        /// Fetched from CrossSettings.Current on every access instead of being cached in a field.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        
        public static DateTime TokenExpiration
        {
            get
            {
                return AppSettings.GetValueOrDefault<DateTime>(TokenExpirationKey, TokenExpirationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<DateTime>(TokenExpirationKey, value);
            }
        }

        public static string AuthenticationToken
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(AuthenticationTokenKey, AuthenticationTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(AuthenticationTokenKey, value);
            }
        }

        /// <summary>
        /// From here on, values start as their type's default (null, false, or the enum's zero
        /// value) and are lost when the process ends.
        /// </summary>
        public static CurrentPageEnum ActivePage { get; set; }

        public static string OrderRef { get; set; }

        public static bool OpenSite { get; set; }

        public static string Website { get; set; }

        public static bool HomePopUpShown { get; set; }

        public static string InsightsKey { get; set; }

        public static string ParseKey { get; set; }

        public static string AndroidSenderID { get; set; }

        public static string GCMServerAPIKey { get; set; }

        public static string FacebookAppID { get; set; }

        public static string TwitterConsumerKey { get; set; }

        public static string TwitterConsumerSecret { get; set; }

        /// <summary>
        /// These are separate from the read-only Strings fields with the same names, and they stay
        /// null until assigned.
        /// </summary>
        public static string FacebookShareText { get; set; }

        public static string TwitterShareText { get; set; }

        public static string UserEmail { get; set; }
    }
}
