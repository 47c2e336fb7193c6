namespace ElmeVik.ApiService
{
    /// <summary>
    /// The app settings to configure app behaviour without requiring to recompile the App.
    /// 
    /// All of the keys required for the number of supported social integrations
    /// are provided here.
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// What is the web host for service endpoints.
        /// </summary>
        public string WebServiceHost { get; set; }

        /// <summary>
        /// The key needed to connect to the Insights analytics service.
        /// </summary>
        public string InsightsKey { get; set; }

        /// <summary>
        /// The Parse key.
        /// </summary>
        public string ParseKey { get; set; }
        /// <summary>
        /// The AndroidSenderID is used to register devices to be allowed to use Android push notifications.
        /// Google Cloud Messaging for Android is required for the push notifications.
        /// </summary>
        public string AndroidSenderID { get; set; }
        /// <summary>
        /// The Google Cloud Messaging server API key.
        /// </summary>
        public string GCMServerAPIKey { get; set; }
        /// <summary>
        /// The FaceBook application id needed to test session state within the app.
        /// </summary>
        public string FacebookAppID { get; set; }
        /// <summary>
        /// The Twitter consumer key needed to test session state within the app.
        /// </summary>
        public string TwitterConsumerKey { get; set; }
        /// <summary>
        /// The Twitter consumer secret needed to test session state within the app.
        /// </summary>
        public string TwitterConsumerSecret { get; set; }
        /// <summary>
        /// The default text for sharing via Twitter.
        /// </summary>
        public string TwitterShareText { get; set; }
        /// <summary>
        /// The default text for sharing via Facebook.
        /// </summary>
        public string FacebookShareText { get; set; }
    }
}
