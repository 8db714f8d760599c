using System;

namespace Eldavel.Mobile.Shared.Data.Base
{
    // Summary: Flags for opening connections
    [Flags]
    public enum SQLiteOpenFlags
    {
        // Summary: Open the database in read only mode
        ReadOnly = 0x00000001,
        //
        // Summary: Open the database in read/write mode
        ReadWrite = 0x00000002,
        //
        // Summary: Open the database and create it if it doesn't exist
        Create = 0x00000004,
        //
        // Summary: Open the database without a global mutex
        NoMutex = 0x00008000,
        //
        // Summary: Opens the database with a global mutex
        FullMutex = 0x00010000,
        //
        // Summary: Opens the database and sets it to Shared Cache mode.  See http://www.sqlite.org/sharedcache.html
        // for more details
        SharedCache = 0x00020000,
        //
        // Summary: Opens the database using private cache
        PrivateCache = 0x00040000,
        //
        // Summary: Opens the database with Complete Protection
        ProtectionComplete = 0x00100000,
        //
        // Summary: Opens the database with Complete Unless Open Protection
        ProtectionCompleteUnlessOpen = 0x00200000,
        //
        // Summary: Opens the database with Complete Until First Authentication Protection
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        //
        // Summary: Opens the database with No Protection.
        ProtectionNone = 0x00400000,
    }

    /// <summary>
    /// No values are given, so the order defines the numbers 0, 1 and 2.
    /// </summary>
    public enum NotifyTableChangedAction
    {
        Insert,
        Update,
        Delete
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        /// <summary>
        /// Each single flag is a distinct power of two so flags can be combined with |.
        /// </summary>
        ImplicitPK = 1, //      create a primary key for field called 'Id' (Orm.ImplicitPkName) 
        ImplicitIndex = 2, //   create an index for fields ending in 'Id' (Orm.ImplicitIndexSuffix) 
        /// <summary>
        /// 3 is exactly ImplicitPK | ImplicitIndex and must change if either of those does.
        /// </summary>
        AllImplicit = 3, //       do both above

        AutoIncPK = 4, //       force PK field to be auto inc

        FullTextSearch3 = 0x100,
        FullTextSearch4 = 0x200

    }
}
