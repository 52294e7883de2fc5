// Stand-in for the Facebook SDK: no network; signed in only as the user that FB_USER_ID names.
namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static bool IsInitialized;
		public static int activateAppCount;
		public static bool isAppActivated { get { return activateAppCount > 0; } }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null)
		{
			string id = System.Environment.GetEnvironmentVariable("FB_USER_ID");
			AccessToken.CurrentAccessToken = string.IsNullOrEmpty(id) ? null : new AccessToken { UserId = id };
			IsInitialized = true;
			// Calls onInitComplete at once, inside Init; the Facebook SDK calls it later, once its
			// asynchronous setup ends.
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { activateAppCount++; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;
		public string UserId;
	}
}
