/*
 * Abstracts a signature pad: read or restore its stroke points, export its image as bytes in a
 * SignaturePad format, or clear it.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using SignaturePad.Forms;

namespace Galteren
{
    public interface ISignaturePad
    {
        Point[] GetPointsArray();
        void LoadPoints(Point[] points);
        Task<byte[]> GetBytes(SignatureImageFormat format);
        void Clear();
    }
}
