/*
 * Names the content types used for files and requests; Audio covers wav files.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public enum MIMEType
    {
        Base64,
        Plain,
        Html,
        Jpeg,
        Png,
        AudioMpeg,
        AudioOgg,
        Audio, //basically for wav extension
        VideoMp4,
        Application,
        Json,
        OctetStream
    }
}
