/*
 * View model for one row in a list of flight documents, which downloads that row's PDF when its
 * command runs and shows how old the saved copy is. The command sets a locked busy flag and starts
 * GetPdfAsync without waiting for it. GetPdfAsync refreshes the session if needed, picks an API
 * call from DocType, and checks the reply. It then writes the bytes to a file, stores a DbPdf
 * record, and reloads the stored record into ItemDownloaded and DownloadDate. Title,
 * DownloadDateStr and DateTextColor are computed from DocType, ItemDownloaded and DownloadDate, so
 * the setters of those inputs also raise change events for the computed properties.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System;
using System.Windows.Input;

using GALRANIA.Core.Common;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Services.Interfaces;
using GALRANIA.Core.Models.ResponseModels;
using Xamarin.Forms;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models;
using GalaSoft.MvvmLight.Command;

namespace BraraFen.Standard.ViewModels {
    public class FlightDetialListItem : BaseViewModel {
        /// <summary>
        /// Lock object for _isbusypdf, so the command's busy check and the reset in the background
        /// task's finally block read and write the flag under the same lock.
        /// </summary>
        readonly object _synchro;
        readonly IDalServices DalServices;
        readonly IApiServices ApiServices;
        readonly IPdfRepository pdfRepository;

        private ICommand _getPdfCommand;
        public ICommand GetPdfCommand { get { return _getPdfCommand; } private set { if (Equals(_getPdfCommand, value)) { return; } _getPdfCommand = value; RaisePropertyChanged(); } }

        private bool _isbusypdf;
        /// <summary>
        /// The getter reads under the lock, while the setter compares before taking the lock and
        /// then assigns and raises PropertyChanged inside it.
        /// </summary>
        private bool IsBusyPdf { get { lock (_synchro) { return _isbusypdf; } } set { if (_isbusypdf == value) { return; } lock (_synchro) { _isbusypdf = value; RaisePropertyChanged(); } } }

        public FlightDetialListItem(IDalServices dalServices, IApiServices apiServices, IPdfRepository pdfRepository) {
            DalServices = dalServices;
            ApiServices = apiServices;
            this.pdfRepository = pdfRepository;
            _synchro = new object();
            // A tap while a download is running returns at once, so a second tap starts no second
            // request. The busy flag is cleared in finally, so a thrown GetPdfAsync still frees
            // the command.
            GetPdfCommand = new Command(() => {
                if (IsBusyPdf) {
                    return;
                }

                IsBusyPdf = true;
                // The task returned by RunAsync is not awaited, so the command handler returns
                // right after starting the download.
                new Microsoft.VisualStudio.Threading.JoinableTaskFactory(new Microsoft.VisualStudio.Threading.JoinableTaskContext()).RunAsync(async () => {
                    try {
                        await GetPdfAsync();
                    } finally {
                        IsBusyPdf = false;
                    }
                });
            });
        }
        private async Task GetPdfAsync() {
            // Without a DocType there is no API call to choose, so the method stops before showing
            // the downloading state.
            if (!DocType.HasValue) {
                return;
            }

            var save = DependencyService.Get<ISaveAndLoad>();

            SetItemDownloading(true);
            var isSessionValid = true;
            // The refresh call is made only when the data layer reports an expired session. A
            // false result from it clears the downloading state and ends the download.
            if (DalServices.IsSessionExpired()) {
                isSessionValid = await ApiServices.CheckSessionAndRefreshIfRequired();
            }

            if (!isSessionValid) {
                SetItemDownloading(false);
                return;
            }

            // The session id comes from app settings at this point, after any refresh above.
            var sessionId = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty);
            GetPDF_Result pdf = null;

            // The local function fills the captured pdf variable. Each branch unwraps the
            // SOAP-style envelope with ?. so a missing Body or response part leaves pdf null
            // instead of throwing.
            async Task LoadPdfAsync() {
                if (DocType == PdfDocType.itinerary) {
                    var pdfResult = await ApiServices.GetPDF_ShortATC(new GetPDF_ShortATCRequest {
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_ShortATCResponse?.GetPDF_ShortATCResult;
                } else if (DocType == PdfDocType.logstring) {
                    var pdfResult = await ApiServices.GetPDF_Logstring(new GetPDF_LogstringRequest {
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_LogstringResponse?.GetPDF_LogstringResult;
                } else if (DocType == PdfDocType.messages) {
                    var pdfResult = await ApiServices.GetPDF_Messages<MessagesPdfEnvelope>(new GetPDF_MessagesRequest {
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_MessagesResponse?.GetPDF_MessagesResult;
                } else if (DocType == PdfDocType.wx) {
                    var pdfResult = await ApiServices.GetPDF_WX<WxPdfEnvelope>(new GetPDF_WXRequest(){
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_WXResponse?.GetPDF_WXResult;
                } else if (DocType == PdfDocType.notams) {
                    var pdfResult = await ApiServices.GetPDF_NOTAMs<NotamsEnvelope>(new GetPDF_WXRequest(){
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_NOTAMsResponse?.GetPDF_NOTAMsResult;
                } else if (DocType == PdfDocType.atc) {
                    var pdfResult = await ApiServices.GetPDF_ATC<AtcEnvelope>(new GetPDF_LogstringRequest(){
                        SessionID = sessionId,
                        FlightID = FlightId
                    });
                    pdf = pdfResult?.Body?.GetPDF_ATCResponse?.GetPDF_ATCResult;
                } else if (DocType == PdfDocType.wx_rs || DocType == PdfDocType.SWC || DocType == PdfDocType.CS) {
                    var pdfResult = await ApiServices.GetFlightDoc<DocumentEnvelope>(new GetFlightDocumentRequest {
                        SessionID = sessionId,
                        documentIdentifier = GetPrepareIdentifier()
                    });
                    var fdResult = pdfResult?.Body?.GetFlightDocumentResponse?.GetFlightDocumentResult;
                    pdf = new GetPDF_Result {
                        BArray = fdResult?.ByteArray,
                        Responce = fdResult?.Response,
                        FileName = fdResult?.Meta?.Title
                    };
                } else if (DocType == PdfDocType.upload) {
                    // Full-package call with only the Uploaded flag set, so just the uploaded
                    // documents are requested.
                    var pdfResult = await ApiServices.GetPDF_FullPackage<FullPdfEnvelope>(new GetPDF_FullPackageRequest {
                        SessionID = sessionId,
                        FlightID = FlightId,
                        ATC = false,
                        Charts = false,
                        FlightLog = false,
                        Messages = false,
                        Notams = false,
                        Uploaded = true,
                        WX = false
                    });
                    pdf = pdfResult?.Body?.GetPDF_FullPackageResponse?.GetPDF_FullPackageResult;
                } else if (DocType == PdfDocType.combineDocTypes) {
                    // Full-package call with every section flag set.
                    var pdfResult = await ApiServices.GetPDF_FullPackage<FullPdfEnvelope>(new GetPDF_FullPackageRequest {
                        SessionID = sessionId,
                        FlightID = FlightId,
                        ATC = true,
                        Charts = true,
                        FlightLog = true,
                        Messages = true,
                        Notams = true,
                        Uploaded = true,
                        WX = true
                    });
                    pdf = pdfResult?.Body?.GetPDF_FullPackageResponse?.GetPDF_FullPackageResult;
                } else {
                    // An unhandled DocType throws here, and the catch below logs it and shows the
                    // error toast.
                    throw new Exception("GetPDF parse not implemented: " + DocType);
                }
            }

            // After a caught exception the method goes on, so pdf is still null and the info toast
            // below is shown as well.
            try {
                await LoadPdfAsync();
            } catch (Exception ex) {
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
                ToastUtils.ShowTemporayMessage(ToastType.Error, "Offline, there are no uploaded documents for this flight", 60 * 1000);
            }

            SetItemDownloading(false);
            // A missing reply, a missing Responce, a reply without BArray or one whose Succeed is
            // false all count as a failure here.
            if (pdf == null || pdf.Responce == null || (pdf.BArray == null || (pdf.Responce?.Succeed.Equals(false) ?? true))) {
                // Shown for three seconds, while the error toasts in this method stay for sixty.
                ToastUtils.ShowTemporayMessage(ToastType.Info, AppResource.no_uploaded_doc, 3 * 1000);
                return;
            }

            // DocType is read again after the awaits because it is a public settable property.
            if (!DocType.HasValue) {
                return;
            }

            // The Id joins FlightId and the numeric DocType with a space, for example flight 1234
            // with a DocType value of 3 gives "1234 3". A re-download of the same flight and type
            // therefore builds the same Id.
            var dbPdf = new DbPdf {
                Id = FlightId + " " + (int)DocType.Value,
                DocType = (int)DocType.Value,
                DownloadTime = DateTime.UtcNow.ToUniversalTime(),
                FileName = pdf.FileName,
                FlightId = FlightId
            };
            try {
                // The file is written before the record is stored. If either step throws, the
                // error toast is shown and the method returns without refreshing the stored state.
                await save.SaveFile(dbPdf.FilePath, pdf.BArray);
                await pdfRepository.InsertOrUpdatePdf(dbPdf);
            } catch (Exception ex) {
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
                ToastUtils.ShowTemporayMessage(ToastType.Error, "Offline, there are no uploaded documents for this flight", 60 * 1000);
                return;
            }

            // Each call queues its assignment to the main thread, so the value is set after this
            // method moves on.
            SetItemDownloading(false);
            await CheckDocExistsAsync();
            SetItemDownloading(false);
        }

        /// <summary>
        /// BeginInvokeOnMainThread is not waited on, so the bound ItemDownloading changes on the UI
        /// thread some time after the call.
        /// </summary>
        private void SetItemDownloading(bool isDownloading) {
            Device.BeginInvokeOnMainThread(() => {
                ItemDownloading = isDownloading;
            });
        }


        /// <summary>
        /// Builds the key for the document call. For example FlightId 42 with SWC gives
        /// "WeatherChart&amp;42&amp;RS_SWC_M", and any other type gives just "WeatherChart&amp;42".
        /// </summary>
        private string GetPrepareIdentifier() {
            var result = "WeatherChart&" + FlightId;
            if (DocType != null) {
                switch (DocType) {
                    case PdfDocType.wx_rs:
                        result += "&RS_WT_DefaultFL";
                        break;
                    case PdfDocType.SWC:
                        result += "&RS_SWC_M";
                        break;
                    case PdfDocType.CS:
                        result += "&CS";
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets ItemDownloaded, DownloadDate and the icon only when a stored record is found.
        /// Nothing here sets ItemDownloaded back to false.
        /// </summary>
        private async Task CheckDocExistsAsync() {
            if (DocType.HasValue) {
                var storedDoc = await this.pdfRepository.GetStoredPdf(FlightId, DocType.Value);
                if (storedDoc != null) {
                    ItemDownloaded = true;
                    // UtcDateTime gives a UTC value, which the age checks compare against
                    // DateTime.UtcNow.
                    DownloadDate = storedDoc.LocalDate.UtcDateTime;
                    // ItemDownloaded was set to true just above, so the redownload icon is the one
                    // chosen here.
                    Image1Path = Utils.ImageFolder + (ItemDownloaded ? "redownload_doc.png" : "icon_download.png");
                }
            }
        }

        private int _flightId;
        public int FlightId { get { return _flightId; } set { if (_flightId == value) { return; } _flightId = value; RaisePropertyChanged(); } }

        private bool _isSelected;
        public bool IsSelected { get { return _isSelected; } set { if (_isSelected == value) { return; } _isSelected = value; RaisePropertyChanged(); } }

        private bool _itemDownloading;
        public bool ItemDownloading { get { return _itemDownloading; } set { if (_itemDownloading == value) { return; } _itemDownloading = value; RaisePropertyChanged(); } }


        private bool _itemDownloaded;
        /// <summary>
        /// DateTextColor and Title both depend on ItemDownloaded, so their bindings are notified
        /// along with it.
        /// </summary>
        public bool ItemDownloaded { get { return _itemDownloaded; } set {
                if (_itemDownloaded == value)
                {
                    return;
                }
                _itemDownloaded = value;
                RaisePropertyChanged(nameof(DateTextColor));
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Title));
            }
        }


        private string _title = string.Empty;
        /// <summary>
        /// Hides the base Title. A downloaded upload or combined package shows a short resource
        /// title, and every other case returns the stored _title.
        /// </summary>
        public new string Title
        {
            get
            {
                if (ItemDownloaded && DocType == PdfDocType.upload)
                {
                    return Resource.doc_title_UploadedDocumentsShort;
                }
                if (ItemDownloaded && DocType == PdfDocType.combineDocTypes)
                {
                    return Resource.doc_title_CombineDocumentsShort;
                }
                return _title;
            }
            set { if (string.Equals(_title, value, StringComparison.Ordinal)) { return; } _title = value; RaisePropertyChanged(nameof(DateTextColor)); RaisePropertyChanged(); }
        }

        private string _image1Path;
        public string Image1Path { get { return _image1Path; } set { if (string.Equals(_image1Path, value, StringComparison.Ordinal)) { return; } _image1Path = value; RaisePropertyChanged(); } }

        private bool _isVisibleImage1 = true;
        public bool IsVisibleImage1 { get { return _isVisibleImage1; } set { if (_isVisibleImage1 == value) { return; } _isVisibleImage1 = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Age of the download as text, or null when there is no date. For example 9 days 3 h 5 min
        /// gives "1w 2d 3h 5min", exactly 14 days gives "2w 0min", and under one minute gives
        /// "Now".
        /// </summary>
        public string DownloadDateStr
        {
            get
            {
                string downloadedText = null;
                if (!DownloadDate.HasValue)
                {
                    return null;
                }
                var elapsed = DateTime.UtcNow - DownloadDate.Value;
                if (elapsed.Days != 0)
                {
                    if (elapsed.Days >= 7)
                    {
                        downloadedText += (elapsed.Days / 7) + "w ";
                        if (elapsed.Days % 7 != 0)
                        {
                            downloadedText += (elapsed.Days % 7) + "d ";
                        }
                    }
                    else
                    {
                        downloadedText += elapsed.Days + "d ";
                    }
                }

                if (elapsed.Hours != 0)
                {
                    downloadedText += elapsed.Hours + "h ";
                }

				// "Now" is used only when no day or hour part was added and the minutes are zero,
				// so any non-empty prefix always ends with a minutes count.
				if (string.IsNullOrEmpty(downloadedText) && elapsed.Minutes == 0)
				{
					downloadedText = "Now";
				}
				else
				{
					downloadedText += elapsed.Minutes + "min";
				}

                return downloadedText;
            }
        }

        private DateTime? _downloadDate;
        /// <summary>
        /// The setter also notifies the age text, the color and the icon path, since the first two
        /// are computed from this date.
        /// </summary>
        public DateTime? DownloadDate { get { return _downloadDate; } set {
                if (Equals(DownloadDate, value)) {
                    return;
                }
                _downloadDate = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DownloadDateStr));
                RaisePropertyChanged(nameof(DateTextColor));
                RaisePropertyChanged(nameof(Image1Path));
            }
        }

        private Color _dateTextColor = Color.Black;
        /// <summary>
        /// The color is recomputed on every read. A WX title older than 30 minutes or a NOTAMs
        /// title older than 3 hours gives red, and anything else gives black.
        /// </summary>
        public Color DateTextColor { get {
                _dateTextColor = Color.Black;
                if (!DownloadDate.HasValue) {
                    return _dateTextColor;
                }
                var ts = DateTime.UtcNow - DownloadDate;
                if (Title.Equals(Resource.doc_title_WX) && ts.Value.TotalMinutes > 30) {
                    _dateTextColor = Color.Red;
                }
                if (Title.Equals(Resource.doc_title_NOTAMs) && ts.Value.TotalHours > 3) {
                    _dateTextColor = Color.Red;
                }

                return _dateTextColor;
            }
            set { if (_dateTextColor == value) { return; } _dateTextColor = value; RaisePropertyChanged(); }
        }

        public Thickness Image1WrapperPadding {
            get {
                // Right padding only, equal to twice CommonStatic's MediumHeight.
                return new Thickness(0, 0, CommonStatic.Instance.MediumHeight*2, 0);
            }
        }

        private PdfDocType? _docType;
        /// <summary>
        /// Title and DateTextColor both read DocType, so they are notified when it changes.
        /// </summary>
        public PdfDocType? DocType {
            get { return _docType; }
            set {
                if (Equals(DocType, value)) {
                    return;
                }
                _docType = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(DateTextColor));
                RaisePropertyChanged();
            }
        }
    }
}
