/*
 * Uploads a journey's pending photos in a single request through the shared OrderService. The
 * constructor takes the journey from a JourneyDetail and keeps its JourneyId. The caller then
 * fills Uploads, and UploadDocumentsCommand, or a direct call to ExecuteUploadDocumentsCommand,
 * counts the items whose Uploaded is false, checks connectivity and hands them to UploadDocuments,
 * which builds the request. IsBusy blocks overlapping runs, and every path reports its outcome
 * through DialogService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using Xamarin;

namespace VELNENIX
{
    /// <summary>
    /// Collects photos for one journey and uploads the ones not yet marked as uploaded.
    /// </summary>
    public class PhotoSelectViewModel : BaseViewModel
    {
        /// <summary>
        /// Copied from JourneyDetail.JourneyId at construction and sent as the request's JourneyId;
        /// setting JourneyDetail later does not change it.
        /// </summary>
        int journeyID;
        ICollection<UploadDocument> documents;
        Command uploadDocumentsCommand;
        JourneyDetail journeyDetail;
        /// <summary>
        /// Every upload comes from this list, so the caller sets it before an upload runs. If it is
        /// null, the Where call throws, and the catch path reports the exception and shows the
        /// upload error.
        /// </summary>
        List<Upload> uploads;
        ICollection<String> instructions;
        Command fetchInstructionsCommand;

        public int JourneyID
        {
            get { return journeyID; }
            set { journeyID = value; OnPropertyChanged("JourneyID"); }
        }

        public ICollection<UploadDocument> Documents
        {
            get { return documents; }
            set { documents = value; OnPropertyChanged("Documents"); }
        }

        public List<Upload> Uploads
        {
            get { return uploads; }
            set { uploads = value; OnPropertyChanged("Uploads"); }
        }

        public JourneyDetail JourneyDetail
        {
            get { return journeyDetail; }
            set
            {
                journeyDetail = value;
                OnPropertyChanged("JourneyDetail");
            }
        }

        public ICollection<String> Instructions
        {
            get { return instructions; }
            set
            {
                instructions = value;
                OnPropertyChanged("Instructions");
            }
        }

        public Command UploadDocumentsCommand
        {
            get
            {
                return uploadDocumentsCommand ??
                    (uploadDocumentsCommand = new Command(async () => await ExecuteUploadDocumentsCommand()));
            }
        }
        
        private OrderService orderService = OrderService.Instance;

        public PhotoSelectViewModel(JourneyDetail detail)
        {
            // detail must not be null, since its JourneyId is read on the next line.
            this.JourneyDetail = detail;

            this.JourneyID = detail.JourneyId;
        }

        /// <summary>
        /// Returns true only when the upload succeeds; every other path, including the busy guard,
        /// returns false.
        /// </summary>
        public async Task<bool> ExecuteUploadDocumentsCommand()
        {
            // A call made while another run holds IsBusy returns false at once, the same result as
            // a failed upload, and shows no dialog.
            if (IsBusy)
                return false;

            IsBusy = true;

            try
            {
                // How many uploads are not labelled as uploaded already
                var pendingCount = Uploads.Where(u => u.Uploaded == false).ToList().Count;

                // With nothing pending, for example when all three uploads are already marked, the
                // user sees NoPhotoUploads, and no loading dialog or network check happens.
                if (pendingCount > 0)
                {
                    // The loading dialog opens before the connectivity check, so each later
                    // branch, including the catch, hides it before showing its own message.
                    DialogService.ShowLoading(Strings.UploadingPhotos);

                    bool conn = await ConnectivityService.IsConnected();

                    if (conn)
                    {
                        var success = await UploadDocuments();
                       
                        DialogService.HideLoading();

                        if (success)
                        {
                            DialogService.ShowSuccess(Strings.UploadPhotosSucceeded);
                            // Returning here still runs the finally block, so IsBusy is cleared on
                            // success too.
                            return true;
                        }
                        else
                            DialogService.ShowError(Strings.UploadPhotosErrorOccurred);
                    }
                    else
                    {
                        DialogService.HideLoading();
                        DialogService.ShowError(Strings.NoInternetConnection);
                    }
                }
                else
                {
                    DialogService.ShowError(Strings.NoPhotoUploads);
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.UploadPhotosErrorOccurred);
            }
            finally
            {
                IsBusy = false;
            }
            return false;
        }

        /// <summary>
        /// Builds one request holding every photo not yet marked as uploaded for this journey.
        /// </summary>
        private async Task<bool> UploadDocuments()
        {
            UploadDocumentsRequest request = new UploadDocumentsRequest();
            request.JourneyId = JourneyID;
            
            List<UploadDocument> docs = new List<UploadDocument>();

            // Pending items keep the order they have in Uploads. Nothing here sets Uploaded on
            // them, so running again with the same list sends them again.
            foreach (var u in this.Uploads)
            {
                if (!u.Uploaded)
                {
                    // Replace drops every "img_" in the ID, not only a leading one, so
                    // "img_a_img_b" becomes "a_b".
                    UploadDocument d = new UploadDocument();
                    // The document name is the upload ID with "img_" removed, for example
                    // "img_passport" becomes "passport".
                    d.DocumentName = u.ID.Replace("img_", "");
                    d.Image = u.ImageBase64;
                    // Every image is sent as JPEG, whatever format it was captured in.
                    d.ImageFormat = FileFormatType.JPEG;

                    docs.Add(d);
                }
            }

            request.Documents = docs;

            // The result is whatever the service reports; the caller treats false as failure and
            // shows the upload error.
            return await orderService.UploadDocuments(request);
        }
    }
}
