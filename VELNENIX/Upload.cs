/*
 * Describes one image to upload: an id, base64 data, a display source and an uploaded flag.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class Upload
	{
		public string ID { get; set; }
		public string ImageBase64 { get; set; }
		public ImageSource Source { get; set; }
		public bool Uploaded { get; set; }
	}
}
