// Stand-in for Syncfusion.SfPdfViewer.XForms (SfPdfViewer): no renderer; it keeps the document's bytes for the host to show.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null, propertyChanged: OnInputFileStreamChanged);
        public static readonly BindableProperty IsToolbarVisibleProperty =
            BindableProperty.Create(nameof(IsToolbarVisible), typeof(bool), typeof(SfPdfViewer), true);

        public Stream InputFileStream { get => (Stream)GetValue(InputFileStreamProperty); set => SetValue(InputFileStreamProperty, value); }
        public bool IsToolbarVisible { get => (bool)GetValue(IsToolbarVisibleProperty); set => SetValue(IsToolbarVisibleProperty, value); }

        /// <summary>The loaded document (null when none), copied when InputFileStream is set.</summary>
        public byte[] DocumentBytes { get; private set; }

        /// <summary>
        /// Nothing is rendered, unlike the library viewer. The stream's bytes are only copied into
        /// DocumentBytes, and a seekable stream is left at position 0.
        /// </summary>
        static void OnInputFileStreamChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var viewer = (SfPdfViewer)bindable;
            viewer.DocumentBytes = null;
            if (!(newValue is Stream stream))
                return;
            if (stream.CanSeek)
                stream.Position = 0;
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                viewer.DocumentBytes = copy.ToArray();
            }
            if (stream.CanSeek)
                stream.Position = 0;
        }
    }
}
