using System;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// ActionType holds a JourneyActionType value as an int. Convert it with a cast and handle
    /// unknown numbers, since a plain int can carry values with no name.
    /// </summary>
    public class JourneyAction
    {
        /// <summary>
        /// The action that needs to be performed on the Journey.
        /// </summary>
        public int ActionType { get; set; }
        /// <summary>
        /// Indicates if the action is mandatory.
        /// Mandatory actions stop the Journey Progress until they are performed.
        /// </summary>
        public bool IsMandatory { get; set; }
        /// <summary>
        /// In the result can include information that is needed to
        /// generate the user dialog promts.
        /// 
        /// eg. If payment is required then the Invoice Number is required to create the
        /// payment link.
        /// </summary>
        public string AdditionalInfo { get; set; }
        /// <summary>
        /// The images and information that is required to ensure that
        /// the users action can be processed by the our systems.
        /// 
        /// Added when the context (country code) is specified.
        /// </summary>
        public string Guidelines { get; set; }
    }
}
