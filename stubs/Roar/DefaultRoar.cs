// Stand-in for the Roar SDK's DefaultRoar (the game's customised build), written for this project from the
// game's callers: the one MonoBehaviour (static Instance, created on first use and kept across scene loads) that
// holds the auth token and hands out the SDK's components, whose calls go to the server stand-in.
// roarAPIUrl, the base URL of the game's server, is UnityEngine.StandInSettings.ServerUrl (env GAME_SERVER_URL,
// default http://127.0.0.1:8765); it is a static property rather than a field so that it follows the setting
// when that changes after start (a server started on a free port).
using Roar;
using Roar.Components;
using UnityEngine;

public class DefaultRoar : MonoBehaviour
{
	static DefaultRoar _instance;

	public static string roarAPIUrl
	{
		get { return StandInSettings.ServerUrl; }
	}

	public static DefaultRoar Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("DefaultRoar");
				_instance = go.AddComponent<DefaultRoar>();
			}
			return _instance;
		}
	}

	string authToken;
	IWebAPI webAPI;
	ITasks tasks;
	IInventory inventory;
	ILeaderboards leaderboards;
	IUser user;
	IProperties properties;

	/// <summary>Bytes received from the server by the SDK's calls since it was last set.</summary>
	public long totalBytesUsed;

	void Awake()
	{
		if (_instance == null || _instance == this)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public string AuthToken
	{
		get { return authToken; }
	}

	public void SetAuthToken(string token)
	{
		authToken = token;
	}

	public IWebAPI WebAPI
	{
		get { return webAPI ?? (webAPI = new Roar.WebAPI(this)); }
	}

	public ITasks Tasks
	{
		get { return tasks ?? (tasks = new Roar.Components.Tasks(this)); }
	}

	public IInventory Inventory
	{
		get { return inventory ?? (inventory = new Roar.Components.Inventory(this)); }
	}

	public ILeaderboards Leaderboards
	{
		get { return leaderboards ?? (leaderboards = new Roar.Components.Leaderboards(this)); }
	}

	public IUser User
	{
		get { return user ?? (user = new Roar.Components.User(this)); }
	}

	public IProperties Properties
	{
		get { return properties ?? (properties = new Roar.Components.Properties()); }
	}
}
