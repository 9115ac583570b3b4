/*
 * Fetches two ad feeds from a remote server at startup and turns them into sprites for UI code to
 * read. Each feed is plain text split on '*' and read as pairs of a link entry and an image URL.
 * Each image comes from a file cache under the persistent data path when possible; otherwise it is
 * downloaded and written back to that cache. LoadLeftAdCoroutine fills leftAdSprite and leftAdUrl.
 * LoadMoreGames then LoadMoreGamesTexture fill iconSprite and downloadPath, placing links with a
 * nonzero PlayerPrefs value after unmarked ones, and finally raise SystemPorting.onOpenMore.
 * Readers check isLeftLoaded or isMoreGamesLoaded before using the lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
public class AdManager : MonoBehaviour {

	/// <summary>
	/// Set by Awake to the most recently awoken AdManager, and null before any has awoken.
	/// </summary>
	private static AdManager _instance;
	public static AdManager Instance{
		get {
			return _instance;
		}
	}

	void Awake(){
		_instance = this;
	}

	void Start () {
		// Both feeds load side by side; neither coroutine waits for the other.
		StartCoroutine (LoadLeftAdCoroutine ());
		StartCoroutine (LoadMoreGames());
	}

	public bool isLeftLoaded;
	public List<Sprite> leftAdSprite;
	public List<string> leftAdUrl;
	public IEnumerator LoadLeftAdCoroutine() {
		string urlString = "http://ads.example/left_ad/left_ad.php?id=162&lang=en";
		isLeftLoaded = false;
		WWW www = new WWW (urlString);
		yield return www;
		string[] data = www.text.Split ('*');
		
		// Fresh lists are made on each run, so a rerun does not append to the previous results.
		leftAdSprite = new List<Sprite>();
		leftAdUrl = new List<string>();
		// Pair i is read from data[2i-2] (entry) and data[2i-1] (image URL); with 5 pieces, 5/2 =
		// 2 pairs are read and the last piece is ignored.
		for (int i = 1; i <= data.Length / 2; i++) {
			// The part of the entry after its first '=' is the id; an entry with the one listed id
			// is skipped but still waits the half second below.
			if(data[i*2-2].Split('=')[1] != "tripeaks.solitaire.farm.flowers"){
				Texture2D texture = null;

				string cacheName = data[i*2-2].Split('=')[1];
				// Only names with no path separator and no invalid file-name character are used as
				// cache names; any other name always downloads and is never written.
				bool canCache = IsPlainFileName(cacheName);
				WWW localLoad = null;
				if(canCache){
					localLoad = new WWW("file:///"+Application.persistentDataPath + cacheName+"Pause.png");
					yield return localLoad;
				}
				
				bool isTextureLoaded = true;
				// A null error means the cached file was read; with no cache or a failed read, the
				// image is downloaded instead.
				if(localLoad != null && localLoad.error == null){
					texture = localLoad.texture;
				}else{
					
					WWW download = new WWW(data[i*2-1]);
					yield return download;
					if(download.error == null){
						texture = download.texture;
						if(canCache){
							string path = Application.persistentDataPath + cacheName+"Pause.png";
							byte[] bytes = texture.EncodeToPNG();
							File.WriteAllBytes(path,bytes);
						}
					}
					else{
						isTextureLoaded = false;
					}
				}
				// Failed downloads add to neither list, so leftAdSprite[k] and leftAdUrl[k] always
				// describe the same ad.
				if(isTextureLoaded){
					Sprite s = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.zero);
					leftAdSprite.Add(s);
					// The trimmed entry text is stored, not the image URL.
					leftAdUrl.Add(data[i*2-2].Trim());
				}
			}
			yield return new WaitForSeconds (0.5f);
		}

		// isLeftLoaded becomes true only when at least one sprite was made.
		if (leftAdSprite.Count > 0) {
			isLeftLoaded = true;
		}

	}


	/// <summary>
	/// Static, so shared across instances; OnDestroy sets it to null, dropping every subscriber.
	/// </summary>
	public static UnityAction OndownLoad;
	public static bool isMoreGamesLoaded;
	/// <summary>
	/// Set to 5 when iconSprite reached five sprites, otherwise to 0.
	/// </summary>
	public static int moreGameCount;

	public void OnDestroy(){
		OndownLoad = null;
	}

	string pathMoreGames = "http://ads.example/ad/new_more/new_more.php?lang=en&id=162";
	string[] pathMoreGamesText;

	public IEnumerator LoadMoreGames(){
		WWW www = new WWW (pathMoreGames);
		yield return www;
		
		// Trimming first keeps trailing whitespace out of the last piece.
		pathMoreGamesText = www.text.Trim().Split ('*');

		// Texture loading starts only after the list text has arrived.
		StartCoroutine (LoadMoreGamesTexture ());
	}

	private IEnumerator LoadMoreGamesTexture(){
		isMoreGamesLoaded = false;
		textureList = new List<Texture2D>();
		iconSprite = new List<Sprite>();
		downloadPath = new List<string>();

		iconSpriteUsed = new List<Sprite>();
		downloadPathUsed = new List<string>();

		iconAllSpriteUsed = new List<Sprite>();
		downloadAllPathUsed = new List<string>();

		// Only the first icon whose URL ends in "b.jpg" is loaded; later ones hit continue, which
		// also skips the half-second wait.
		bool isGetBig = false;
		// At most eight pairs are read: 21 pieces give 10 pairs, capped to 8.
		for (int i = 0; i < Mathf.Min(pathMoreGamesText.Length/2,8); i++) {

			string iconUrl = pathMoreGamesText[i*2];
			string marketUrl = pathMoreGamesText[i*2+1];
			// The first time a link appears, its icon is loaded; repeats take the else branch and
			// reuse the sprite made then.
			if(!downloadPath.Contains(marketUrl) && !downloadPathUsed.Contains(marketUrl) ){
				if(iconUrl.EndsWith("b.jpg")){
					if(isGetBig){
						continue;
					}
					isGetBig = true;
				}
				Texture2D texture = null;

				string cacheName = marketUrl.Split('=')[1];
				bool canCache = IsPlainFileName(cacheName);
				WWW localLoad = null;
				if(canCache){
					localLoad = new WWW("file:///"+Application.persistentDataPath + cacheName+".jpg");
					yield return localLoad;
				}
				
				bool isTextureLoaded = true;
				if(localLoad != null && localLoad.error == null){
					texture = localLoad.texture;
					// textureList holds every loaded texture, so the sprite below is built from
					// its last element.
					textureList.Add(texture);
				}else{
					
					WWW download = new WWW(iconUrl);
					yield return download;
					if(download.error == null){
						textureList.Add(download.texture);
						if(canCache){
							string path = Application.persistentDataPath + cacheName+".jpg";
							byte[] bytes = download.texture.EncodeToJPG();
							File.WriteAllBytes(path,bytes);
						}
					}
					else{
						isTextureLoaded = false;
					}
				}
				
				
				if(isTextureLoaded){
					// Links whose PlayerPrefs value is 0, and the big icon, go to the front lists;
					// other links go to the used lists, which are only drawn on afterwards.
					if(PlayerPrefs.GetInt(marketUrl) == 0 || iconUrl.EndsWith("b.jpg")){
						iconSprite.Add(Sprite.Create(textureList[textureList.Count - 1],new Rect(0,0,textureList[textureList.Count - 1].width,textureList[textureList.Count - 1].height),Vector2.zero));
						downloadPath.Add(marketUrl);
					}else{
						iconSpriteUsed.Add(Sprite.Create(textureList[textureList.Count - 1],new Rect(0,0,textureList[textureList.Count - 1].width,textureList[textureList.Count - 1].height),Vector2.zero));
						downloadPathUsed.Add(marketUrl);
					}
					
				}
				
			}else{
				// A repeat of a marked, non-big link is queued as a last-resort filler.
				if(PlayerPrefs.GetInt(marketUrl) != 0 && !iconUrl.EndsWith("b.jpg")){
					// The icon loaded for this link's first entry.
					int used = downloadPathUsed.IndexOf(marketUrl);
					iconAllSpriteUsed.Add(used >= 0 ? iconSpriteUsed[used] : iconSprite[downloadPath.IndexOf(marketUrl)]);
					downloadAllPathUsed.Add(marketUrl);
				}
				
			}
			yield return new WaitForSeconds (0.5f);
		}

		// Tops iconSprite up to five, first from the used lists, then from repeats, stopping when
		// both are empty; e.g. 3 fresh, 1 used and 2 repeats give 3+1+1 = 5. The body runs at
		// least once, even if five are already present.
		do {
			if(iconSpriteUsed.Count > 0){
				iconSprite.Add(iconSpriteUsed[0]);
				iconSpriteUsed.Remove(iconSpriteUsed[0]);
				downloadPath.Add(downloadPathUsed[0]);
				downloadPathUsed.Remove(downloadPathUsed[0]);
			}else if(iconAllSpriteUsed.Count > 0){
				iconSprite.Add(iconAllSpriteUsed[0]);
				iconAllSpriteUsed.Remove(iconAllSpriteUsed[0]);
				downloadPath.Add(downloadAllPathUsed[0]);
				downloadAllPathUsed.Remove(downloadAllPathUsed[0]);
			}else{
				break;
			}
		} while (iconSprite.Count < 5);

		moreGameCount = 5;
		if (iconSprite.Count >= 5) {
			isMoreGamesLoaded = true;
		}
		moreGameCount = isMoreGamesLoaded ? moreGameCount : 0;

		// Raised whether or not loading reached five icons.
		if (SystemPorting.onOpenMore != null) {
			SystemPorting.onOpenMore ();
		}
	}

	/// <summary>
	/// Empty or null names are rejected too.
	/// </summary>
	private static bool IsPlainFileName(string name){
		return !string.IsNullOrEmpty(name)
			&& name.IndexOfAny(new char[]{'/', '\\'}) < 0
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	/// <summary>
	/// Only used to look up the most recently loaded texture.
	/// </summary>
	private List<Texture2D> textureList;


	public List<Sprite> iconSprite;
	public List<string> downloadPath;

	List<Sprite> iconSpriteUsed;
	List<string> downloadPathUsed;

	List<Sprite> iconAllSpriteUsed;
	List<string> downloadAllPathUsed;
}
