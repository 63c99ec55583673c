using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class OnlineClient : MonoBehaviour
{
	public const string ResponseHeaderErrorMessage	= "x-status-reason";
	public const string ResponseHeaderGameErrorCode	= "x-game-error-reason";
	public const string ResponseHeaderSaveToken		= "x-game-save-token";

	public enum Result
	{
		OK										= 0,				// Operations completed successfully.

		// Connection errors
		DNSError								= 100,			// Couldn't connect to server - host not known.
		CouldNotConnect							= 101,			// Couldn't connect to server.
		ConnectionClosed						= 102,			// Server closed the connection unexpectedly.
		EmptyResponse							= 103,			// Server returned successful HTTP response code, but response empty.
		UnexpectedResponse						= 104,			// Server returned successful HTTP response code, but content not recognised.
		ServerNotTrusted						= 105,			// SSL certificate not trusted (could be because we're using a non-trusted provider or because the certificate is invalid).
		ServerNotSecure							= 106,			// SSL certificate has errors.
		SendError								= 107,			// Failed to send message to server.
		ReceiveError							= 108,			// Failed to receive message from server.
		RequestCanceled							= 109,			// Message send aborted by client.
		WebClientPending						= 110,			// Another WebClient message send is in progress.
		OtherWebException						= 111,			// Something unexpected happened, but didn't cause one of the above exceptions.

		// Expected HTTP response codes
		BadRequest								= 200,			// HTTP code 400: Malformed input or data that's missing or not conforming to expected format.
		NotFound								= 201,			// HTTP code 404: Resource not found but may be created later.
		Forbidden								= 202,			// HTTP code 403: Unauthorized request.
		ServerError								= 203,			// HTTP code 500: Server error (e.g. server is setup correctly but crashed).

		// Expected responses
		Maintenance								= 204,			// Server is in maintenance mode (as indicated by "x-game-error-reason" field in http header)
		IllegalOperation						= 205,			// Requested operation not allowed in current state
		AlreadyExists							= 206,			// Account with credentials already registered.
		ValidationFailed						= 207,			// Input failed validation.
		PlayerNotFound							= 208,			// Server does not know about player id.
		AccountNotFound							= 209,			// Server does not know about account id.
		EventNotFound							= 210,			// Server does not know about event id.
		LeaderboardNotFound						= 211,			// Server does not know about leaderboard id.
		LeaderboardClosed						= 212,			// The leaderboard is no longer accepting entries.
		DataUnavailable							= 213,			// A server-side operation has not yet completed.
		NotLoggedIn								= 214,			// Not logged in to any account (don't have a valid game auth token).
        DataConflict							= 215,			// Server data conflict
        NoEffect								= 216,			// No changes made as a result of request
        GameUpdateRequiredForLogin				= 217,			// Login failed due to update game required.
        GameUpdateRequiredForScores				= 218,			// Failed to submit score due to update game required.
        ResolveLinkConflict						= 219,			// Attempt to link platform account but already linked
        AccountLogInAgain						= 220,			// SSO requires user to login again
        AccountBlocked							= 221,			// SSO reports user account is blocked
        AccountUpdateSSO						= 222,			// SSO requires app updated to handle changed SDK
        AccountNoPermission						= 223,			// SSO reports permission to user account not available
        AccountAuthoriseApp						= 224,			// SSO reports permission to user account should be requested
        ProviderFailure							= 225,			// Something unexpected from provided we use e.g. Reports server failed to write report to file
        
		// Errors due to bad usage of OnlineClient
		Unknown									= 800,			// Unknown error state, ideally nothing should return this.
		GameCodeException						= 801,			// Something unexpected went wrong while handling the request in game code.
		ServerBlocked							= 802,			// Server is not accessible though we can reach the internet in general
		Aborted									= 803,			// An operation was aborted
		
		// Client states
		InProgress								= 900,			// Still processing request (this value returned to callback is invalid)
	}

	public class Request
	{
		public WebClientWithTimeout webClient;

		public string url;
		public string relativeUrl;
		/// <summary>
		/// The cache key is (relativeUrl, postDataHash); GET requests use an empty hash.
		/// </summary>
		public string postDataHash;
		public object data;
		public Dictionary<string, string> responseHeaders;

		public float startTime;

		public OnRequestFinishedDelegate onFinished;

		public string cookie = string.Empty;
		/// <summary>
		/// InProgress marks the request as still pending; Update finishes it once any other value
		/// is set.
		/// </summary>
		public Result result = Result.InProgress;
	}

	[Serializable]
	public class CacheSettings
	{
		public string relativeUrlPath;             //URL path that will be cached (will include query string parameters)

		/// <summary>
		/// Applies to OK responses only.
		/// </summary>
		public float cacheDuration = 30.0f;        //How long (in seconds) to cache response for, starts as soon as a new response starts being cached
		public float cacheDurationStale = 1800.0f; //How long to cache for after a request has returned an error ('stale' refers to the content having already expired and only being there as a failsafe)
		
		/// <summary>
		/// Applies to error responses for this path.
		/// </summary>
		public float cacheDurationOnError = 15.0f; //A shorter expiry time that gets used for error responses while something is or has a valid response in the 'original' cache (but that 'original' response cache item has expired)
	}

	[Serializable]
	public class CachedResponse
	{
		public string relativeUrl;
		public string postDataHash;

		public object data;
		public Dictionary<string, string> responseHeaders;
		
		public float requestTime;
		public float expiryTime;

		public Result result = Result.Unknown;

		/// <summary>
		/// expiryTime is counted from when the request started, not from when the reply arrived.
		/// </summary>
		public CachedResponse( Request req, float cacheDuration )
		{
			relativeUrl = req.relativeUrl;
			postDataHash = req.postDataHash;

			result = req.result;
			data = req.data;
			responseHeaders = req.responseHeaders;

			requestTime = req.startTime;
			expiryTime = requestTime + cacheDuration;
		}

		/// <summary>
		/// responseHeaders is not copied, so this copy carries null headers.
		/// </summary>
		public CachedResponse( CachedResponse other )
		{
			relativeUrl = other.relativeUrl;
			postDataHash = other.postDataHash;

			result = other.result;
			data = other.data;

			requestTime = other.requestTime;
			expiryTime = other.expiryTime;
		}
	}

    public class WebClientWithTimeout : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest result = base.GetWebRequest(uri);
            // WebRequest.Timeout is in milliseconds.
            result.Timeout = 30 * 1000;  //30000 milliseconds - 30 seconds
            return result;
        }
    }

	public delegate void OnRequestFinishedDelegate(Result result, object data, Dictionary<string, string> responseHeaders = null);

	public static OnlineClient Instance = null;

	public string serverAddress;
	public List<CacheSettings> cacheSettings;

	public static bool s_isQuitting;

	private string m_cookie;
	private List<Request> m_pendingRequests = new List<Request>();
	/// <summary>
	/// Only accessed from Update on the main thread.
	/// </summary>
	private List<Request> m_finishedRequests = new List<Request>(); //avoid recursion by having post request complete run outside lock on pending requests
	//IMPORTANT NOTE - These objects are used on non-main threads, only use serializable stuff or lock appropriately (as done as the time of writing)
	private object m_cacheLock = new object();
	[SerializeField] private List<CachedResponse> m_cache = new List<CachedResponse>();
	[SerializeField] private List<CachedResponse> m_staleCache = new List<CachedResponse>();

	#region public debug propreties
	public object DebugCacheLock { get { return m_cacheLock; } }
	public List<CachedResponse> DebugCache { get { return m_cache; } }
	public List<CachedResponse> DebugStaleCache { get { return m_staleCache; } }
	#endregion // public debug propreties

	private string ActiveServerAddress
	{
		get
		{
			string address = serverAddress;
			return address;
		}
	}

	public static string ServerSecData
	{
		get;
		protected set;
	}

	#region utility methods
	public static string GetDisplayErrorMessage(Result result)
	{
		switch(result)
		{
			case Result.OK: 							return "ONLINE_ERROR_OK";

			case Result.DNSError:						return "ONLINE_ERROR_DNSERROR";
			case Result.CouldNotConnect:				return "ONLINE_ERROR_COULDNOTCONNECT";
			case Result.ConnectionClosed:				return "ONLINE_ERROR_CONNECTIONCLOSED";
			case Result.EmptyResponse:					return "ONLINE_ERROR_EMPTYRESPONSE";
			case Result.UnexpectedResponse:				return "ONLINE_ERROR_UNEXPECTEDRESPONSE";
			case Result.ServerNotTrusted:				return "ONLINE_ERROR_SERVERNOTTRUSTED";
			case Result.ServerNotSecure:				return "ONLINE_ERROR_SERVERNOTSECURE";
			case Result.SendError:						return "ONLINE_ERROR_SENDERROR";
			case Result.ReceiveError:					return "ONLINE_ERROR_RECEIVEERROR";
			case Result.RequestCanceled: 				return "ONLINE_ERROR_REQUESTCANCELED";
			case Result.WebClientPending: 				return "ONLINE_ERROR_WEBCLIENTPENDING";
			case Result.OtherWebException:				return "ONLINE_ERROR_OTHERWEBEXCEPTION";

			case Result.BadRequest:						return "ONLINE_ERROR_BADREQUEST";
			case Result.NotFound:						return "ONLINE_ERROR_NOTFOUND";
			case Result.Forbidden:						return "ONLINE_ERROR_FORBIDDEN";
			case Result.ServerError:					return "ONLINE_ERROR_SERVERERROR";

			case Result.Maintenance:					return "ONLINE_ERROR_MAINTENANCE";
			case Result.IllegalOperation:				return "ONLINE_ERROR_ILLEGALOPERATION";
			case Result.AlreadyExists:					return "ONLINE_ERROR_ALREADYEXISTS";
			case Result.ValidationFailed:				return "ONLINE_ERROR_VALIDATIONFAILED";
			case Result.PlayerNotFound:					return "ONLINE_ERROR_PLAYERNOTFOUND";
			case Result.AccountNotFound:				return "ONLINE_ERROR_ACCOUNTNOTFOUND";
			case Result.EventNotFound:					return "ONLINE_ERROR_MISSIONNOTFOUND";
			case Result.LeaderboardNotFound:			return "ONLINE_ERROR_LEADERBOARDNOTFOUND";
			case Result.LeaderboardClosed:				return "ONLINE_ERROR_LEADERBOARDCLOSED";
			case Result.DataUnavailable:				return "ONLINE_ERROR_DATAUNAVAILABLE";
			case Result.NotLoggedIn:					return "ONLINE_ERROR_NOTLOGGEDIN";
            case Result.DataConflict:                   return "ONLINE_ERROR_DATACONFLICT";
            case Result.NoEffect:                       return "ONLINE_ERROR_NOEFFECT";
            case Result.GameUpdateRequiredForLogin:     return "ONLINE_ERROR_GAMEUPDATEFORLOGIN";
            case Result.GameUpdateRequiredForScores:    return "ONLINE_ERROR_GAMEUPDATEFORSCORES";
            case Result.ResolveLinkConflict:            return "ONLINE_ERROR_RESOLVELINKCONFLICT";
            case Result.AccountLogInAgain:              return "ONLINE_ERROR_ACCOUNTLOGINAGAIN";
            case Result.AccountBlocked:                 return "ONLINE_ERROR_ACCOUNTBLOCKED";
            case Result.AccountUpdateSSO:               return "ONLINE_ERROR_ACCOUNTUPDATESSO";
            case Result.AccountNoPermission:            return "ONLINE_ERROR_ACCOUNTNOPERMISSION";
            case Result.AccountAuthoriseApp:            return "ONLINE_ERROR_ACCOUNTAUTHORISEAPP";
            case Result.ProviderFailure:                return "ONLINE_ERROR_PROVIDERFAILURE";

			case Result.InProgress:						return "ONLINE_ERROR_INPROGRESS";

			case Result.Unknown:						return "ONLINE_ERROR_UNKNOWN";
			case Result.GameCodeException:				return "ONLINE_ERROR_GAMECODEEXCEPTION";
			case Result.ServerBlocked:					return "ONLINE_ERROR_SERVERBLOCKED";
			case Result.Aborted:						return "ONLINE_ERROR_ABORTED";

			// Values outside the enum return plain text rather than a message key.
			default: 								return "Unknown error state."; // Unknown value - didn't match enum
		}
		
	}
	#endregion // utility methods

	
	public void DebugResetCookie()
	{
		m_cookie = string.Empty;
	}

	/// <summary>
	/// Example: a 150-character string becomes its first 100 characters followed by "...".
	/// </summary>
	private string TrimDebugLogString(string str)
	{
		int maxLen = 100;
		if (str.Length > maxLen)
			return str.Substring(0, maxLen) + "...";
		else
			return str;
	}

	#region public interface
	public void Get(string relativeUrl, OnRequestFinishedDelegate onFinished)
	{
		string postHash = string.Empty; //empty for get

		//check cache and return response if not expired
		if (CheckCache(relativeUrl, postHash, onFinished))
		{
			return;
		}

        Request request = CreateRequest(relativeUrl, postHash, onFinished);

		try
		{
			request.webClient.DownloadDataAsync(new Uri(request.url), request);
		}
		catch(Exception e)
		{
			lock(m_pendingRequests)
			{
				request.result = ParseResult(e);
			}
		}
	}

	public void Post(string relativeUrl, Hashtable postData, OnRequestFinishedDelegate onFinished)
	{
		// Use JSON to serialise the data.
		string encodedJson = postData.toJson();
		byte[] returnbytes = Encoding.UTF8.GetBytes(encodedJson);
		Post(relativeUrl, returnbytes, onFinished);
	}

	public void Post(string relativeUrl, byte[] postDataBinary, OnRequestFinishedDelegate onFinished)
	{
		// An empty body gets an empty hash, so it shares a cache key with a GET of the same URL.
		// It also never reaches the checksum loop.
		string postHash = postDataBinary.Length > 0 ? CalculateHashFletcher16(postDataBinary).ToString() : string.Empty;

		//check cache and return response if not expired
		if (CheckCache(relativeUrl, postHash, onFinished))
		{
			return;
		}

		Request request = CreateRequest(relativeUrl, postHash, onFinished);

		try
		{
			request.webClient.UploadDataAsync(new Uri(request.url), "POST", postDataBinary, request);
		}
		catch(Exception e)
		{
			lock(m_pendingRequests)
			{
				request.result = ParseResult(e);
			}
		}
	}
	#endregion // public interface

	/// <summary>
	/// Runs on a WebClient thread. Any exception in parsing becomes GameCodeException, so that
	/// Update still completes the request.
	/// </summary>
	public void OnGetCompleted(object sender,DownloadDataCompletedEventArgs args)
	{
		lock(m_pendingRequests)
		{		
			Request request = null;
			try
			{
				request = (Request)args.UserState;
				byte[] resultBytes = args.Error == null ? args.Result : null;
				
				ProcessResponse(request, args.Error, resultBytes);
			}
			catch(Exception)
			{				
				// If the cast of UserState failed, nothing can be marked, and the request stays
				// pending.
				if(request != null)
				{
					request.result = Result.GameCodeException;
				}
			}
		}
	}

	public void OnPostCompleted(object sender,UploadDataCompletedEventArgs args)
	{
		lock(m_pendingRequests)
		{		
			Request request = null;
			try
			{
				request = (Request)args.UserState;
                byte[] resultBytes = args.Error == null ? args.Result : null;

                ProcessResponse(request, args.Error, resultBytes);
			}
			catch(Exception)
			{				
				if(request != null)
				{
					request.result = Result.GameCodeException;
				}
			}
		}
	}

    /// <summary>
    /// Runs on the WebClient completion thread while holding the m_pendingRequests lock. Setting
    /// request.result is the only signal that Update uses to finish the request.
    /// </summary>
    public void ProcessResponse(Request request, Exception error, byte[] resultBytes)
    {
        // While quitting, the request is left InProgress, so its callback never fires.
        if (s_isQuitting)
        {       //avoid spewing exceptions to the console when quitting the app
            return;
        }

        if (request == null)
        {
            //there's no way to report anything more granular on this
            return;
        }
        if (request.webClient == null)
        {
            request.result = Result.GameCodeException;
            return;
        }

        bool isJsonResponse = true;

        if (error == null)
        {
            if (request.webClient.ResponseHeaders == null)
            {
                request.result = Result.GameCodeException;
                return;
            }

            // The cookie is only recorded here; Update copies it into m_cookie when the result is
            // OK.
            string cookieString = request.webClient.ResponseHeaders[HttpResponseHeader.SetCookie];
            if(!string.IsNullOrEmpty(cookieString))
            {
                request.cookie = cookieString;
            }

            string contentType = HttpContentType.ParseContentTypeHeader(request.webClient.ResponseHeaders[HttpResponseHeader.ContentType]);
            // Only an exact "application/octet-stream" content type switches to the binary path;
            // everything else is parsed as JSON.
            if (contentType == "application/octet-stream")
            {
                isJsonResponse = false;
            }

            bool hasSaveToken = false;
            // The key is scanned first, so responseHeaders stays null unless the save token header
            // is actually present.
            for (int i = 0; i < request.webClient.ResponseHeaders.Count; ++i)
            {
                if (request.webClient.ResponseHeaders.GetKey(i) == OnlineClient.ResponseHeaderSaveToken)
                {
                    hasSaveToken = true;
                    break;
                }
            }

            if (hasSaveToken)
            {
                string responseSaveToken = request.webClient.ResponseHeaders[OnlineClient.ResponseHeaderSaveToken];
                if (request.responseHeaders == null)
                {
                    request.responseHeaders = new Dictionary<string, string>();
                }
                request.responseHeaders[OnlineClient.ResponseHeaderSaveToken] = responseSaveToken;
            }
        }

        if (isJsonResponse)
        {
            // Decode the resultBytes to a byte array and convert it back to a string.
            string resultByteStr = (resultBytes != null ? StringUtils.FromBytes(resultBytes) : string.Empty);

            ProcessResponseString(request, error, resultByteStr);
        }
        else
        {
            ProcessResponseBinary(request, error, resultBytes);
        }
    }

    private void ProcessResponseString(Request request, Exception error, string resultByteStr)
    {
        CachedResponse cachedResponse = null;
        try
        {
            if (error == null)        //error is null for successful completion
            {
				// The string is converted back to bytes with Encoding.Default and then decoded as
				// UTF-8.
				byte[] resultBytes = Encoding.Default.GetBytes(resultByteStr);
                string responseBody = Encoding.UTF8.GetString(resultBytes);

                Hashtable result = null;
                try
                {
                    result = MiniJsonExtensions.hashtableFromJson(responseBody);
                }
                catch (Exception)
                {
                    //this is fine and expected for non-json responses
                    request.result = Result.UnexpectedResponse;
                }

                // A null parse with no exception is reported as EmptyResponse. A body without a
                // "result" key is reported as UnexpectedResponse.
                if (result != null)
                {
                    if (result.ContainsKey("result"))
                    {
                        request.data = result["result"];

                        // The reply must contain a "result" key; a null value under that key
                        // counts as EmptyResponse.
                        if (request.data != null)
                        {
                            request.result = Result.OK;
                        }
                        else
                        {
                            request.result = Result.EmptyResponse;
                        }

                    }
                    else
                    {
                        request.result = Result.UnexpectedResponse;
                    }
                }
                else
                {
                    request.result = Result.EmptyResponse;
                }
            }
            else
            {
                request.result = ParseResult(error);
            }

            // Caching runs for both success and error outcomes. It is skipped only if an exception
            // escapes, in which case the result becomes GameCodeException.
            cachedResponse = CreateCachedResponse(request);
        }
        catch (Exception)
        {
            request.result = Result.GameCodeException;
        }

        if (cachedResponse != null)
        {
            InsertCachedResponse(cachedResponse);
        }
    }

    /// <summary>
    /// Binary responses are never inserted into the cache, whatever the CacheSettings say.
    /// </summary>
    private void ProcessResponseBinary(Request request, Exception error, byte[] resultBytes)
    {
        try
        {
            if (error == null)        //error is null for successful completion
            {
                request.data = resultBytes;

                if (request.data != null)
                {
                    request.result = Result.OK;
                }
                else
                {
                    request.result = Result.EmptyResponse;
                }
            }
            else
            {
                request.result = ParseResult(error);
            }
        }
        catch (Exception)
        {
            request.result = Result.GameCodeException;
        }
    }

    /// <summary>
    /// Returns true when the callback has already been fired synchronously from the cache, and no
    /// request should then be sent. The callback runs after m_cacheLock is released, so a request
    /// that it sends does not take the pending requests lock inside the cache lock.
    /// </summary>
    private bool CheckCache(string relativeUrl, string postDataHash, OnRequestFinishedDelegate onFinished)
	{
		CachedResponse cachedResponse;
		lock(m_cacheLock) 
		{
            cachedResponse = m_cache.Find(r => r.relativeUrl == relativeUrl && r.postDataHash == postDataHash);

            if (cachedResponse != null)
            {
                // A cached error prefers a stale OK copy if one exists, and falls back to
                // replaying the cached error otherwise.
                if (cachedResponse.result != Result.OK)
                {
                    //return stale cache if this is an error response
                    CachedResponse staleCachedResponse = m_staleCache.Find(r => r.relativeUrl == relativeUrl && r.postDataHash == postDataHash);
                    if (staleCachedResponse != null)
                    {
                        cachedResponse = staleCachedResponse;
                    }
                }
            }
        }
        if (cachedResponse != null)
        {
            //fire callback immediately - don't worry about caching an error result for an extended period
            onFinished(cachedResponse.result, cachedResponse.data, cachedResponse.responseHeaders);
            return true;
        }
		return false;
	}

	/// <summary>
	/// The query string is stripped for the settings lookup only. For example, "/a?x=1" uses the
	/// settings for "/a", while the cache key keeps the full "/a?x=1".
	/// </summary>
	private CacheSettings GetCacheSettings(string relativeUrl)
	{
		// Only the part before the first '?' is compared against relativeUrlPath.
		string[] relativeUrlFields = relativeUrl.Split('?');
		string cachePath = relativeUrlFields[0];

		CacheSettings cacheSettings = this.cacheSettings.Find( c => c.relativeUrlPath == cachePath );
		return cacheSettings;
	}

	/// <summary>
	/// Returns null for paths with no CacheSettings, so those responses are never cached. Error
	/// results are cached too, using the shorter cacheDurationOnError. Example: with startTime 10
	/// and the default 30 s, expiry is at 40.
	/// </summary>
	private CachedResponse CreateCachedResponse(Request request)
	{
		CacheSettings cacheSettings = GetCacheSettings(request.relativeUrl);
		if (cacheSettings != null)
		{
			return new CachedResponse(request, request.result == Result.OK ? cacheSettings.cacheDuration : cacheSettings.cacheDurationOnError);
		}

		return null;
	}

	private void InsertCachedResponse(CachedResponse cachedResponse)
	{
		lock(m_cacheLock)
		{
			if (cachedResponse.result != Result.OK)
			{
				//if the new cache item is an error entry, preserve the original cached version (if present) in a stale cache
				//this allows us to return a result to new requests made whilst we attempt to update the actual cached entry
				CopyExistingToStaleCache(cachedResponse.relativeUrl, cachedResponse.postDataHash);
			}
			else
			{
				//successful requests make anything in the stale cache obsolete
				m_staleCache.RemoveAll(r => r.relativeUrl == cachedResponse.relativeUrl && r.postDataHash == cachedResponse.postDataHash);
			}

			// Keep at most one entry per (relativeUrl, postDataHash) key in m_cache.
			m_cache.RemoveAll(r => r.relativeUrl == cachedResponse.relativeUrl && r.postDataHash == cachedResponse.postDataHash);
			m_cache.Add(cachedResponse);
		}
	}

	private void CopyExistingToStaleCache(string relativeUrl, string postDataHash)
	{
		lock(m_cacheLock)
		{
			// Only OK responses are worth keeping as a fallback; error entries are never moved to
			// the stale cache.
			CachedResponse matchedResponse = m_cache.Find(r => r.relativeUrl == relativeUrl && r.postDataHash == postDataHash && r.result == Result.OK);

			if (matchedResponse != null)
			{
				CacheSettings cacheSettings = GetCacheSettings(relativeUrl);
				if (cacheSettings != null)
				{
					//update the expiry time for this entry to now, since it's pretty recent information
					//all time specified in settings and relating to stale cache starts from the last success time
					matchedResponse.expiryTime = matchedResponse.requestTime + cacheSettings.cacheDurationStale;
					m_staleCache.RemoveAll(r => r.relativeUrl == relativeUrl && r.postDataHash == postDataHash);
					m_staleCache.Add(matchedResponse);
				}
			}
		}
	}

	/// <summary>
	/// Stale copies get expiry requestTime + cacheDurationStale, so entries older than that expire
	/// on the next Update.
	/// </summary>
	public void DebugCopyCacheToStaleCache()
	{
		lock(m_cacheLock)
		{
			foreach(CachedResponse cachedResponse in m_cache)
			{
				CacheSettings cacheSettings = GetCacheSettings(cachedResponse.relativeUrl);
				if (cacheSettings != null)
				{
					CachedResponse staleCachedResponse = new CachedResponse(cachedResponse);

					staleCachedResponse.expiryTime = staleCachedResponse.requestTime + cacheSettings.cacheDurationStale;
					m_staleCache.RemoveAll(r => r.relativeUrl == staleCachedResponse.relativeUrl && r.postDataHash == staleCachedResponse.postDataHash);
					m_staleCache.Add(staleCachedResponse);
				}

			}
		}
	}

	/// <summary>
	/// Marking every entry as an error makes CheckCache serve stale copies where they exist.
	/// </summary>
	public void DebugForceCacheErrors()
	{
		lock(m_cacheLock)
		{
			foreach(CachedResponse cachedResponse in m_cache)
			{
				cachedResponse.result = Result.Unknown;
			}
		}
	}

	public void ClearCache()
	{
		lock(m_cacheLock)
		{
			m_cache.Clear();
		}
	}

	public void ClearStaleCache()
	{
		lock(m_cacheLock)
		{
			m_staleCache.Clear();
		}
	}

	/// <summary>
	/// Only the main cache is cleared; stale fallbacks for the URL survive. With exactMatch false,
	/// every key starting with the given text is removed, including its query variants.
	/// </summary>
	public void ClearCacheUrl(string relativeUrl, bool exactMatch = true)
	{
		lock (m_cacheLock)
		{
			if (exactMatch)
				m_cache.RemoveAll(r => r.relativeUrl == relativeUrl);
			else
				m_cache.RemoveAll(r => r.relativeUrl.StartsWith(relativeUrl));
		}		
	}

	private Request CreateRequest(string url, string postDataHash, OnRequestFinishedDelegate onFinished)
	{
        // This replaces the process-wide ServicePointManager callback on every request, so it
        // applies to all HTTPS traffic in the app, not just to this client.
        ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) =>
        {
            // These two statuses are rejected before the certificate is inspected.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable || sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                return false;
            }

            // ServerSecData is only recorded for certificates whose subject contains
            // "appspot.com". It is set even when the certificate is about to be rejected.
            if (certificate.Subject.Contains("appspot.com"))
            {
                ServerSecData = GenerateServerSecString(certificate, chain, sslPolicyErrors);
            }

            // Any remaining policy error, such as a chain error, rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None;

        };
        
        WebClientWithTimeout webClient = new WebClientWithTimeout();
		webClient.UploadDataCompleted += new UploadDataCompletedEventHandler(OnPostCompleted);
	    webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(OnGetCompleted);
		webClient.Encoding = Encoding.UTF8;

		// A URL containing "://" is sent as is. Otherwise serverAddress is prefixed. relativeUrl
		// keeps the caller's string either way and serves as the cache key.
		bool isAbsoluteUrl = url.Contains("://");

        Request request = new Request
        {
            webClient = webClient,
            url = (isAbsoluteUrl ? url : (ActiveServerAddress + url)),
            relativeUrl = url,
            postDataHash = postDataHash,
            startTime = Time.realtimeSinceStartup,
            onFinished = onFinished
        };
        
        // The request joins the pending list before the send starts, so a failure thrown
        // synchronously in Get or Post is still finished and reported by Update.
        lock(m_pendingRequests)
		{
			m_pendingRequests.Add(request);

			// The cookie is read under the same lock that Update uses to write m_cookie.
			request.webClient.Headers.Add("cookie", m_cookie);
		}

		return request;
	}

    /// <summary>
    /// Builds a short fingerprint in the form "&lt;first 8 chars of serial&gt;-&lt;first 8 chars of
    /// hash&gt;"; shorter strings are used whole.
    /// </summary>
    private string GenerateServerSecString(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        StringBuilder _builder = new StringBuilder();
        string serialNumber = certificate.GetSerialNumberString();
        string certHash = certificate.GetCertHashString();

        _builder.Append(serialNumber.Substring(0, Mathf.Min(serialNumber.Length, 8)));
        _builder.Append("-");
        _builder.Append(certHash.Substring(0, Mathf.Min(certHash.Length, 8)));

        return _builder.ToString();
    }

	/// <summary>
	/// Maps an exception to a Result. Anything that is not a WebException, or that no rule matches,
	/// becomes Unknown.
	/// </summary>
	private Result ParseResult(Exception exception)
	{
		//https://msdn.microsoft.com/en-us/library/System.Net.WebException.aspx
		if(exception is WebException)
		{
			WebException webEx = (WebException)exception;

			{
				// Invalid certificate
				Exception wex = webEx;
				// The exception text is checked before the status, so a message containing
				// "Invalid certificate" reports ServerNotTrusted whatever the status is.
				if (wex.ToString().IndexOf("Invalid certificate") != -1)
				{
					return Result.ServerNotTrusted;
				}
			}

			WebExceptionStatus status = webEx.Status;
			// .NET's WebClient reports a failed connection or name lookup as UnknownError, with the
			// reason on the inner HttpRequestException.
			System.Net.Http.HttpRequestException httpEx = webEx.InnerException as System.Net.Http.HttpRequestException;
			if (status == WebExceptionStatus.UnknownError && httpEx != null)
			{
				if (httpEx.HttpRequestError == System.Net.Http.HttpRequestError.NameResolutionError)
					status = WebExceptionStatus.NameResolutionFailure;
				else if (httpEx.HttpRequestError == System.Net.Http.HttpRequestError.ConnectionError)
					status = WebExceptionStatus.ConnectFailure;
			}
			switch (status)
			{								
				// These statuses fall through to the HTTP response inspection below, as does any
				// status not listed.
				case WebExceptionStatus.Success:
				case WebExceptionStatus.ProtocolError:
                    break;

				case WebExceptionStatus.NameResolutionFailure:
				case WebExceptionStatus.ProxyNameResolutionFailure:
					return Result.DNSError;

				case WebExceptionStatus.ConnectFailure:
				case WebExceptionStatus.Timeout:
					return Result.CouldNotConnect;

				case WebExceptionStatus.ReceiveFailure:
					//Send Received but no reply received
					return Result.ReceiveError;

				case WebExceptionStatus.SendFailure:
					//Connect and Send attempted but no reply sent
					return Result.SendError;

				case WebExceptionStatus.ConnectionClosed:
					//Server shutdown unexpectedly?
					return Result.ConnectionClosed;

				case WebExceptionStatus.TrustFailure:
					return Result.ServerNotTrusted;

				case WebExceptionStatus.SecureChannelFailure:
					//host is not a secure host
					return Result.ServerNotSecure;

				case WebExceptionStatus.RequestCanceled:
					return Result.RequestCanceled;

				case WebExceptionStatus.Pending:
					return Result.WebClientPending;

				case WebExceptionStatus.PipelineFailure:
				case WebExceptionStatus.ServerProtocolViolation:
				case WebExceptionStatus.KeepAliveFailure:
				case WebExceptionStatus.UnknownError:
				case WebExceptionStatus.MessageLengthLimitExceeded:
				case WebExceptionStatus.CacheEntryNotFound:
				case WebExceptionStatus.RequestProhibitedByCachePolicy:
				case WebExceptionStatus.RequestProhibitedByProxy:
					return Result.OtherWebException;
			}
								
			if(webEx.Response is HttpWebResponse)
			{
				// Check for response codes.
				HttpWebResponse response = (HttpWebResponse)webEx.Response;
				
				string errorMessage = response.Headers[ResponseHeaderErrorMessage];
				string gameErrorReason = response.Headers[ResponseHeaderGameErrorCode];

				// The game error header takes precedence over the HTTP status code. "err_unknown"
				// or an absent header maps to Unknown and falls through to the status switch.
				Result parsedReason = ParseGameErrorReason(gameErrorReason);
				if(parsedReason != Result.Unknown)
				{
					return parsedReason;
				}

				// Any other status code ends as Unknown.
				switch(response.StatusCode)
				{
					case HttpStatusCode.NotFound:
					{
						return Result.NotFound;
					}

					case HttpStatusCode.BadRequest:
					{
						return Result.BadRequest;
					}

					// Build timestamp isn't valid.
					// Also used when cookie is invalid/handle is not tied with cookie, or time is invalid.
					case HttpStatusCode.Unauthorized:
					{
						return Result.NotLoggedIn;
					}

					// Access restricted due to permissions.
					case HttpStatusCode.Forbidden:
					{
						return Result.Forbidden;
					}

                    case HttpStatusCode.Conflict:
                    {
                        return Result.DataConflict;
                    }						
					
					// Server error nobody else can fix.
					case HttpStatusCode.InternalServerError:
					{
						return Result.ServerError;
					}
				}
			}
		}
		
		return Result.Unknown;
	}
	
	/// <summary>
	/// Fletcher-16 style checksum used only as a cache key for POST bodies, not for integrity. Both
	/// sums start at 255 and are folded back toward 8 bits every 20 bytes and twice at the end. The
	/// arithmetic is unchecked, so short overflow wraps silently. Example: for the single byte {1},
	/// a becomes 256 and b becomes 511; folding gives a = 1 and b = 256, the second fold gives a =
	/// 1 and b = 1, and the result is (1 &lt;&lt; 8) | 1 = 257.
	/// </summary>
	private static short CalculateHashFletcher16(byte[] data)
	{
		unchecked
		{
			int left = data.Length;
			int offset = 0;
			
			short a = 255;
			short b = 255;
			
			while(left != 0)
			{
			 	// Process at most 20 bytes before folding; the last chunk takes whatever is left.
			 	int chunk = (left > 20 ? 20 : left);
				left -= chunk;
				do
				{
					a += data[offset];
					b += a;
					++offset;
				} while(--chunk != 0);
				
				// Fold the high bits back into the low byte: x becomes (x & 255) + (x >> 8).
				a = (short)((a & 255) + (a >> 8));
				b = (short)((b & 255) + (b >> 8));
			}
			
			// The second fold brings a value left above 255 by the loop's fold back near 8 bits
			// before packing.
			a = (short)((a & 255) + (a >> 8));
			b = (short)((b & 255) + (b >> 8));
																						
			return (short)((b << 8) | a);					
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive matches only. A null or unrecognised value returns Unknown, which the
	/// caller treats as "no game reason". Several provider reasons collapse into ProviderFailure.
	/// </summary>
	private Result ParseGameErrorReason(string gameErrorReason)
	{
		if(gameErrorReason == "err_unknown")				{ return Result.Unknown; }
		if(gameErrorReason == "err_internal")				{ return Result.ServerError; }
		if(gameErrorReason == "err_maintenance")			{ return Result.Maintenance; }
		if(gameErrorReason == "err_illegal_operation")		{ return Result.IllegalOperation; }
		if(gameErrorReason == "err_already_exists")			{ return Result.AlreadyExists; }
		if(gameErrorReason == "err_validation_failed")		{ return Result.ValidationFailed; }
		if(gameErrorReason == "err_player_not_found")		{ return Result.PlayerNotFound; }
		if(gameErrorReason == "err_account_not_found")		{ return Result.AccountNotFound; }
		if(gameErrorReason == "err_event_not_found")		{ return Result.EventNotFound; }
		if(gameErrorReason == "err_leaderboard_not_found")	{ return Result.LeaderboardNotFound; }
		if(gameErrorReason == "err_leaderboard_closed")		{ return Result.LeaderboardClosed; }
		if(gameErrorReason == "err_data_unavailable")		{ return Result.DataUnavailable; }
		
		if(gameErrorReason == "game_not_logged_in")			{ return Result.NotLoggedIn; }
		if(gameErrorReason == "game_data_conflict")         { return Result.DataConflict; }
		if(gameErrorReason == "game_no_effect")             { return Result.NoEffect; }
				
        if(gameErrorReason == "user_update_app_login")      { return Result.GameUpdateRequiredForLogin; }
        if(gameErrorReason == "user_update_app_scores")     { return Result.GameUpdateRequiredForScores; }

        if(gameErrorReason == "user_resolve_account_conflict"){ return Result.ResolveLinkConflict; }

        if(gameErrorReason == "user_provider_login_again")  { return Result.AccountLogInAgain; } 
        if(gameErrorReason == "user_provider_blocked")      { return Result.AccountBlocked; }  
        if(gameErrorReason == "user_provider_update_sso")   { return Result.AccountUpdateSSO; }         
        if(gameErrorReason == "user_provider_permission")   { return Result.AccountNoPermission; }   
        if(gameErrorReason == "user_provider_authorise_app"){ return Result.AccountAuthoriseApp; }          

        if(gameErrorReason == "provider_download")          { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_security")          { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_timeout")           { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_unavailable")       { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_throttled")         { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_http_status")       { return Result.ProviderFailure; }
        if(gameErrorReason == "provider_unexpected")        { return Result.ProviderFailure; }
		
		return Result.Unknown;
	}
	
	#region Unity callbacks
	private void Awake()
	{
		Instance = this;

		// Resets the flag, which is static and so survives a scene reload.
		s_isQuitting = false;
	}

	private void Start()
	{
		OnlineManager.Instance.LoggedIn += OnLoggedIn;
		OnlineManager.Instance.LoggedOut += OnLoggedOut;
	}

	private void OnApplicationQuit() 
	{ 
		s_isQuitting = true;
	} 

	/// <summary>
	/// Login and logout clear only the main cache; stale entries remain as fallbacks.
	/// </summary>
	private void OnLoggedIn()
	{
		ClearCache();
	}

	private void OnLoggedOut()
	{
		ClearCache();
	}
	
	/// <summary>
	/// Cancels and disposes every pending WebClient. The callbacks of these requests are never
	/// fired.
	/// </summary>
	private void OnDestroy()
	{
		// If we have any connections open terminate them all
		lock(m_pendingRequests)
		{
			foreach(Request request in m_pendingRequests)
			{
				request.webClient.CancelAsync();
				request.webClient.Dispose();
			}
		}
	}
	
	private void Update()
	{
		//expire main cache items
		lock(m_cacheLock)
		{
			float now = Time.realtimeSinceStartup;
			for (int i = 0; i < m_cache.Count;)
			{
				// An expired entry is copied to the stale cache before removal. Otherwise it would
				// be lost as a fallback. CopyExistingToStaleCache takes m_cacheLock again, which
				// is allowed because C# lock is re-entrant on the same thread. Only OK entries are
				// copied.
				if (m_cache[i].expiryTime <= now)
				{
					//expired - copy to the stale cache to use as fallback if new requests error
					CopyExistingToStaleCache(m_cache[i].relativeUrl, m_cache[i].postDataHash);
					//remove from current cache
					m_cache.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}

		//expire stale cache items
		lock(m_cacheLock)
		{
			float now = Time.realtimeSinceStartup;
			for (int i = 0; i < m_staleCache.Count;)
			{
				// Stale entries use the expiryTime set when they were copied, which is requestTime
				// + cacheDurationStale.
				if (m_staleCache[i].expiryTime <= now)
				{
					m_staleCache.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}

		// Move completed requests from the pending queue to the finished queue.
		lock(m_pendingRequests)
		{
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// item into the current slot.
			for(int requestIndex=0; requestIndex<m_pendingRequests.Count;)
			{
				Request request = m_pendingRequests[requestIndex];

				// If this request is complete remove it from the queue.
				if (request.result != Result.InProgress)
				{
					// The cookie is adopted only from successful requests. A Set-Cookie on a
					// failed reply is stored on the request but dropped here.
					if (request.result == Result.OK)
					{ 
						if(!string.IsNullOrEmpty(request.cookie))
						{
							m_cookie = request.cookie;
						}
					}

					// Release the WebClient.
					request.webClient.Dispose();

					// Remove it from the queue.
					m_pendingRequests.Remove(request);

					//add the request to the finished queue so its callback runs below, outside the pending requests lock
					m_finishedRequests.Add(request);
				}
				else
				{
					++requestIndex;
				}
			}
		}

		//poor mans recursion protection due to OnRequestFinishedDelegate being on the m_pendingRequests thread
		if (m_finishedRequests.Count > 0)
		{
			foreach(Request postRequest in m_finishedRequests)
			{
				//if this request returned an error, check to see if we have stale cached data 
				if (postRequest.result != Result.OK)
				{
					CachedResponse cachedResponse;
					lock (m_cacheLock)
					{
						// The stale copy must be of the same request: same relativeUrl and postDataHash.
						cachedResponse = m_staleCache.Find(r => r.relativeUrl == postRequest.relativeUrl && r.postDataHash == postRequest.postDataHash);
					}
					if (cachedResponse != null)
					{
						// A failed request with a stale copy reports the stale result and data
						// to the caller instead of the error, and the error is never
						// delivered. The callback runs outside m_cacheLock, as in CheckCache.
						postRequest.onFinished(cachedResponse.result, cachedResponse.data, cachedResponse.responseHeaders);
						continue;       //skip calling callback with error response info
					}
				}

				postRequest.onFinished(postRequest.result, postRequest.data, postRequest.responseHeaders);
			}

			m_finishedRequests.Clear();
		}
	}
	#endregion
}
