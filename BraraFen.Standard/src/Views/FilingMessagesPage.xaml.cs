/*
 * Page that keeps a message detail string and notifies bindings when it changes; construction
 * builds the XAML-declared controls.
 */
using GALRANIA.Core.Common.Base;
using BraraFen.Standard.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    public partial class FilingMessagesPage : BaseContentPage
    {
        private string _messageDetail;
        public string MessageDetail
        {
            get => _messageDetail;
            set
            {
                // An ordinal match, including null to null, returns early so an identical value
                // raises no change notification.
                if (string.Equals(_messageDetail, value, StringComparison.Ordinal))
                    return;
                _messageDetail = value;
                OnPropertyChanged(nameof(MessageDetail));

            }
        }
        public FilingMessagesPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
