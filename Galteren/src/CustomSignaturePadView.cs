using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace Galteren {
    /// <summary>
    /// Adapts SignaturePadView to ISignaturePad; points and image bytes are what the app stores.
    /// </summary>
    public class CustomSignaturePadView : SignaturePadView, ISignaturePad {

        public CustomSignaturePadView() {
            this.Margin = new Thickness(0, 0, 0, 15);
        }

        Point[] ISignaturePad.GetPointsArray() => Points.ToArray();
        void ISignaturePad.LoadPoints(Point[] points) => Points = points;

        async Task<byte[]?> ISignaturePad.GetBytes(SignatureImageFormat format) {
            byte[]? result = null;
            /*  This code is so that when a thin signature is made, and saved, all parts of the signature are saved.
                Before, when a thin vertical signature was drawn, some parts of the signature were saved, and some were not. */
            var width = (float)SignaturePadCanvas.Width;
            var height = (float)SignaturePadCanvas.Height;
            // Scales so the longest side, or 256 if larger, maps to 256. Example: a 100×600 canvas
            // gives a scale of 256/600, about 0.43, so the image is roughly 43×256.
            var max = Math.Max(height, Math.Max(width, 256f));
            var scale = 256f / max;

            using (var stream = await GetImageStreamAsync(format, scale)) {
                if (stream != null) {
                    result = ToByteArray(stream);
                } else { // SIGNATURE ERASED
                    // An empty array, not null, stands for an erased or blank signature.
                    result = Array.Empty<byte>();
                }
            }
            return result;
        }

        /// <summary>
        /// Rewinds the stream and reads until the whole length is filled, because a single Read may
        /// return fewer bytes.
        /// </summary>
        private static byte[] ToByteArray(Stream stream) {
            stream.Position = 0;
            byte[] bytes = new byte[stream.Length];
            ulong totalBytesRead = 0;
            while (totalBytesRead < (ulong)stream.Length) {
                totalBytesRead += (uint)stream.Read(bytes, (int)totalBytesRead, Convert.ToInt32(stream.Length) - (int)totalBytesRead);
            }
            return bytes;
        }

        void ISignaturePad.Clear() { Clear(); }
    }
}
