/*
 * Keeps one object alive across scene loads that loads a scene's asset bundles from streaming
 * assets and serves sprites from them by bundle and sprite name. LoadScene builds the bundle list
 * for a scene, and LoadBundle turns each atlas name into its "-sd" file, plus its "-hd" file when
 * ResolutionSetter.isHD is set. LoadBundleFile copies each atlas's sprites into the nested
 * dictionary and unloads the bundle, but keeps the scene bundle open until the next LoadScene.
 * GetSprite then tries the "-hd" key before the "-sd" key.
 */
using UnityEngine;
using System.Collections.Generic;


public class AssetManager : MonoBehaviour 
{

	/// <summary>
	/// Set by the first Awake; a later copy of this component destroys its own game object.
	/// </summary>
	public static AssetManager Instance;
	string pathToBundles;
	string platform;



	/// <summary>
	/// Maps a short bundle name with its suffix, such as "girl-sd", to that atlas's sprites keyed
	/// by sprite name.
	/// </summary>
	Dictionary<string, Dictionary<string, Sprite>> sprites;

	bool hudLoaded = false;
	bool sceneLoaded = false;

	AssetBundle sceneBundle;



	void Awake () 
	{
		if(System.Object.ReferenceEquals (Instance, null))
		{
			Instance = this;
		}
		else if (!System.Object.ReferenceEquals (Instance, this))
		{
			Destroy (gameObject);
			return;
		}

		DontDestroyOnLoad (gameObject);


		platform = "Android";
		pathToBundles = Application.streamingAssetsPath + "/Bundles/" + platform + "/";

		sprites = new Dictionary<string, Dictionary<string, Sprite>>();
	}

	/// <summary>
	/// The list is built in order: shared atlases for some stages, then the scene's own atlas, then
	/// the hud atlas, then the scene bundle. For example, "Stage2" becomes "stage2" and loads
	/// balloon-animation, girl, stage2, hud and finally scenes/stage2. A name with no branch gets
	/// only the last three.
	/// </summary>
	public void LoadScene (string sceneName)
	{
		if(sceneLoaded)
		{
			sprites.RemoveAll((key, value) => key != "hud");
			UnloadSceneBundle();
		}

		string lowerCaseSceneName = sceneName.ToLower();


		List<string> bundlesList = new List<string>();

		if(lowerCaseSceneName == "stage2")
		{
			bundlesList.Add ("atlasses/balloon-animation");
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage4")
		{
			bundlesList.Add ("atlasses/girl-boy-dog-stage1");
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage5")
		{
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage6")
		{
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage7")
		{
			bundlesList.Add ("atlasses/juk-anim-7-and-8");
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage8")
		{
			bundlesList.Add ("atlasses/juk-anim-7-and-8");
			bundlesList.Add ("atlasses/girl");
		}
		else if(lowerCaseSceneName == "stage9")
		{
			bundlesList.Add ("atlasses/girl-boy-dog-stage1");
			bundlesList.Add ("atlasses/girl");
		}

		bundlesList.Add ("atlasses/" + lowerCaseSceneName);
		bundlesList.Add ("atlasses/hud");
		bundlesList.Add ("scenes/" + lowerCaseSceneName);

		foreach (string bundleName in bundlesList) 
		{
			LoadBundle(bundleName);
		}
	}


	public void UnloadSceneBundle()
	{
		// Unload(false) frees the bundle's data but leaves objects already loaded from it in
		// memory.
		sceneBundle.Unload(false);
	}


	void LoadBundle(string bundleName)
	{
		bool isAtlas;

		// A first path part of "scenes" marks the scene bundle; any other first part is treated as
		// an atlas.
		if(bundleName.Split('/')[0] == "scenes")
			isAtlas = false;
		else
			isAtlas = true;

		// The name needs at least one slash: "atlasses/girl" gives "girl".
		string shortBundleName = bundleName.Split('/')[1];

		if(isAtlas)
		{
			if(Application.platform == RuntimePlatform.OSXPlayer ||
			   Application.platform == RuntimePlatform.WindowsPlayer ||
			   Application.platform == RuntimePlatform.OSXEditor ||
			   Application.platform == RuntimePlatform.WindowsEditor)
			{
				// With isHD set, both sizes are loaded, so GetSprite can fall back to "-sd" for a
				// sprite missing from "-hd". For example, "atlasses/girl" loads files
				// "atlasses/girl-hd" and "atlasses/girl-sd" under keys "girl-hd" and "girl-sd".
				if(ResolutionSetter.isHD)
				{
					LoadBundleFile(bundleName + "-hd", shortBundleName + "-hd", isAtlas);
					LoadBundleFile(bundleName + "-sd", shortBundleName + "-sd", isAtlas);
				}
				else
				{
					LoadBundleFile(bundleName + "-sd", shortBundleName + "-sd", isAtlas);
				}
			}
			else
			{
				if(ResolutionSetter.isHD)
				{
					LoadBundleFile(bundleName + "-hd", shortBundleName + "-hd", isAtlas);
					LoadBundleFile(bundleName + "-sd", shortBundleName + "-sd", isAtlas);
				}
				else
				{
					LoadBundleFile(bundleName + "-sd", shortBundleName + "-sd", isAtlas);
				}
			}
		}
		else
		{
			LoadBundleFile(bundleName, shortBundleName, isAtlas);
		}
	}
	void LoadBundleFile(string bundleName, string shortBundleName, bool isAtlas)
	{
		AssetBundle bundle = AssetBundle.LoadFromFile (pathToBundles + bundleName);

		if(isAtlas)
		{
			Dictionary<string, Sprite> bundleSprites = new Dictionary<string, Sprite>();
			Sprite[] spritesToAdd = bundle.LoadAllAssets<Sprite>();

			for (int i = 0; i < spritesToAdd.Length; i++) 
			{
				// Dictionary.Add throws on a repeated sprite name within one atlas.
				bundleSprites.Add(spritesToAdd[i].name, spritesToAdd[i]);
			}		

			// Add also throws if this key is already held, so an atlas can be loaded only while
			// its key is absent.
			sprites.Add(shortBundleName, bundleSprites);
			Debug.Log (shortBundleName);

			// The sprites were read out above, so only the bundle's data is released here.
			bundle.Unload(false);
		}
		else
		{
			sceneLoaded = true;
			sceneBundle = bundle;
		}
	}

	/// <summary>
	/// For example, ("girl", "arm") returns sprites["girl-hd"]["arm"] if present, otherwise
	/// sprites["girl-sd"]["arm"], otherwise null.
	/// </summary>
	public Sprite GetSprite(string bundleName, string spriteName)
	{
		Sprite sprite = GetSpriteFromBundle(bundleName + "-hd", spriteName);
		
		
		if(sprite == null)
		{
			sprite = GetSpriteFromBundle(bundleName + "-sd", spriteName);
		}

		return sprite;
	}

	public Sprite GetSpriteFromBundle(string bundleName, string spriteName)
	{
		Sprite sprite = null;

		try
		{
			// A missing bundle key or sprite key throws, and the empty catch turns that into a
			// null result.
			sprite = sprites[bundleName][spriteName];
		}
		catch
		{

		}

		return sprite;
	}

}
