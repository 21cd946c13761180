/*
 * Root singleton that boots the game and can tear it down for a reboot. Awake creates the cloud
 * saver, the resources object and plain helper objects. Start then runs Initialize as a coroutine:
 * it shows a loading screen, loads config, sets up the saved meta-game, adds service components to
 * this object, preloads GameResources, validates config, waits for social sign-in to settle, and
 * then restores a saved state or opens the main menu or tutorial. Reboot destroys root objects and
 * this object's other behaviours, quits any running match, and reloads scene 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : SingletonBehaviour<GameManager>
{
	#region Fields

	public InstanceInfo info { get; private set; }
	
	public PhantasmMediator phantasmMediator{ get; private set; }

	public RaygunMediator raygunMediator{ get; private set; }

	public SocialController socialControl { get; private set; }

	public SocialMatchController socialMatchControl { get; private set; }
	
	public SignInToSocialOnBoot social { get; private set; }
	public Achievements achievements { get; private set; }
	
	public NotificationUses notifications { get; private set; }
	public ReplayKitMediator replayKit{ get; private set; }
	
	public CloudSaveController cloudSaver{ get; private set; }

	[SerializeField]
	public string saveMetaGameKey;
	[SerializeField]
	private GameObject cudlrPrefab;
	[SerializeField]
	private GameObject resourcesPrefab;

	[SerializeField]
	private GameObject resourceMonitorPrefab;

	[SerializeField]
	public NativeShare nativeShare;


	#endregion

	#region Public methods

	public void Quit()
	{
		Application.Quit();
	}

	public void Reboot() 
	{
		StartCoroutine(_Reboot());
	}

	private IEnumerator _Reboot()
	{
		// Every object gets OnApplicationQuit first, so components that handle quitting run that
		// code before anything is destroyed.
		foreach (GameObject g in GameObject.FindObjectsOfType(typeof(GameObject)))
		{
			g.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);

			var p = g.transform.parent;
			// This destroys every root object except this one, plus this object's direct children;
			// deeper objects go with their roots.
			if ( (p == null && g != gameObject) || p == transform) GameObject.Destroy(g);
		}

		foreach (var c in GetComponents<MonoBehaviour>())
		{
			if (c != this) Destroy(c);
		}
		// Destroy is deferred until the end of the frame, so yielding here lets the destructions
		// complete before the match is quit.
		yield return null;
		if (Match.HasInstance)
		{
			Match.Instance.Quit();
		}

		yield return null;

		// Time scale is reset so the reloaded scene does not inherit a paused or slowed clock.
		Time.timeScale = 1f;
		Destroy(gameObject);

		UnityVersionHelpers.LoadLevel(0);
	}
	
	#endregion

	#region Lifecycle and events

	protected override void Awake()
	{
		base.Awake();
		
		cloudSaver = gameObject.AddComponent<CloudSaveController>();
		Instantiate(resourcesPrefab);

		info = new InstanceInfo();

		raygunMediator = new RaygunMediator();
	}

	private void Start ()
	{
		StartCoroutine(Initialize());
	}

	private IEnumerator Initialize()
	{
		var loaderObject = FindObjectOfType<LoadingController>();
		if (loaderObject == null)
		{
			// When the scene has no loading controller, one is created from the Resources prefab
			// so the status text below always has a target.
			var go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/LoadingController"));
			loaderObject = go.GetComponent<LoadingController>();
		}

		loaderObject.SetText("Loading config...");

		// Config must be loaded before MetaGame.Init and before the validators and camera setup
		// below, which all read ConfigData.
		yield return StartCoroutine(new ConfigPreloader().Load(null));

		MetaGame.Instance.Init(saveMetaGameKey);
		MetaGame.Instance.AttemptLoad();
		MetaGame.Instance.TestAll();

		gameObject.AddComponent<Quests>();

		gameObject.AddComponent<Phantasm>();
		phantasmMediator = gameObject.AddComponent<PhantasmMediator>();
		socialControl = gameObject.AddComponent<SocialController>();
		socialMatchControl = gameObject.AddComponent<SocialMatchController>();
		social = gameObject.AddComponent<SignInToSocialOnBoot>();

		achievements = gameObject.AddComponent<Achievements>();
		notifications = gameObject.AddComponent<NotificationUses>();

		loaderObject.SetText("Processing...");

		yield return StartCoroutine(GameResources.Instance.PreLoad());
		// The validators check prefab names, which GameResources knows only after PreLoad.
		StageManager.ValidateConfigData();
		HordeType.ValidateConfigData();
		CustomizeItemData.ValidateConfigData();
		
		// Camera size and position come from config, so they are only valid after the load above.
		Camera.main.orthographicSize = ConfigData.Instance.data.cameraOrthographicSize;
		Camera.main.transform.position = ConfigData.Instance.data.cameraPosition;

		loaderObject.SetText("Waiting authentication");

		// Polls once per frame until sign-in is no longer in progress; the loading screen stays up
		// meanwhile.
		while (social.IsAuthenticationInProgress)
		{
			yield return null;
		}

		Destroy(loaderObject.gameObject);

		var resMon = Instantiate(resourceMonitorPrefab);
		// Passing false keeps the monitor's local layout under the popup layer instead of its
		// world position.
		resMon.transform.SetParent(UIManager.Instance.highPriorityPopups.transform, false);

		// The replay kit prefab comes from GameResources, so this needs PreLoad to have finished.
		var replayKitObj = GameResources.Instance.CreateInstance(GameResourceName.replayKitPrefab);
		replayKit = replayKitObj.AddComponent<ReplayKitMediator>();

		AudioManager.Instance.PlayMusic(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxThemeMusic), 0.2f, true);
		
		// RestoreState returning false means nothing was restored; tutorial completion then
		// chooses between the main menu and a tutorial match.
		if (!KeepState.RestoreState ())
		{
			if (MetaGame.Instance.IsCompletedTutorial)
			{
				MainMenuUI.InstantiateScreen();
				// Automatic sign-in is attempted only when not already signed in, when
				// SocialController allows it, outside the editor and not on Android.
				if (Social.localUser.authenticated == false && SocialController.CanTryAutoSignIn
                    && !Application.isEditor && Application.platform != RuntimePlatform.Android)
				{
					GameManager.Instance.socialControl.AttemptAuthenticate();
				}
			}
			else
			{
				Match.InstantiateNewMatch(StageManager.StageGroup.tutorial, false, null);
			}
		}
	}
	#endregion
}
