/*
 * Maps the player's social login to a numeric server user id, then exchanges inventory counts and
 * a display name with a web service through form POSTs. Each request coroutine builds an MD5 hash
 * from its field values plus SECRET_KEY, posts the fields and that hash, waits on the WWW object
 * and reads a plain-text reply. The user id is static and shared by every instance. Awake starts
 * the lookup only while the id is negative, and a successful lookup calls
 * Game.stats.LoadStatsFromServer, whose own hasUserId check relies on the id already being stored.
 * The save and load coroutines send whatever _userId holds without checking hasUserId themselves.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;

public class ServerStats : MonoBehaviour
{

    /// <summary>
    /// The integer values of these members go into both the idType field and the hash, so
    /// reordering them changes what the server receives; NONE (-1) marks that no id was found.
    /// </summary>
    public enum eLoginIdType
    {
        NONE = -1,
        GAMECENTER,
        FACEBOOK,
        GOOGLE,
        FUTURE
    }

    protected const string SERVER_ADDRESS = "http://www.gameserver.example/gameserver/testserver/php";
    protected const string SECRET_KEY = "YOUR_SECRET_KEY";
    protected const string URL_GET_USER_ID = SERVER_ADDRESS + "/get_userid.php";
    protected const string URL_GET_USER_INV = SERVER_ADDRESS + "/get_userinv.php";
    protected const string URL_GET_USER_INVS = SERVER_ADDRESS + "/get_userinvs.php";
    protected const string URL_GET_DISPLAYNAME = SERVER_ADDRESS + "/get_displayname.php";
    protected const string URL_SET_USER_INV = SERVER_ADDRESS + "/set_userinv.php";
    protected const string URL_SET_USER_INVS = SERVER_ADDRESS + "/set_userinvs.php";
    protected const string URL_SET_DISPLAYNAME = SERVER_ADDRESS + "/set_displayname.php";

    protected string _gamecenterId;
    protected string _facebookId;
    protected string _googleId;
    protected string _futureId;

    protected string _displayId = "You";

    /// <summary>
    /// -1 means no id. The field is static so the lookup result is shared by all instances and
    /// outlives any one of them.
    /// </summary>
    protected static int _userId = -1;
    public static int userId
    {
        get { return _userId; }
    }

    public static bool hasUserId
    {
        // Any negative value counts as missing, not only -1.
        get { return userId >= 0; }
    }

    protected void Awake()
    {
        // Skips the request when an earlier instance already stored an id.
        if( !hasUserId )
        {
            StartCoroutine( UpdateUserId() );
        }
    }

    /// <summary>
    /// Only the Facebook id is refreshed here, and only while the Facebook SDK reports a login; the
    /// other ids keep whatever value they already had.
    /// </summary>
    public void UpdateSocialPlatform()
    {
        if( FB.IsLoggedIn )
        {
            _facebookId = AccessToken.CurrentAccessToken.UserId;
        }
    }

    public IEnumerator UpdateUserId()
    {
        UpdateSocialPlatform();

        string loginId = null;
        eLoginIdType loginIdType = eLoginIdType.NONE;

        // Takes the first non-empty id in the order GAMECENTER, FACEBOOK, GOOGLE, FUTURE, so a
        // GAMECENTER id wins even when Facebook is also logged in.
        if( !string.IsNullOrEmpty( _gamecenterId ) )
        {
            loginId = _gamecenterId;
            loginIdType = eLoginIdType.GAMECENTER;
        }
        else if( !string.IsNullOrEmpty( _facebookId ) )
        {
            loginId = _facebookId;
            loginIdType = eLoginIdType.FACEBOOK;
        }
        else if( !string.IsNullOrEmpty( _googleId ) )
        {
            loginId = _googleId;
            loginIdType = eLoginIdType.GOOGLE;
        }
        else if( !string.IsNullOrEmpty( _futureId ) )
        {
            loginId = _futureId;
            loginIdType = eLoginIdType.FUTURE;
        }

        if( loginIdType != eLoginIdType.NONE && !string.IsNullOrEmpty( loginId ) )
        {
            // The hash input is the id, the type's integer and the key joined with no separators;
            // a FACEBOOK id "123" hashes "1231" followed by SECRET_KEY.
            string hash = MathUtil.Md5Sum( loginId + ( (int)loginIdType ).ToString() + SECRET_KEY );

            WWWForm form = new WWWForm();
            form.AddField( "idString", loginId );
            form.AddField( "idType", (int)loginIdType );
            form.AddField( "hash", hash );

            WWW www = new WWW( URL_GET_USER_ID, form );

            // Suspends the coroutine until the request completes; error is non-null when it
            // failed.
            yield return www;
            if( www.error != null )
            {
                _userId = -1;
            }
            else
            {
                // The reply body must be exactly an integer. TryParse writes 0 into _userId on
                // failure, which is why the else branch resets it to -1. A negative reply still
                // starts both calls below, but LoadStatsFromServer then skips its request because
                // hasUserId is false.
                if( int.TryParse( www.text, out _userId ) )
                {
                    // Both of these calls read the stored id, so they start only after it is set.
                    StartCoroutine( SaveDisplayNameToServer( _displayId ) );
                    Game.stats.LoadStatsFromServer();
                }
                else
                {
                    _userId = -1;
                }
            }
        }
        else
        {
            // With no usable id on any platform, the player has no server id.
            _userId = -1;
        }
    }

    public IEnumerator SaveInventoriesToServer( System.Collections.Generic.Dictionary<InventoryType, int> invs )
    {
        // The hash starts with the user id and appends each type name and amount in the same
        // dictionary order used for the form fields. User 7 with {COIN: 50, AMMO: 12} hashes
        // "7COIN50AMMO12" plus SECRET_KEY; an empty dictionary hashes just "7" plus the key.
        string hash = _userId.ToString();

        WWWForm form = new WWWForm();
        form.AddField( "userId", _userId );

        foreach( System.Collections.Generic.KeyValuePair<InventoryType, int> kVP in invs )
        {
            hash += kVP.Key.ToString() + kVP.Value.ToString();

            // The pairs travel as repeated array-style fields, matched only by their position in
            // invType[] and amt[].
            form.AddField( "invType[]", kVP.Key.ToString() );
            form.AddField( "amt[]", kVP.Value );
        }

        hash = MathUtil.Md5Sum( hash + SECRET_KEY );
        form.AddField( "hash", hash );

        WWW www = new WWW( URL_SET_USER_INVS, form );

        yield return www;
        if( www.error != null )
        {
        }
        else
        {
            int result = -1;
            if( int.TryParse( www.text, out result ) && result == 1 )
            {
            }
        }
    }

    public IEnumerator SaveInventoryToServer( InventoryType invType, int amt )
    {
        // Uses the same hash scheme as the batch save, with a single type and amount.
        string hash = MathUtil.Md5Sum( _userId.ToString() + invType.ToString() + amt.ToString() + SECRET_KEY );

        WWWForm form = new WWWForm();
        form.AddField( "userId", _userId );
        form.AddField( "invType", invType.ToString() );
        form.AddField( "amt", amt );
        form.AddField( "hash", hash );

        WWW www = new WWW( URL_SET_USER_INV, form );

        yield return www;
        if( www.error != null )
        {
        }
        else
        {
            int result = -1;
            if( int.TryParse( www.text, out result ) && result == 1 )
            {
            }
        }
    }

    public IEnumerator UpdateInventoryFromServer( InventoryType invType )
    {
        string hash = MathUtil.Md5Sum( _userId.ToString() + invType.ToString() + SECRET_KEY );

        WWWForm form = new WWWForm();
        form.AddField( "userId", _userId );
        form.AddField( "invType", invType.ToString() );
        form.AddField( "hash", hash );

        WWW www = new WWW( URL_GET_USER_INV, form );

        yield return www;
        if( www.error != null )
        {
        }
        else
        {
            int amt = 0;
            // The reply is a bare integer. An error or a non-numeric reply leaves the local count
            // unchanged; otherwise the reply overwrites the persistent count through
            // Game.stats.SetInventory.
            if( int.TryParse( www.text, out amt ) )
            {
                Game.stats.SetInventory( invType, amt );
            }
        }
    }

    public IEnumerator UpdateInventoriesFromServer()
    {
        // The hash covers only the user id and the key.
        string hash = MathUtil.Md5Sum( _userId.ToString() + SECRET_KEY );

        WWWForm form = new WWWForm();
        form.AddField( "userId", _userId );
        form.AddField( "hash", hash );

        WWW www = new WWW( URL_GET_USER_INVS, form );

        yield return www;
        if( www.error != null )
        {
        }
        else
        {
            // The reply is expected as name,amount pairs with an optional trailing comma.
            // "COIN,50,AMMO,12," trims to four parts and sets COIN to 50 and AMMO to 12.
            string text = www.text.Trim();
            text = text.TrimEnd( ',' );
            string[] splitText = text.Split( ',' );

            // An odd part count rejects the whole reply. An empty reply splits into one empty
            // part, so it is rejected too.
            bool success = splitText.Length % 2 == 0;
            if( success )
            {
                for( int i = 0; i < splitText.Length; i += 2 )
                {
                    // Enum.Parse and int.Parse throw on an unknown name or a bad number, which
                    // ends the coroutine with the earlier pairs already applied.
                    InventoryType invType = (InventoryType)System.Enum.Parse( typeof( InventoryType ), splitText[i] );
                    int amt = int.Parse( splitText[i + 1] );

                    Game.stats.SetInventory( invType, amt );
                }
            }
        }
    }

    public IEnumerator SaveDisplayNameToServer( string displayName )
    {
        // After a successful id lookup this is called with _displayId, which starts as "You".
        string hash = MathUtil.Md5Sum( _userId.ToString() + displayName + SECRET_KEY );

        WWWForm form = new WWWForm();
        form.AddField( "userId", _userId );
        form.AddField( "displayName", displayName );
        form.AddField( "hash", hash );

        WWW www = new WWW( URL_SET_DISPLAYNAME, form );

        yield return www;
        if( www.error != null )
        {
        }
        else
        {
            int result = -1;
            if( int.TryParse( www.text, out result ) && result == 1 )
            {
            }
        }
    }
}
