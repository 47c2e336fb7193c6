using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// The numbers start at 1, so an omitted ImageFormat arrives as 0 and matches no named format.
    /// </summary>
    public enum FileFormatType
    {
        PDF = 1,
        PNG = 2,
        JPEG = 3
    }

    /// <summary>
    /// Image is Base64 text and carries no length limit. The request size is bounded only by what
    /// the host accepts.
    /// </summary>
    public class UploadDocument
    {
        /// <summary>
        /// The document name.
        /// Example: "Passport", "Photo ID", etc..
        /// 
        /// Minimum length is 1 chars. 
        /// Maximum length is 256 chars.
        /// </summary>
        [Required]
        [StringLength(256, MinimumLength = 1)]
        [Display(Name = "Document Name")]
        public string DocumentName { get; set; }

        /// <summary>
        /// The image data encoded with Base64 encoding.
        /// The value is required.
        /// </summary>
        [Required]
        [Display(Name = "Image")]
        public string Image { get; set; }

        /// <summary>
        /// The image data encoding type.
        /// The value is required.
        /// 
        /// <value>PDF, PNG, JPEG</value>
        /// </summary>
        [Required]
        [EnumDataType(typeof(FileFormatType))]
        [Display(Name = "Image Format")]
        public FileFormatType ImageFormat { get; set; }
    }

    /// <summary>
    /// Required rejects a null Documents collection but lets an empty one through. The limits on
    /// each UploadDocument are checked only when the validator recurses into the items.
    /// </summary>
    public class UploadDocumentsRequest
    {
        /// <summary>
        /// The Journey ID we are uploading the documents for.
        /// The value is required.
        /// </summary>
        [Required]
        [Display(Name = "Journey Id")]
        public int JourneyId { get; set; }

        /// <summary>
        /// The collection of document upload structures.
        /// 
        /// The value is required.
        /// </summary>
        [Display(Name = "Documents")]
        [Required]
        public ICollection<UploadDocument> Documents { get; set; }
    }
}
