// Stand-in for the SignaturePad.Forms package (not served by the NuGet registry here):
// the image encodings a signature can be exported in.

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }
}
