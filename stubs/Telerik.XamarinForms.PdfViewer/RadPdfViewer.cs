// Stand-in for Telerik's RadPdfViewer (Telerik.XamarinForms.PdfViewer): the viewer holds the
// document source it is given (a file path); no PDF is drawn here, but a source that is not a
// readable PDF file raises SourceException. The toolbar keeps its viewer
// and its items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    public class DocumentSource
    {
        public DocumentSource(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public static implicit operator DocumentSource(string filePath) => new DocumentSource(filePath);

        public override string ToString() => FilePath;
    }

    public class SourceExceptionEventArgs : EventArgs
    {
        public SourceExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class RadPdfViewer : View
    {
        private DocumentSource _source;

        public event EventHandler<SourceExceptionEventArgs> SourceException;

        public DocumentSource Source
        {
            get => _source;
            set { _source = value; CheckSource(value); }
        }

        public double MaxZoomLevel { get; set; } = 4;

        /// <summary>
        /// Only stored. When a source fails, this stub raises SourceException but shows nothing,
        /// whereas Telerik's viewer displays this template in its place.
        /// </summary>
        public DataTemplate SourceExceptionTemplate { get; set; }

        private void CheckSource(DocumentSource source)
        {
            if (source == null)
                return;
            try
            {
                var header = new byte[5];
                using (var stream = File.OpenRead(source.FilePath))
                {
                    if (stream.Read(header, 0, 5) < 5 || Encoding.ASCII.GetString(header) != "%PDF-")
                        throw new InvalidDataException($"{source.FilePath} is not a PDF document.");
                }
            }
            catch (Exception ex)
            {
                SourceException?.Invoke(this, new SourceExceptionEventArgs(ex));
            }
        }
    }

    [ContentProperty(nameof(Items))]
    public class RadPdfViewerToolbar : View
    {
        public static readonly BindableProperty PdfViewerProperty =
            BindableProperty.Create(nameof(PdfViewer), typeof(RadPdfViewer), typeof(RadPdfViewerToolbar));

        public RadPdfViewer PdfViewer { get => (RadPdfViewer)GetValue(PdfViewerProperty); set => SetValue(PdfViewerProperty, value); }

        public bool IsScrollable { get; set; }

        public IList<ToolbarItemBase> Items { get; } = new List<ToolbarItemBase>();
    }

    /// <summary>
    /// None of these toolbar items does anything here. In Telerik, each one acts on the bound
    /// viewer, for paging, fitting to width, search or layout mode.
    /// </summary>
    public abstract class ToolbarItemBase : Element
    {
    }

    public class NavigateToPreviousPageToolbarItem : ToolbarItemBase
    {
    }

    public class NavigateToNextPageToolbarItem : ToolbarItemBase
    {
    }

    public class NavigateToPageToolbarItem : ToolbarItemBase
    {
    }

    public class FitToWidthToolbarItem : ToolbarItemBase
    {
    }

    public class SearchToolbarItem : ToolbarItemBase
    {
    }

    public class ToggleLayoutModeToolbarItem : ToolbarItemBase
    {
    }
}
