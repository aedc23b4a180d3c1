/*
 * Syncs the game's chapter progress with a Google Play Games saved game. Loading and saving share
 * one open request and one callback, OnSavedGameOpened, and the isSaving flag, set just before
 * each open, decides whether the snapshot is read or written. A read snapshot is decoded from
 * ASCII JSON in StringToGameData. That method compares the cloud and local lists and either
 * overwrites the local data or uploads it. Sign-in always ends in LoadData, whether or not it
 * succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using flow_api;
using System.Text;
public class PlayGamesScript : MonoBehaviour
{
    private const string SAVE_NAME = "GPGS";
    public static PlayGamesScript Instance { get; private set; }    


    private const string IsFirstTimeGPGS = "IsFirstTimeGPGS";

    

    public event Action<string> DebugMessageEvent;
    public event Action DataSavedLocalEvent;
    bool isCloudDataLoaded;
    bool isSaving;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {   
        // On first launch the flag is created as 1, so Start skips initialisation; only a
        // non-empty cloud read in StringToGameData sets it to 0, after which later Start calls run
        // GPGSInit themselves.
        if(!PlayerPrefs.HasKey(IsFirstTimeGPGS)){ PlayerPrefs.SetInt(IsFirstTimeGPGS, 1); }
        if(PlayerPrefs.GetInt(IsFirstTimeGPGS)==0){GPGSInit();}
    }
    public void GPGSInit()
    {
        // Saved games are enabled here because LoadData and SaveDataToCloud both go through the
        // SavedGame client.
        var config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        SignIn();
    }
    void SignIn()
    {
        // LoadData is called whatever the result; it does nothing itself unless the user is
        // authenticated.
        Social.localUser.Authenticate((bool success) =>
        {
            LoadData();
        });
    }
    
    
    
    
   string GameDataToString()
   {
       return JsonHelper.ToJson(SaveManager.Instance.ChaptersData);
   }
    
   

    /// <summary>
    /// Decides the winner by chapter count first, then by the level count of the last chapter only.
    /// Example: cloud 3 chapters vs local 2 overwrites local; 2 vs 2 with 5 cloud levels vs 4 local
    /// in the last chapter also overwrites local; fully equal counts write nothing and just mark
    /// the cloud as loaded.
    /// </summary>
    void StringToGameData(string cloudData)
    {
        if(DebugMessageEvent!=null){DebugMessageEvent("string to game data");}
        List<LevelsData> localData = SaveManager.Instance.ChaptersData;
        
        // An empty string comes from a zero-length snapshot, meaning no cloud save yet; the
        // first-time flag is left unchanged on this path.
        if(cloudData==string.Empty)
        {
            isCloudDataLoaded=true;
            if(DebugMessageEvent!=null){DebugMessageEvent("cloudData is empty and progress is null");}
            if(localData!=null)
            {
                SaveDataToCloud();
            }
            return;
        }
        else
        {
       
            List<LevelsData> cloudList = JsonHelper.FromJson<LevelsData>(cloudData);
            if(DebugMessageEvent!=null){DebugMessageEvent("cloudList.Count:"+cloudList.Count);}
            // Only a non-empty cloud save clears the first-time flag.
            if(PlayerPrefs.GetInt(IsFirstTimeGPGS)==1){PlayerPrefs.SetInt(IsFirstTimeGPGS, 0);}

            if(localData==null)
            {
                SaveLocal(cloudList);
            }
            else
            {
                if(cloudList.Count > localData.Count)
                    {
                        SaveLocal(cloudList);
                    if(DebugMessageEvent!=null){DebugMessageEvent("cloud data > chapters data");}
                    }

                else if(localData.Count > cloudList.Count)
                {
                    if(DebugMessageEvent!=null){DebugMessageEvent("ChaptersData.Count > cloudList.Count");}
                    SaveDataToCloud();
                }

                else if(cloudList[cloudList.Count-1].LevelsState.Count>localData[localData.Count-1].LevelsState.Count)
                {
                    SaveLocal(cloudList);
                    if(DebugMessageEvent!=null){DebugMessageEvent("cloud levels > local levels");}
                }

                else if(localData[localData.Count-1].LevelsState.Count>cloudList[cloudList.Count-1].LevelsState.Count)
                {
                    SaveDataToCloud();
                    if(DebugMessageEvent!=null){DebugMessageEvent("local levels > cloud levels");}
                }
            }
            
        }
        
        isCloudDataLoaded=true;


    }
    public void LoadData()
    {
        if(Social.localUser.authenticated)
        {
            // isSaving is one shared field read later in OnSavedGameOpened, so the branch taken
            // depends on whichever of LoadData or SaveDataToCloud ran last before the callback
            // arrives.
            isSaving = false;
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, true, ResolveConflict, OnSavedGameOpened);
        }
    }
    
    void LoadLocal()
    {
        
    }
    public void SaveDataToCloud()
    {
        
        if(Social.localUser.authenticated) 
        {

            if(DebugMessageEvent!=null){DebugMessageEvent("user auth for save");}
            isSaving = true;
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, true, ResolveConflict, OnSavedGameOpened);
        
        }
    }

    /// <summary>
    /// Writes the list to the local save file first, then replaces the in-memory data, then
    /// notifies listeners so they can refresh from it.
    /// </summary>
    void SaveLocal(List<LevelsData> cloudList)
    {
        SaveGameSystem.SaveGame(new Saves {ChaptersData = cloudList}, Tags.SAVE_NAME);
        SaveManager.Instance.ChaptersData = cloudList;
        if(DataSavedLocalEvent!=null){DataSavedLocalEvent();}
    }


    

    /// <summary>
    /// Keeps the snapshot with more chapters and falls back to the original on a tie. Example:
    /// original 4 chapters, unmerged 3, keeps the original. If one side has null data, the other
    /// side's metadata is chosen without parsing.
    /// </summary>
    void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        if(DebugMessageEvent!=null){DebugMessageEvent("ResolveConflict");}
        if(originalData==null)
        {
            resolver.ChooseMetadata(unmerged);
            return;
        }
        if (unmergedData == null)
        {
        // No unmerged data, take original
        resolver.ChooseMetadata(original);
        return;
        }

        // Decoded as ASCII to match the encoding SaveGame writes with.
        string originalString = System.Text.Encoding.ASCII.GetString(originalData);
        string unmergedString = System.Text.Encoding.ASCII.GetString(unmergedData);

        List<LevelsData> originalList = JsonHelper.FromJson<LevelsData>(originalString);
        List<LevelsData> unmergedList = JsonHelper.FromJson<LevelsData>(unmergedString);

        if(DebugMessageEvent!=null){DebugMessageEvent("orig:"+originalList.Count+" "+"unmerge:"+unmergedList.Count);}
        

        if(originalList.Count>unmergedList.Count)
        {
            resolver.ChooseMetadata(original);
        }
        else if(unmergedList.Count>originalList.Count)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else
        {
            resolver.ChooseMetadata(original);
        }
       
    }
    
    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            if(DebugMessageEvent!=null){DebugMessageEvent("Success "+isSaving);}
            if(!isSaving)
            {
                LoadGame(game);
            }
            else
            {
                SaveGame(game);
            }
        }
        else
        {
            // A failed load falls back to LoadLocal, whose body is empty; a failed save is only
            // reported.
            if(DebugMessageEvent!=null){DebugMessageEvent("Fail");}
            if(!isSaving)
            {
               LoadLocal();
            }
            
        }
    }

    private void LoadGame(ISavedGameMetadata game)
    {
        if(DebugMessageEvent!=null){DebugMessageEvent("LoadGame");}
        ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnSavedGameDataRead);
    }
    
    private void SaveGame(ISavedGameMetadata game)
    {
        // The whole ChaptersData list is stored as ASCII JSON bytes, and the metadata update is
        // built empty, so only the data changes.
        string stringToSave = GameDataToString();

        byte[] dataToSave = Encoding.ASCII.GetBytes(stringToSave);

        SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder().Build();    

        ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, dataToSave, OnSavedGameDataWritten);
        // This message is sent as soon as the commit is requested, before OnSavedGameDataWritten
        // reports the real status.
        if(DebugMessageEvent!=null){DebugMessageEvent("Data succesfully uploaded to the cloud");}
    }

    private void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] savedData)
    {
        if(DebugMessageEvent!=null){DebugMessageEvent("SavedGameDataRead:"+status);}

        // A failed read is only logged, so StringToGameData is not reached and isCloudDataLoaded
        // keeps its previous value.
        if(status == SavedGameRequestStatus.Success)
        {

            string savedString;

            // A zero-length snapshot becomes the empty string that StringToGameData treats as no
            // cloud save.
            if(savedData.Length==0)
            {
                savedString = String.Empty;
            }
            else
            {
                savedString = System.Text.Encoding.ASCII.GetString(savedData);
            }

            if(DebugMessageEvent!=null)
            {
                string resultLogString;
                if(savedString==String.Empty){resultLogString="empty";}
                else if(savedString==null){resultLogString="null";}
                else{resultLogString=savedString;}


            if(DebugMessageEvent!=null){DebugMessageEvent("savedData.Length ="+savedData.Length+" "+ " cloud string:"+ resultLogString);}
            }

           
            StringToGameData(savedString);

        }
    }

   
    /// <summary>
    /// Only reports the write status.
    /// </summary>
    private void OnSavedGameDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if(DebugMessageEvent!=null){DebugMessageEvent("data written " + status);}
    }
}
