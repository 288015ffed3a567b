/*
 * Fetches video listings from a backend server over HTTP and keeps each kind of reply in a
 * persistent store, with a two-hour expiry and a dirty flag. It also fetches YouTube metadata,
 * thumbnails and channel avatars for preview loaders. RetrieveData chooses between cached JSON and
 * LoadServerData, which builds a form or URL for each kind, stores the parsed reply in serverData,
 * writes it back to the cache and calls back the IServerHook. GetPreview runs YouTube Data API
 * lookups for each preview type and feeds image URLs into two queues, which a single
 * DownloadQueuedMedia coroutine drains one request at a time. avatarCache holds a null placeholder
 * while a channel's avatar is pending, and avatarWaiting collects the loaders to call when it
 * arrives. Awake must run before any other member is used, since it sets the singleton and
 * allocates the shared collections.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Text.RegularExpressions;


public class VideoController : MonoBehaviour {

   /// <summary>
   /// Set in Awake; if more than one component wakes, the last one replaces the earlier.
   /// </summary>
   public static VideoController s_instance;

   public enum E_SEVER_CATEGORIES {
      LEARN    = 1,
      PLAY     = 2,
      SONGS    = 3,
      HANDMADE = 4,
      FAVORITES = 5
   }

   /// <summary>
   /// Values from ALL upward index uriDirection, cacheJSONS and serverData, so the order here must
   /// match those arrays; UNKNOWN is -1 and has no entry in them.
   /// </summary>
   public enum E_SERVER_COMM {
      UNKNOWN = -1,
      ALL = 0, CHANNEL, PLAYLIST, VIDEO, ADD, SEARCH, UPDATE_USR, VIEWVIDEO, REMOVE
   }

   //YOUTUBE AND SERVER CONSTANTS
   const string YOUTUBE_API_KEY = "YOUR_YOUTUBE_API_KEY";
   /// <summary>
   /// Base of every server request; each kind appends its uriDirection path.
   /// </summary>
   const string HOST = "http://admin.videoserver.example/api/videos";

   /// <summary>
   /// Indexed by E_SERVER_COMM. CHANNEL, PLAYLIST and SEARCH append data[0] after the trailing
   /// slash in LoadServerData.
   /// </summary>
   readonly string[] uriDirection =   {"/allv2", "/channelv2/", "/playlist/", "/video/", "/add", "/searchv2/", "/updateUserInfo", "/viewvideo", "/remove"};
   /// <summary>
   /// These are key prefixes for the stored cache, indexed like uriDirection. The kinds marked "-"
   /// are never stored.
   /// </summary>
   readonly string[] cacheJSONS   = {"cache-json-all-", "cache-json-channel-", "cache-json-playlist-", "cache-json-video-", "cache-json-add-", "cache-json-search-","cache-json-update-","-","-"};
   /// <summary>
   /// Compared with the age of the stored timestamp: an entry saved 1.5 hours ago is used, one
   /// saved 2.5 hours ago is fetched again.
   /// </summary>
   const float CACHE_MAX_HOURS = 2; 


   /// <summary>
   /// Latest JSON per kind, from the cache or the server, indexed by E_SERVER_COMM; Awake sizes it
   /// to the number of enum names, which covers every index from ALL to REMOVE.
   /// </summary>
   JSONObject[]                                        serverData;
   /// <summary>
   /// Maps a channel id to its avatar sprite; a key with a null value means the avatar has been
   /// claimed but has not arrived yet, and key presence alone is what IsAvatarOnQueue tests.
   /// </summary>
   Dictionary<string, Sprite>                          avatarCache;
   /// <summary>
   /// Loaders that asked for an avatar while its placeholder was still null; DownloadQueuedMedia
   /// calls them when that channel's download succeeds.
   /// </summary>
   Dictionary<string, List<IYoutubePreviewLoader> >    avatarWaiting;
   Queue<ThumbQueue>                                   thumbsQueue = new Queue<ThumbQueue>();
   Queue<AvatarQueue>                                  avatarsQueue = new Queue<AvatarQueue>();
   /// <summary>
   /// Guards against starting a second drain coroutine while one is running.
   /// </summary>
   bool                                                downloadingImages = false;
   /// <summary>
   /// Kept so StopDownloadingQueuedMedia can stop the running drain.
   /// </summary>
   Coroutine                                           downloadRoutine;

   /// <summary>
   /// Added to this GameObject in Awake; RequestVideo delegates to it.
   /// </summary>
   YoutubeVideo                                        youtubeVideo;



#region classesUsedInMyClass
   /// <summary>
   /// Pairs an image URI with the loader that gets the resulting sprite.
   /// </summary>
   class ThumbQueue {
      public string           uri;
      public IYoutubePreviewLoader hook;

      public ThumbQueue(string uri, IYoutubePreviewLoader hook) {
         this.uri = uri;
         this.hook = hook;
      }
   }

   /// <summary>
   /// Also carries the channel id, so the downloaded sprite can be stored in avatarCache and sent
   /// to waiting loaders.
   /// </summary>
   class AvatarQueue {
      public string           uri;
      public string           channelId;
      public IYoutubePreviewLoader hook;

      public AvatarQueue(string uri, string channelId, IYoutubePreviewLoader hook) {
         this.uri = uri;
         this.hook = hook;
         this.channelId = channelId;
      }
   }

#endregion

#region Initialize
   public void Awake() {
      s_instance = this;
      youtubeVideo = gameObject.AddComponent<YoutubeVideo>();
      serverData = new JSONObject[Enum.GetNames(typeof(E_SERVER_COMM)).Length];
      avatarCache = new Dictionary<string, Sprite>();
      avatarWaiting = new Dictionary<string,List<IYoutubePreviewLoader>>();
   }

#endregion

#region ServerAndCache
   /// <summary>
   /// Looks up the cache using data[0] as the id, then picks a path by kind. ALL with a fresh cache
   /// answers at once and refreshes in the background. REMOVE and ADD always go to the server. Any
   /// other kind uses the cache on a hit and the server on a miss. The hook gets no callback when
   /// the request fails.
   /// </summary>
   public void RetrieveData (E_SERVER_COMM serverComm, IServerHook hook, string[] data=null)
   {
      // Stays empty when no data is given; only PLAYLIST, CHANNEL and SEARCH compare it with the
      // stored id.
      string dataID = string.Empty;
      if (data != null && data.Length > 0) {
         dataID = data[0];
      }

      JSONObject cacheData = GetCacheData(serverComm, dataID);
      
      // The hook is called with the cached data first. The refresh runs with callForCache false,
      // so its reply arrives through OnServerDataRetrievedForCache instead of a second
      // OnServerDataRetrieved.
      if (cacheData != null && serverComm ==  E_SERVER_COMM.ALL){
         serverData[(int)serverComm] = cacheData;
         if (hook != null) {
            hook.OnServerDataRetrieved();
         }
         StartCoroutine(LoadServerData (serverComm, hook, data, false));
      }

      else if (serverComm == E_SERVER_COMM.REMOVE){
         StartCoroutine(LoadServerData (serverComm, hook, data, true));
      }

      else if (cacheData == null || serverComm == E_SERVER_COMM.ADD) {
         StartCoroutine(LoadServerData (serverComm, hook, data, true));
      }
      else
      {
         serverData[(int)serverComm] = cacheData;
         if (hook != null) {
            hook.OnServerDataRetrieved();
         }
      }
   }


   /// <summary>
   /// Returns whatever RetrieveData or LoadServerData last stored for that kind; null until then,
   /// and never set for REMOVE.
   /// </summary>
   public JSONObject GetData(E_SERVER_COMM serverComm) {
      return serverData[(int)serverComm];
   }

   /// <summary>
   /// Builds the request for the kind, waits for it and, on success, stores and caches the reply
   /// before calling the hook. It escapes the entries of data in place, so the caller's array holds
   /// escaped values afterwards, and those escaped values are what SetCacheData stores as the id.
   /// </summary>
   private IEnumerator LoadServerData (E_SERVER_COMM serverComm, IServerHook hook, string[] data=null, bool callForCache=true) {
      string uri  = HOST + uriDirection[(int)serverComm];
      WWWForm postData = new WWWForm();
      if (data != null) {
         for (int i =0; i < data.Length; i++) {
            data[i] = WWW.EscapeURL(data[i]);
         }
      } 
      string deviceId =  SystemInfo.deviceUniqueIdentifier;
      // In the editor a fixed device id replaces the real one.
      if (Application.isEditor) {
         deviceId = "2";
      }

      // ALL, UPDATE_USR, ADD and REMOVE post a form; SEARCH, CHANNEL, PLAYLIST and the default
      // send a GET with any id in the path. For example, SEARCH with data {"cats"} requests HOST +
      // "/searchv2/cats/" followed by the escaped device id.
      switch (serverComm) {
         case E_SERVER_COMM.ALL: {
            // The editor sends a fixed language value in place of the current language prefix.
            if (Application.isEditor) {
               postData.AddField("lang", "test");
            } else {
               postData.AddField("lang", TextController.GetCurrentLanguagePrefix());
            }
            postData.AddField("device_id", deviceId);
         } break;
         case E_SERVER_COMM.UPDATE_USR:  {
            postData.AddField("lang", TextController.GetCurrentLanguagePrefix());
            postData.AddField("device_id", deviceId);
         } break;
         case E_SERVER_COMM.ADD: {
            // ADD needs at least three entries in data: the YouTube id, the type and the category,
            // in that order.
            postData.AddField("youtube_id", data[0]);
            postData.AddField("type", data[1]);
            postData.AddField("category", data[2]);
            postData.AddField("device_id", deviceId);
            // Marks ALL dirty before the post completes, so the next RetrieveData(ALL) skips the
            // cache and fetches the updated list.
            SetCacheDataDirty(E_SERVER_COMM.ALL);
         } break;
         case E_SERVER_COMM.SEARCH: {
            // A null form makes the request below a GET.
            postData = null;
            // The device id is escaped here because it becomes part of the path.
            uri += data[0] + "/" + WWW.EscapeURL(deviceId);
         } break;
         case E_SERVER_COMM.CHANNEL: {
            postData = null;
            uri += data[0];
         } break;
         case E_SERVER_COMM.PLAYLIST: {
            postData = null;
            uri += data[0];
         } break;
         case E_SERVER_COMM.REMOVE: {
            postData.AddField("youtube_id", data[0]);
            postData.AddField("device_id", deviceId);
         } break;
         // Covers VIDEO and VIEWVIDEO: a plain GET on the base path with nothing appended.
         default: {
            postData = null;
         } break;
      }

      WWW www;
      // A WWW built without a form sends a GET; with a form it sends a POST.
      if (postData == null) {
         www = new WWW(uri);
      } else {
         www = new WWW(uri, postData);
      }
      www.threadPriority = ThreadPriority.Normal;

      Debug.Log("Connecting to server... ");
      yield return www;
      
      // On failure nothing is stored and no hook method is called.
      if(!string.IsNullOrEmpty(www.error))
      {
         Debug.LogError("Server Comm Error: " + serverComm);
         Debug.LogError("Connection failed: " + www.error);   
      } else if (serverComm != E_SERVER_COMM.REMOVE) {
         JSONObject jsonData = new JSONObject (www.text);
         serverData[(int)serverComm] = jsonData; 

         string dataID = string.Empty;
         if (data != null && data.Length > 0) {
            dataID = data[0];
         }
         // Every successful reply is cached under its kind, along with the escaped data[0] as its
         // id.
         SetCacheData(serverComm, jsonData, dataID);

         // callForCache is false only for the background refresh of ALL started in RetrieveData.
         if (callForCache && hook != null) {
            hook.OnServerDataRetrieved();
         } else if (hook != null) {
            hook.OnServerDataRetrievedForCache();
         }
      }
   }

   /// <summary>
   /// Writes four keys made of the kind's prefix plus a suffix; for CHANNEL these are
   /// "cache-json-channel-data", "-daID", "-time" and "-dirt". It saves the timestamp with
   /// DateTime.Now.ToString, in the current culture, and clears the dirty flag.
   /// </summary>
   private void SetCacheData(E_SERVER_COMM serverComm, JSONObject jsonData, string dataID = "")
   {
      string dataKey = cacheJSONS[(int)serverComm] + "data";
      string dataIDKey = cacheJSONS[(int)serverComm] + "daID";
      string dataTimeKey = cacheJSONS[(int)serverComm] + "time";
      string dataIsDirty = cacheJSONS[(int)serverComm] + "dirt";

      Debug.Log("Date saved: " + DateTime.Now.ToString());
      GameController.dataController.SetString (dataKey, jsonData.ToString());
      GameController.dataController.SetString (dataIDKey, dataID);
      GameController.dataController.SetString (dataTimeKey, DateTime.Now.ToString());
      GameController.dataController.SetBool(dataIsDirty, false);

   }

   /// <summary>
   /// Once set, GetCacheData returns null for that kind until SetCacheData saves a new reply.
   /// </summary>
   public void SetCacheDataDirty(E_SERVER_COMM serverComm)
   {
      string dataIsDirty = cacheJSONS[(int)serverComm] + "dirt";
      GameController.dataController.SetBool(dataIsDirty, true);
   }

   /// <summary>
   /// Returns null when the kind is dirty, its timestamp fails to parse or is older than
   /// CACHE_MAX_HOURS, its data is empty, or, for PLAYLIST, CHANNEL and SEARCH, the stored id
   /// differs from dataID. Other kinds ignore dataID.
   /// </summary>
   private JSONObject GetCacheData(E_SERVER_COMM serverComm, string dataID = "")
   {
      string dataKey = cacheJSONS[(int)serverComm] + "data";
      string dataIDKey = cacheJSONS[(int)serverComm] + "daID";
      string dataTimeKey = cacheJSONS[(int)serverComm] + "time";
      string dataIsDirty = cacheJSONS[(int)serverComm] + "dirt";

      // The default of true makes a kind that was never stored count as dirty, so it misses.
      if (GameController.dataController.GetBool(dataIsDirty, true))
         return null;

      DateTime dateCached;
      // The timestamp is parsed from text written by DateTime.Now.ToString, so it parses only if
      // the culture's format reads back.
      if (!DateTime.TryParse(GameController.dataController.GetString (dataTimeKey, "28/01/1990"), out dateCached))
         return null;
      TimeSpan timeSpan = DateTime.Now - dateCached;

      Debug.Log("Date then: " + dateCached.ToString());
      Debug.Log("Date now: " + DateTime.Now.ToString());


      float hoursDifference = (float)timeSpan.TotalHours;
      Debug.Log("Difference in hours: " + hoursDifference);

      if (hoursDifference > CACHE_MAX_HOURS)
         return null;

      string cacheDataID = GameController.dataController.GetString(dataIDKey);
      string dataText = GameController.dataController.GetString(dataKey);

      //if there are no data returns null
      if (string.IsNullOrEmpty(dataText)) {
         return null;
      }
      JSONObject jsonData = new JSONObject (dataText);

      // For example, a cached channel "A" with a request for channel "B" returns null, and the
      // caller fetches "B".
      if (serverComm == E_SERVER_COMM.PLAYLIST || serverComm == E_SERVER_COMM.CHANNEL || serverComm == E_SERVER_COMM.SEARCH) {
         Debug.Log("dataID: " + dataID);
         Debug.Log("daID: " + cacheDataID);
         if (dataID != cacheDataID) {
            return null;
         }
         
      }
      return jsonData;
   }


#endregion

#region Video_Management
   /// <summary>
   /// Starts the view-count post without waiting for it, then returns whatever
   /// YoutubeVideo.RequestVideo gives for the id and quality, which defaults to 360.
   /// </summary>
   public string RequestVideo( string youtubeId, int quality=360) {
      StartCoroutine(SendVideoView(youtubeId));
      return youtubeVideo.RequestVideo(youtubeId,quality);
   }

   /// <summary>
   /// Posts the id to the view endpoint; the result is only logged.
   /// </summary>
   public IEnumerator SendVideoView(string youtubeId) {

      string uri  = HOST + uriDirection[(int)E_SERVER_COMM.VIEWVIDEO];
      WWWForm postData = new WWWForm();
      postData.AddField("id" , youtubeId);
      Debug.Log(uri);
      WWW www = new WWW(uri, postData);
      www.threadPriority = ThreadPriority.Normal;
      
      yield return www;

      if(!string.IsNullOrEmpty(www.error))
      {
         Debug.LogError("Connection failed: " + www.error);
      } else {
         Debug.Log("View increased on video: " + youtubeId);
     }
   }

   /// <summary>
   /// Removes every backslash from the URI, queues it and starts the drain if none is running.
   /// Thumbnails are not cached, so each call downloads again.
   /// </summary>
   public void GetThumbnail(string uri, IYoutubePreviewLoader hook) {

      thumbsQueue.Enqueue(new ThumbQueue(uri.Replace("\\",string.Empty), hook));

      if (!downloadingImages) {
         downloadRoutine = StartCoroutine(DownloadQueuedMedia()); 
      }
   }
#endregion

#region Avatars
   /// <summary>
   /// The key check runs first so that the indexer is never reached for an unknown channel; a
   /// pending placeholder gives false.
   /// </summary>
   public bool IsAvatarDownloaded(string channelId) {

      return IsAvatarOnQueue(channelId) && avatarCache[channelId] != null;
   }

   /// <summary>
   /// True as soon as a placeholder is claimed, whether the avatar is pending, downloaded or
   /// queued.
   /// </summary>
   public bool IsAvatarOnQueue(string channelId) {

      return avatarCache.ContainsKey(channelId);
   }

   /// <summary>
   /// Duplicates are allowed, so a loader added twice is called twice.
   /// </summary>
   public void AddAvatarWaiting(string channelId, IYoutubePreviewLoader ve) {
      if (!avatarWaiting.ContainsKey(channelId)) {
         avatarWaiting.Add(channelId, new List<IYoutubePreviewLoader>{ ve });
      } else {
         avatarWaiting[channelId].Add(ve);
      }
   }

   /// <summary>
   /// Only the first call for a channel queues a download and claims the placeholder. A later call
   /// for the same channel queues nothing, and its hook is not called from here. Either way it
   /// starts the drain if none is running.
   /// </summary>
   public void GetAvatar(string uri, string channelId, IYoutubePreviewLoader hook) {

      if (!avatarCache.ContainsKey(channelId)) {
         avatarsQueue.Enqueue(new AvatarQueue(uri.Replace("\\",string.Empty), channelId, hook));
         avatarCache.Add(channelId, null);
      }

      if (!downloadingImages) {
         downloadRoutine = StartCoroutine(DownloadQueuedMedia());
      }
   }
   /// <summary>
   /// Returns null while the avatar is pending; the indexer throws for a channel that was never
   /// claimed.
   /// </summary>
   public Sprite GetCachedAvatar(string channelId) {
      return avatarCache[channelId];
   }


#endregion
   /// <summary>
   /// Runs as a coroutine the caller must start. Types "video", "channel" and "playlist" each chain
   /// YouTube Data API requests and fill the hook step by step; any other type does nothing. A
   /// failed request logs and stops, so the hook may be left partly filled.
   /// </summary>
   public IEnumerator GetPreview(string youtubeId, string type, IYoutubePreviewLoader hook) {

      string channelId = string.Empty;
      
      switch(type) {
      case "video":
         WWW www = GetYTVideoInfo(youtubeId);
         yield return www;

         if(!string.IsNullOrEmpty(www.error))
         {
            Debug.LogError("Connection failed: " + www.error);
            yield break;
         }

         JSONObject json = new JSONObject(www.text);
         JSONObject items = json.GetField("items");
         // An empty items list means no hook call at all for this video.
         if (items.Count > 0) {
            JSONObject item = items[0];
            // The duration comes as an ISO 8601 string such as "PT4M13S" and is shown as
            // "0:04:13".
            hook.SetTitleAndDuration(item.GetField("snippet").GetField("title").str, YoutubeTimeToString(item.GetField("contentDetails").GetField("duration").str));
            GetThumbnail(GetThumbnailURLFromItem(item), hook);
            channelId =  item.GetField("snippet").GetField("channelId").str;
            if (!IsAvatarOnQueue(channelId)) {
               // The placeholder is reserved before the channel request is awaited, so a parallel
               // preview for the same channel waits instead of issuing its own request. If that
               // request fails or finds no channel, the placeholder is dropped again.
               avatarCache.Add(channelId, null);
               www = GetYTChannelInfo(channelId);
               yield return www;
               
               if(!string.IsNullOrEmpty(www.error))
               {
                  Debug.LogError("Connection failed: " + www.error);
                  avatarCache.Remove(channelId);
                  yield break;
               }
               
               json = new JSONObject(www.text);
               items = json.GetField("items");
               if (items.Count > 0) {
                  item = items[0];
                  avatarsQueue.Enqueue(new AvatarQueue(item.GetField("snippet").GetField("thumbnails").GetField("default").GetField("url").str.Replace("\\",string.Empty), channelId, hook));

                  if (!downloadingImages) {
                     downloadRoutine = StartCoroutine(DownloadQueuedMedia());
                  }
               } else {
                  avatarCache.Remove(channelId);
               }
            } else {
               // The channel is already claimed: the hook gets the sprite now, or waits for it in
               // avatarWaiting.
               FillAvatarFromCache(channelId, hook);
            }
         } 

         break;
      case "channel":
         // One channel request supplies the avatar, the title and the video count; a second
         // request on the uploads playlist supplies the thumbnail.
         channelId = youtubeId;
         www = GetYTChannelInfo(channelId);
         yield return www;
         
         if(!string.IsNullOrEmpty(www.error))
         {
            Debug.LogError("Connection failed: " + www.error);
            yield break;
         }

         json = new JSONObject(www.text);
         items = json.GetField("items");
         if (items.Count > 0) {
            JSONObject channelItem = items[0];
            if (!IsAvatarOnQueue(channelId)) {
               GetAvatar(GetThumbnailURLFromItem(channelItem), channelId, hook);
            } else {
               FillAvatarFromCache(channelId, hook);
            }
            // videoCount is read as the string the API returns.
            hook.SetTitleAndNumberOfVideos(channelItem.GetField("snippet").GetField("title").str, channelItem.GetField("statistics").GetField("videoCount").str);
            string uploadsId = channelItem.GetField("contentDetails").GetField("relatedPlaylists").GetField("uploads").str;
            www = GetYTPlaylistInfo(uploadsId);
            yield return www;

            if(!string.IsNullOrEmpty(www.error))
            {
               Debug.LogError("Connection failed: " + www.error);
            } else {
               json = new JSONObject(www.text);
               items = json.GetField("items");
               if (items.Count > 0) {
                  // The thumbnail comes from the uploads playlist's item, not from the channel.
                  GetThumbnail(GetThumbnailURLFromItem(items[0]), hook);
               }
            }
         }

         break;
      case "playlist":

         string plId = youtubeId;

         www = GetYTPlaylistInfo(plId);
         yield return www;

         if(!string.IsNullOrEmpty(www.error))
         {
            Debug.LogError("Connection failed: " + www.error);
            yield break;
         }

         json = new JSONObject(www.text);
         items = json.GetField("items");
         if (items.Count > 0) {
            JSONObject plItem = items[0];
            // itemCount is numeric in the reply, so ToString gives its JSON text rather than .str.
            hook.SetTitleAndNumberOfVideos(plItem.GetField("snippet").GetField("title").str, plItem.GetField("contentDetails").GetField("itemCount").ToString());
            GetThumbnail(GetThumbnailURLFromItem(plItem), hook);
            channelId =  plItem.GetField("snippet").GetField("channelId").str;
            www = GetYTChannelInfo(channelId);

            // The placeholder is checked only after the channel reply arrives, so concurrent
            // previews of one channel may each send this request; the first to resume claims the
            // avatar and the others wait on it.
            yield return www;
            
            if (!IsAvatarOnQueue(channelId)) {
               avatarCache.Add(channelId, null);
               if(!string.IsNullOrEmpty(www.error))
               {
                  Debug.LogError("Connection failed: " + www.error);
                  avatarCache.Remove(channelId);
               } else {
                  json = new JSONObject(www.text);
                  items = json.GetField("items");
                  if (items.Count > 0) {
                     JSONObject item = items[0];
                     Debug.Log("info: " + item);
                     
                     avatarsQueue.Enqueue(new AvatarQueue(item.GetField("snippet").GetField("thumbnails").GetField("default").GetField("url").str.Replace("\\",string.Empty), channelId, hook));
                     
                     if (!downloadingImages) {
                        downloadRoutine = StartCoroutine(DownloadQueuedMedia());
                     }
                  } else {
                     avatarCache.Remove(channelId);
                  }
               }
            } else {
               FillAvatarFromCache(channelId, hook);
            }
         } 

         break;
      }
   }


   /// <summary>
   /// Converts an ISO 8601 duration starting with "PT" into H:MM:SS, with hours unpadded; any other
   /// input gives an empty string. Traces: "PT4M13S" gives "0:04:13", "PT45S" gives "0:00:45",
   /// "PT1H5S" gives "1:00:05", and "PT1H2M" gives "1:02:00".
   /// </summary>
   public static string YoutubeTimeToString(string youtubeTime) {

      string timeStr = string.Empty;

      if (youtubeTime.StartsWith("PT")) {
         string  t = youtubeTime.Substring(2);

         bool isHour    = false;
         bool isMinute  = false;
         bool isSecond  = false;

         // Each match is a run of digits followed by its unit letter, such as "4M" or "13S".
         foreach (Match m in  Regex.Matches(t, "[0-9]+[HMS]")){
            string token = m.Value;


            switch(token.Substring(token.Length-1)) {
            case "H":
               isHour = true;
               for (int i = 0; i < token.Length-1; i++){
                  timeStr += token[i];
               }
               timeStr += ":" ;
               break;

            case "M":
               isMinute = true;
               // Without an hour token, the hour field is written as "0".
               if (!isHour) {
                  timeStr += "0:";
               }
               // A length of 2 means one digit plus the unit, so a leading zero is added: "4M"
               // becomes "04".
               if (token.Length == 2) {
                  timeStr += "0";
               }
               for (int i = 0; i < token.Length-1; i++){
                  timeStr += token[i];
               }
               timeStr += ":" ;
               break;

            case "S":
               isSecond = true;
               // With hours but no minutes, the minutes field is written as "00" first.
               if (isHour && !isMinute) {
                  timeStr += "00:";
               }
               if (!isHour && !isMinute ) {
                  timeStr +="0:00:";
               }
               if (token.Length == 2) {
                  timeStr += "0";
               }
               for (int i = 0; i < token.Length-1; i++){
                  timeStr += token[i];
               }
               break;
            }
         }
         // With no seconds token, "00" closes the trailing ":" left by the hour or minute part,
         // after the minutes that an hour alone lacks.
         if (!isSecond) {
            if (isHour && !isMinute) {
               timeStr += "00:";
            }
            timeStr += "00";
         }
      }

      return timeStr;
   }

   /// <summary>
   /// Pending items are dropped without any hook call, and a download already in progress is
   /// stopped before its hook is reached.
   /// </summary>
   public void StopDownloadingQueuedMedia() {
      avatarsQueue.Clear();
      thumbsQueue.Clear();
      if (downloadRoutine != null) {
         StopCoroutine(downloadRoutine);
      }
      downloadingImages = false;
   }

   /// <summary>
   /// Each pass prefers thumbnails, so avatars are only downloaded once the thumbnail queue is
   /// empty. The flag is set inside the loop and cleared after both queues are drained, or when
   /// StopDownloadingQueuedMedia stops the loop.
   /// </summary>
   private IEnumerator DownloadQueuedMedia() {
      
      // Both queues are checked again on every pass, so items queued during a download are handled
      // by the same routine.
      while(thumbsQueue.Count > 0 || avatarsQueue.Count > 0) {
         downloadingImages = true;
         WWW www;
         if (thumbsQueue.Count > 0) {
            ThumbQueue thumb = thumbsQueue.Dequeue();
            
            www = new WWW(thumb.uri);
            yield return www;
            
            if(!string.IsNullOrEmpty(www.error)) {
               if (thumb != null && thumb.hook != null) {
                  thumb.hook.OnThumbnailDownload(null);
               }
            } else {
               // The sprite covers the whole texture with its pivot at the bottom-left corner.
               Texture2D texture =  www.textureNonReadable;
               Rect rect = new Rect(0,0, texture.width, texture.height);
               if (thumb != null && thumb.hook != null) {
                  thumb.hook.OnThumbnailDownload(Sprite.Create(texture, rect, Vector2.zero));
               }     
            }
         } else if(avatarsQueue.Count > 0) {
            AvatarQueue avatar = avatarsQueue.Dequeue();
            
            www = new WWW(avatar.uri);
            yield return www;
            
            // On failure, the placeholder is dropped so that a later preview of the channel asks
            // again, and waiting loaders get its avatar then. Only the loader that queued it gets null.
            if(!string.IsNullOrEmpty(www.error)) {
               avatarCache.Remove(avatar.channelId);
               if (avatar != null && avatar.hook != null) {
                  avatar.hook.OnAvatarDownload(null);
               }
            } else {
               Texture2D texture =  www.textureNonReadable;
               Rect rect = new Rect(0,0, texture.width, texture.height);
               Sprite sprite = Sprite.Create(texture, rect, Vector2.zero);
               // Replaces the null placeholder, so IsAvatarDownloaded becomes true from here on.
               avatarCache[avatar.channelId] = sprite;

               // Waiting loaders are called before the loader that queued the download.
               if (avatarWaiting.ContainsKey(avatar.channelId)) {
                  foreach(IYoutubePreviewLoader ave in avatarWaiting[avatar.channelId]) {
                     if (ave != null){
                        ave.OnAvatarDownload(sprite);
                     }
                  }
               }
               if (avatar != null && avatar.hook != null) {
                  avatar.hook.OnAvatarDownload(sprite);
               }     
            }
         }
      }
      downloadingImages = false;
   }


   /// <summary>
   /// Prefers the medium size, then high, then maxres, and returns an empty string if none has a
   /// url.
   /// </summary>
   private string GetThumbnailURLFromItem(JSONObject item) {
      string url = string.Empty;
      
      JSONObject thumbnail = item.GetField("snippet").GetField("thumbnails");

      if (thumbnail.HasField("medium") && thumbnail.GetField("medium").HasField("url")) {
         url = thumbnail.GetField("medium").GetField("url").str;
      } else if (thumbnail.HasField("high") && thumbnail.GetField("high").HasField("url")) {
         url = thumbnail.GetField("high").GetField("url").str;
      } else if (thumbnail.HasField("maxres") && thumbnail.GetField("maxres").HasField("url")) {
         url = thumbnail.GetField("maxres").GetField("url").str;
      }
      
      return url;
   }
   
   /// <summary>
   /// The request starts when the WWW is created, and callers yield on it; the id is placed in the
   /// query without escaping.
   /// </summary>
   private WWW GetYTVideoInfo(string videoId) {
      return new WWW("https://www.googleapis.com/youtube/v3/videos?part=snippet,contentDetails&id=" + videoId + "&key=" + YOUTUBE_API_KEY);
   }
   
   private WWW GetYTChannelInfo(string channelId) {
      return new WWW("https://www.googleapis.com/youtube/v3/channels?part=snippet,statistics,contentDetails&id=" + channelId + "&key=" + YOUTUBE_API_KEY);
   }
   private WWW GetYTPlaylistInfo(string plId) {
      return new WWW("https://www.googleapis.com/youtube/v3/playlists?part=snippet,status,contentDetails&id=" + plId  + "&key=" + YOUTUBE_API_KEY);
   }

   /// <summary>
   /// id must already be a key in avatarCache, which callers check with IsAvatarOnQueue. A loaded
   /// sprite is given to the hook at once; a null placeholder registers the hook, even a null one,
   /// in avatarWaiting, and DownloadQueuedMedia skips null entries there.
   /// </summary>
   private void FillAvatarFromCache(string id, IYoutubePreviewLoader hook) {
      Sprite sprite = avatarCache[id];
      if (sprite != null) {
         if (hook != null){
            hook.OnAvatarDownload(sprite);
         }
      } else {
         AddAvatarWaiting(id, hook);
      }
   }
}
