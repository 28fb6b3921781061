/*
 * Singleton holding the theme catalogue: card-face tile sheets, card-back and background sprites
 * with parallel id lists, plus the selected id for each, saved in PlayerPrefs. Awake reads the
 * saved ids. LoadResources then inserts downloaded themes at index 1, loads bundled and flag
 * backgrounds, resets ids that no longer exist, builds thumbnails and slices each face sheet into
 * 52 frames, calling back once both stages report done. Panels select by list position, which is
 * turned into an id through the id lists, so each id list must stay aligned with its texture or
 * sprite list. Flag backgrounds are fetched over HTTP one at a time and cached under
 * persistentDataPath/flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ThemeManager : MonoBehaviour {
	public  static ThemeManager manager;

	/// <summary>
	/// Each texture is a sheet of 13 columns by 4 rows of 144x218 tiles. Index i matches
	/// cardFaceIdList[i], tileFrames[i] and cardThemeItems[i].
	/// </summary>
	public List<Texture2D> cardfaces;
	public List<Sprite> cardbacks;
	public List<Sprite> backgrounds;
	/// <summary>
	/// Each id list runs parallel to its sprite or texture list, and the selected id is found again
	/// by IndexOf.
	/// </summary>
	public List<string> cardFaceIdList;
	public List<string> cardBackIdList;
	public List<string> backgroundIdList;

	string cardFaceId;
	string cardBackId;
	string backgroundId;
	string flagImagePath;

	bool bgLoaded;
	bool cfLoaded;
	/// <summary>
	/// Only one flag request and download runs at a time. The flag clears on a rejected response or
	/// when DownloadFlagImage ends.
	/// </summary>
	bool flagIsDownloading;

	const string DEFATULT_FACE_ID = "0";
	const string DEFATULT_BACK_ID = "0";
	const string DEFATULT_BG_ID = "0";

	/// <summary>
	/// A full sheet is 13 * 144 = 1872 by 4 * 218 = 872 pixels, which is the size used for
	/// downloaded faces.
	/// </summary>
	const int TILE_UNIT_WIDTH = 144;
	const int TILE_UNIT_HEIGHT = 218;

	List<Sprite> cardThemeItems = new List<Sprite>();
	/// <summary>
	/// One entry per face, either 52 sprites or null until sliced.
	/// </summary>
	List< List<Sprite> > tileFrames = new List<List<Sprite>>();

	int NUM_FRAMES_X = 13;
	int NUM_FRAMES_Y = 4;

	private ThemeManager() {
	}
	
	void Awake () {
		manager = this;

		flagImagePath = Application.persistentDataPath + "/flag";
		if (!Directory.Exists(flagImagePath))
			Directory.CreateDirectory(flagImagePath);
		
		cardFaceId = PlayerPrefs.GetString ("theme_cardface_id", DEFATULT_FACE_ID);
		cardBackId = PlayerPrefs.GetString ("theme_cardback_id", DEFATULT_BACK_ID);
		backgroundId = PlayerPrefs.GetString ("theme_bg_id", DEFATULT_BG_ID);

		cardFaceIdList = new List<string>{"0","1","2","3"};
		cardBackIdList = new List<string>{"0","1","2","3","4","5","6","7"};
		backgroundIdList = new List<string>{"0","1","2","3","4","5"};

		// Null placeholders keep tileFrames the same length and order as cardfaces before any
		// slicing.
		for (int i = 0; i < cardfaces.Count; ++i)
		{
			tileFrames.Add(null);
		}
	}

	public void LoadThemeResource(ThemeResourceLoadedCallback callback)
	{
		StartCoroutine (LoadResources (callback));
	}

	/// <summary>
	/// Downloaded themes go in first so ValidateLocalIds can see their ids. Backgrounds are
	/// awaited, but frame slicing is only started. Because the background closure has already set
	/// bgLoaded, the callback fires from the slicing closure.
	/// </summary>
	IEnumerator LoadResources(ThemeResourceLoadedCallback callback)
	{
		yield return StartCoroutine (ThemeManager.manager.PrepareDownloadedThemes());
		
		yield return StartCoroutine (ThemeManager.manager.LoadBackgrounds (() => {
			bgLoaded = true;
			if (cfLoaded)
			{
				callback();
			}
		}));

		ValidateLocalIds ();
		ThemeManager.manager.LoadCardFaceItems ();

		StartCoroutine (ThemeManager.manager.SetupAllSpriteFrames (() => {
			cfLoaded = true;
			if(bgLoaded)
			{
				callback();
			}
		}));
	}

	//Create Sprite Object for Downloaded Themes
	IEnumerator PrepareDownloadedThemes()
	{
		// Each config may supply any of a face, back or background, and missing files are skipped.
		// Every insert goes to index 1, keeping index 0 first, so later configs end up ahead of
		// earlier ones.
		yield return StartCoroutine (GetImage.getimage.ReadImageFile ((themeConfigs) => {
			if(themeConfigs == null) return;

			foreach(ThemeConfigNode item in themeConfigs) 
			{
				if(File.Exists(item.cardFacePath))
				{
					Texture2D tex = new Texture2D(1872, 872);
					tex.LoadImage(GetImage.GetImageByte(item.cardFacePath));
					if(tex != null)
					{
						cardFaceIdList.Insert(1,item.cardFaceId);
						cardfaces.Insert(1, tex);
						// A null placeholder at the same position lets SetupAllSpriteFrames slice
						// this face later.
						tileFrames.Insert(1, null);
					}	
				}

				if(File.Exists(item.cardBackPath))
				{
					Texture2D tex = new Texture2D(144, 218);
					tex.LoadImage(GetImage.GetImageByte(item.cardBackPath));
					if(tex != null)
					{
						Sprite sp = Sprite.Create(tex, new Rect(0, 0, 144, 218), new Vector2(0.5f,0.5f));
						cardBackIdList.Insert(1,item.cardBackId);
						cardbacks.Insert(1, sp);
					}
				}

				if(File.Exists(item.backgroundPath))
				{
					Texture2D tex = new Texture2D(1080, 1920);
					tex.LoadImage(GetImage.GetImageByte(item.backgroundPath));
					if(tex != null)
					{
						Sprite sp = Sprite.Create(tex, new Rect(0, 0, 1080, 1920), new Vector2(0.5f,0.5f));
						backgroundIdList.Insert(1,item.backgroundId);
						backgrounds.Insert(1, sp);
					}
				}
			}
		}));
	}

	//Reset Id if can't load
	void ValidateLocalIds()
	{
		// A saved id with no matching entry, such as a downloaded theme whose file is gone, falls
		// back to the default id.
		if(!cardFaceIdList.Contains(cardFaceId)){
			cardFaceId = DEFATULT_FACE_ID;
		}

		if(!cardBackIdList.Contains(cardBackId)){
			cardBackId = DEFATULT_BACK_ID;
		}

		if(!backgroundIdList.Contains(backgroundId)){
			backgroundId = DEFATULT_BG_ID;
		}
	}

	public void LoadCardFaceItems()
	{
		Vector2 spritePivot = new Vector2(0.5f,0.5f);
		// left = 12 * 144 = 1728 at y 0 (texture origin is bottom-left), which is the last tile of
		// the bottom row, the one GetCardIndex gives to Heart with value 13.
		int left = (NUM_FRAMES_X - 1) * TILE_UNIT_WIDTH;
		Rect thumbnailRect = new Rect (left, 0, TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);
		for (int i = 0; i < cardfaces.Count; i++) 
		{
			Texture2D tex = cardfaces [i];
			cardThemeItems.Add(Sprite.Create(tex, thumbnailRect, spritePivot, 100, 0, SpriteMeshType.FullRect));
		}
	}

	//Load default and update if file exsit
	public IEnumerator LoadBackgrounds(ThemeResourceLoadedCallback callback)
	{
		Vector2 spritePivot = new Vector2(0.5f,0.5f);
		//Initialize Background Themes
		for (int i = 1; i < 6; i++) {

			Texture2D tex = new Texture2D (540, 960, TextureFormat.DXT1, true);
			ResourceRequest rq = Resources.LoadAsync<TextAsset> ("backgrounds_" + i);
			// Polls the async load once per frame until it completes.
			while (!rq.isDone) {
				yield return null;
			}
			TextAsset textAsset = rq.asset as TextAsset;
			tex.LoadImage (textAsset.bytes);

			Sprite sp = Sprite.Create (tex, new Rect (0, 0, 540, 960), spritePivot, 50, 0, SpriteMeshType.FullRect);
			backgrounds.Add (sp);
			yield return null;
		}

		// A non-empty FlagToUrl mapping of the stored index overrides the string saved by
		// OnCampaignName.
		int flagIndex = PlayerPrefs.GetInt ("theme_flag");
		string urlFlag = PlayerPrefs.GetString ("theme_flag_string");

		if (FlagToUrl (flagIndex) != string.Empty) 
		{
			urlFlag = FlagToUrl (flagIndex);
		}
		//same as campaign name
		if (urlFlag != string.Empty) 
		{
			int themeFlagNum = PlayerPrefs.GetInt ("theme_flag_num");
			string urlFlagId = urlFlag;
			// Cached files are named base, base_1, base_2 and so on. With theme_flag_num = 3, the
			// files checked are base, base_1 and base_2.
			for(int i=0; i<themeFlagNum; ++i)
			{
				if(i > 0)
					urlFlagId = urlFlag + "_" + i.ToString();
				
				string path = flagImagePath + "/" + urlFlagId;
				if(File.Exists(path))
				{
					// Skips ids already present so a repeated load adds no duplicates.
					if(!backgroundIdList.Contains(urlFlagId))
					{
						backgroundIdList.Add(urlFlagId);
						Texture2D tex = new Texture2D (540, 960);
						tex.LoadImage(GetImage.GetImageByte(path));
						if(tex != null)
						{
							Sprite sp = Sprite.Create(tex, new Rect(0, 0, 540, 960), spritePivot, 50, 0, SpriteMeshType.FullRect);
							backgrounds.Add(sp);
						}
					}
				}
			}
			// Asks the server again each load so new images get fetched. The call does nothing if
			// a download is already running.
			RequestUrl (urlFlag);
		}

		yield return null;

		if (callback!=null)
		{
			callback ();
		}
	}

	public void RefreshDefaultBackgroundIndex()
	{
		// Only on Android, and only while the user has never saved a non-default background and
		// the default is still current, the platform activity is asked for a default id. That id
		// is adopted, saved and reported only if it is in the list.
		if (!IsBackgroundChanged() && 
		    	backgroundId == DEFATULT_BG_ID && 
		    	backgroundIdList != null && 
		    	Application.platform == RuntimePlatform.Android) 
		{
			AndroidJavaClass cls = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
			if(cls != null) 
			{
				int index = cls.CallStatic<int>("getDefaultBackgroundId");
				string id = index.ToString();
				if (backgroundIdList.Contains(id))
				{
					backgroundId = id;
					PlayerPrefs.SetString ("theme_bg_id", backgroundId);
					if(BackgroundEffects.bgEffects != null)
					{
						BackgroundEffects.bgEffects.PlayEffects(id);
					}
					AnalyticsHelper.ReportPDEvent ("config", "default_bg", id);
				}
			}
		}
	}

	public bool IsBackgroundChanged()
	{
		// Set by SaveTheme whenever a non-default background is saved, and nothing here clears it.
		return PlayerPrefs.GetInt ("background_id_changed") != 0;
	}

	void SetBackgroundChanged()
	{
		PlayerPrefs.SetInt ("background_id_changed", 1);
	}
	
	//Load cardfaces timeline based on current (cardfaces) and keep downloaded theme
	public IEnumerator SetupAllSpriteFrames(ThemeResourceLoadedCallback callback)
	{
		// Only null entries are sliced, so frames already built by SetCardFaceIndex or
		// JoinNewCardface are kept. The coroutine yields after each row of 13 to spread the work
		// over frames.
		Vector2 spritePivot = new Vector2(0.5f,0.5f);
		//Build SpriteFrames for Downloaded Themes
		for (int cardsIndex = 0; cardsIndex < cardfaces.Count; ++cardsIndex) 
		{
			if(tileFrames[cardsIndex] == null){

				Texture2D tilesTexture = cardfaces[cardsIndex];

				List<Sprite> sprites = new List<Sprite>();
				for (int j = 0; j < NUM_FRAMES_Y; ++j) 
				{
					for (int i = 0; i < NUM_FRAMES_X; ++i) 
					{
						// Row j reads from y = (4 - (j + 1)) * 218, so j = 0 takes y = 654, the
						// top row. Frames run top row first, in GetCardIndex's suit order.
						Rect rect = new Rect(i * TILE_UNIT_WIDTH, 
											(NUM_FRAMES_Y - (j+1)) * TILE_UNIT_HEIGHT, 
							                 TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);
						Sprite sp = Sprite.Create(tilesTexture, rect, spritePivot, 100, 0, SpriteMeshType.FullRect);
						sprites.Add(sp);
					}
					yield return null;
				}

				tileFrames[cardsIndex] = sprites;	
			}
		}

		if (callback!=null)
		{
			callback ();
		}
	}

	//Build SpriteFrames for Downloaded Themes
	void ForcedSetupSpriteFrames(int cardsIndex) 
	{
		// Same slicing as SetupAllSpriteFrames but done in one call with no yields, so the frames
		// exist before the caller returns.
		Vector2 spritePivot = new Vector2(0.5f,0.5f);
		List<Sprite> sprites = new List<Sprite>();

		Texture2D tilesTexture = cardfaces[cardsIndex];
		for (int j = 0; j < NUM_FRAMES_Y; ++j) 
		{
			for (int i = 0; i < NUM_FRAMES_X; ++i) 
			{
				Rect rect = new Rect(i * TILE_UNIT_WIDTH, 
				                     (NUM_FRAMES_Y - (j+1)) * TILE_UNIT_HEIGHT, 
				                     TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);
				Sprite sp = Sprite.Create(tilesTexture, rect, spritePivot, 100);
				sprites.Add(sp);
			}
		}
		tileFrames[cardsIndex] = sprites;
	}

	//Join a new cardface for use
	public void JoinNewCardface(Texture2D texture)
	{
		// Inserts a thumbnail and frames at index 1, like downloaded themes. The matching texture
		// and id must also go to index 1 of cardfaces and cardFaceIdList to keep the lists
		// aligned.
		Vector2 spritePivot = new Vector2(0.5f,0.5f);
		int left = (NUM_FRAMES_X - 1) * TILE_UNIT_WIDTH;
		Rect thumbnailRect = new Rect (left, 0, TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);
		cardThemeItems.Insert(1,Sprite.Create(texture, thumbnailRect, spritePivot, 100));

		List<Sprite> sprites = new List<Sprite>();
		for (int j = 0; j < NUM_FRAMES_Y; ++j) 
		{
			for (int i = 0; i < NUM_FRAMES_X; ++i) 
			{
				Rect rect = new Rect(i * TILE_UNIT_WIDTH, 
				                     (NUM_FRAMES_Y - (j+1)) * TILE_UNIT_HEIGHT, 
				                     TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);
				Sprite sp = Sprite.Create(texture, rect, spritePivot, 100);
				sprites.Add(sp);
			}
		}
		tileFrames.Insert(1,sprites);
	}

	public List<Sprite> GetCardThumbnails()
	{
		return cardThemeItems;
	}

	public Sprite GetSprite(Card card)
	{
		// Unrevealed cards show the current back and revealed cards show their face tile.
		if (!card.revealed) {
			return CurrentCardBack ();
		} else {
			return GetCardFace(card);
		}
	}

	/// <summary>
	/// Saves all three ids. Any call with a non-default id counts as a theme change, even if
	/// nothing differs from the last save, and the event is logged when the count reaches exactly
	/// 3.
	/// </summary>
	public void SaveTheme()
	{
		PlayerPrefs.SetString ("theme_cardface_id", cardFaceId);
		PlayerPrefs.SetString ("theme_cardback_id", cardBackId);
		PlayerPrefs.SetString ("theme_bg_id", backgroundId);

		bool changed = false;
		if(cardFaceId != DEFATULT_FACE_ID){
			changed = true;
			AnalyticsHelper.ReportPDEvent ("ui_theme", "card_face_id", cardFaceId);
		}
		if(cardBackId != DEFATULT_BACK_ID){
			changed = true;
			AnalyticsHelper.ReportPDEvent ("ui_theme", "card_back_id", cardBackId);
		}
		if(backgroundId != DEFATULT_BG_ID){
			changed = true;
			SetBackgroundChanged();
			AnalyticsHelper.ReportPDEvent ("ui_theme", "background_id", backgroundId);
		}

		if(changed)
		{
			GameRecord.record.themeChangedCount++;
			GameRecord.SaveRecord ();

			if(GameRecord.record.themeChangedCount == 3){
				AppEventsUtil.logEvent (AppEventsUtil.EVENT_THEMES_3);
			}
		}
	}

	//Return Sprite in CardFay SpriteFrame 
	public Sprite GetCardFace(Card card)
	{
		// The face id picks the frame list, and GetCardIndex picks the tile. For example, Club
		// value 5 gives 4 + 13 = 17. An index past the list end returns null.
		int cardsIndex = cardFaceIdList.IndexOf(cardFaceId);
		List<Sprite> sprites = tileFrames [cardsIndex];
		int spriteIndex = GetCardIndex(card);
		if(spriteIndex < sprites.Count)
			return sprites [spriteIndex];
		else
			return null;
	}

	public Texture2D CurrentCardFaceTexture()
	{
		int cardsIndex = cardFaceIdList.IndexOf(cardFaceId);
		return cardfaces [cardsIndex];
	}

    public int GetCardFaceIndex()
    {
        int index = cardFaceIdList.IndexOf(cardFaceId);
        return index;
    }

    public void SetCardFaceIndex (int index)
    {
		// Switches only to a different face, slicing its frames synchronously if still null so
		// GetCardFace can use them at once.
		int cardsIndex = cardFaceIdList.IndexOf(cardFaceId);

		if (cardsIndex != index) 
		{
			cardFaceId = cardFaceIdList[index];
			if(tileFrames[index]==null)
			{	//Build new cardface SpriteFrame
				ForcedSetupSpriteFrames(index);
			}
		}
    }

	//Return CardBack
	public Sprite CurrentCardBack()
	{
		int index = cardBackIdList.IndexOf(cardBackId);
		return cardbacks [index];
	}

    public int GetCardBackIndex()
    {
        int index = cardBackIdList.IndexOf(cardBackId);
        return index;
    }
    
    public void SetCardBackIndex (int index)
    {
        // Stores the id at that position, which is the form SaveTheme persists.
        cardBackId = cardBackIdList[index];
    }

	//Return BG
	public Sprite CurrentBackground()
	{
		int index = backgroundIdList.IndexOf(backgroundId);
		return backgrounds [index];
	}

    public int GetBackgroundIndex()
    {
        int index = backgroundIdList.IndexOf(backgroundId);
        return index;
    }

    public void SetBackgroundIndex (int index)
    {
        backgroundId = backgroundIdList[index];
        // Also starts the effects tied to the newly chosen background.
        BackgroundEffects.bgEffects.PlayEffects(backgroundId);
    }

	int GetCardIndex(Card card)
	{
		// Rows are Spade 0-12, Club 13-25, Diamond 26-38 and Heart 39-51, given values 1 to 13.
		// For example, Heart 1 gives 39. Any other suit yields 0.
		int index = 0;
		switch(card.suit){
		case CardSuit.Spade:
			index = card.value-1;
			break;
		case CardSuit.Club:
			index = (card.value-1)+NUM_FRAMES_X;
			break;
		case CardSuit.Diamond:
			index = (card.value-1)+ (NUM_FRAMES_X * 2);
			break;
		case CardSuit.Heart:
			index = (card.value-1) + (NUM_FRAMES_X * 3);
			break;
		}
		return index;
	}

	//Return all id for manage Download
	public string GetCardFaceId()
	{
		return cardFaceId;
	}
	public string GetCardBackId()
	{
		return cardBackId;
	}
	public string GetBackgroundId()
	{
		return backgroundId;
	}

	void OnCampaignName(string message) 
	{
		// The last '-' segment must be exactly "(tag)". For example, "promo-(abc)" splits into "",
		// "abc", "", which yields the tag "abc". Any other shape is ignored.
		string lowmsg = message.ToLower();
		string[] campaigns = lowmsg.Split('-');
		if(campaigns.Length < 2)
			return;
		
		string[] lastTagArr = campaigns[campaigns.Length-1].Split('(',')');
		if(lastTagArr.Length != 3 || 
			lastTagArr[0] != string.Empty || 
			lastTagArr[2] != string.Empty) 
		{
			return;
		}
		string urlFlag = lastTagArr[1];
		if(urlFlag != string.Empty)
		{
			// A tag equal to the stored one is ignored. A new tag is stored and fetched at once.
			if(PlayerPrefs.GetString("theme_flag_string") == urlFlag)
			   return;
			
			PlayerPrefs.SetString("theme_flag_string",urlFlag);

			RequestUrl(urlFlag);
			AnalyticsHelper.ReportPDEvent ("config", "theme_flag", urlFlag);
		}
	}

	public string FlagToUrl(int flag)
	{
		// Numbers 1 to 4 map to fixed names, and anything else gives an empty string, meaning no
		// override.
		switch(flag){
		case 1: 
			return "girl";
		case 2: 
			return "dirtyd"; 
		case 3:
			return "patrick";
		case 4:
			return "cat";
		default:
			return string.Empty;
		}
	}

	public void RequestUrl(string urlFlag)
	{
		if (flagIsDownloading)
			return;
		
		flagIsDownloading = true;
		
		StartCoroutine(HTTPClient.Flag(urlFlag, (model) => 
		{
			// Rejects a null model, a non-zero code, missing data, an empty theme list or an empty
			// first background URL, and releases the download flag.
			if(model == null || (model.code != 0 || model.data==null || 
				model.data.themes.Length == 0 || model.data.themes[0].background == string.Empty))
			{
				flagIsDownloading = false;
				return;
			}
			StartCoroutine(DownloadFlagImage(urlFlag, model));
		}));
	}

	public IEnumerator DownloadFlagImage(string urlFlag, FlagModel model)
	{
		// Saves the theme count so LoadBackgrounds knows which cached files to look for on the
		// next launch.
		int themeFlagNum = model.data.themes.Length;
		PlayerPrefs.SetInt("theme_flag_num", themeFlagNum);

		string path = flagImagePath + "/" + urlFlag;
		bool shouldDownloadNext = false;
		for(int i=0; i<themeFlagNum; ++i)
		{
			string truePath = path;
			string urlFlagId = urlFlag;

			if(i > 0)
			{
				truePath = path + "_" + i.ToString();
				urlFlagId = urlFlag + "_" + i.ToString();
			}

			// Files already on disk are not downloaded again. Each missing one is fetched in turn,
			// and WaitUntil holds the loop until its callback runs.
			if (!File.Exists(truePath))
			{	
				//Ask for download image for background
				StartCoroutine(HTTPClient.GET(model.data.themes[i].background, (www) =>
				{
					if(www==null || !string.IsNullOrEmpty(www.error))
					{
						// A failed request still lets the loop go on to the next image.
						shouldDownloadNext = true;
						return;
					}					
					
					AnalyticsHelper.ReportPDEvent("config", "theme_flag_download_succeed", urlFlagId);

					Vector2 spritePivot = new Vector2(0.5f,0.5f);
					Texture2D tex = www.texture;
					// Writes a PNG copy so later loads read it from disk.
					byte[] bytes = tex.EncodeToPNG();
					File.WriteAllBytes(truePath, bytes);
					if(!backgroundIdList.Contains(urlFlagId))
					{
						backgroundIdList.Add(urlFlagId);
						Sprite sp = Sprite.Create(tex, new Rect(0, 0, 540, 960), spritePivot, 50, 0, SpriteMeshType.FullRect);
						backgrounds.Add(sp);
						// Calls AddThemeBg on the background panel if one exists so the new
						// background shows up.
						if(BackgroundThemePanel.backgroundthemepanel!=null)
						{
							BackgroundThemePanel.backgroundthemepanel.AddThemeBg();
						}
					}
					shouldDownloadNext = true;
				}));

				yield return new WaitUntil(() => shouldDownloadNext);

				shouldDownloadNext = false;
			}
		}
		flagIsDownloading = false;
	}
}
