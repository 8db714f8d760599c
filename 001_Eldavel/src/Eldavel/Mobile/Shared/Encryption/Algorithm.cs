namespace Eldavel.Mobile.Shared.Encryption
{
    /// <summary>
    /// Backed by short. These numbers identify the mode, so existing values must not be renumbered.
    /// </summary>
    public enum AesMode : short
    {
        CTR = 0,
        CBC = 1,
    }

    public enum Algorithm : short
    {
        AES = 0,
    }

    public enum HmacAlgorithm : short
    {
        SHA1 = 0,
        SHA256 = 1,
    }

    public enum Options : short
    {
        V0 = 0,
        V1 = 1,
    }

    public enum Pbkdf2Prf : short
    {
        SHA1 = 0,
    }

    public enum Schema : short
    {
        // These values are stored persistently, do not alter them
        V0 = 0,  // default
        /// <summary>
        /// Each schema version adds one change on top of the one before it.
        /// </summary>
        V1 = 1,  // Update HKDF to be double-extract
        V2 = 2,  // Base64 encode IV in JSON 
        V3 = 3,  // Add 4-byte MAC prefix in HMAC computation
    }
}
