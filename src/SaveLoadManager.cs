using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.Callbacks;
#endif

using ES2Types;

#if UNITY_EDITOR
[InitializeOnLoadAttribute()]
#endif
public class SaveLoadManager : Singleton<SaveLoadManager>
{
	//Public Variables
	public bool startNewGameSequence;
	[HideInInspector]
	public bool allLoadingIsDone;
	public int playerNumber = 1;
	private string dataFileName = "PlayerData";
	private string fileExtension = ".txt";
	[HideInInspector]
	private int saveFileVersionNumber = 1;

	protected SaveLoadManager() {}
	
	//C# Event Handling
    public delegate void SaveHandler();
    public static event SaveHandler onSave;
    public static event SaveHandler onLoad;
    public static event SaveHandler onDeserialized;
    
    public string CurrentDateFileName()
    {
		//Adds playerNumber to the filename
		return dataFileName + playerNumber.ToString() + fileExtension;
	}

    
    public System.DateTime DateTimeSaved(int playerDateNumber)
    {	
		//Adds playerNumber to the filename
		string fileName = dataFileName + playerDateNumber.ToString() + fileExtension;
		DateTime lastTimeSaved;
		if (ES2.Exists(fileName) && ES2.Exists(fileName + "?tag=DateTimeSaved"))
        {
        	string lasttime = ES2.Load<string>(fileName + "?tag=DateTimeSaved");
			lastTimeSaved = Convert.ToDateTime(lasttime);
		}else{
			//No file
			lastTimeSaved = DateTime.MinValue;
		}
		return lastTimeSaved;
	}
     
    //Save all saveable objects
    public void SaveGame()
    {
		ES2.Save(DateTime.Now.ToString(), CurrentDateFileName() + "?tag=DateTimeSaved");
		ES2.Save(saveFileVersionNumber, CurrentDateFileName() + "?tag=saveFileVersionNumber");
		if(onSave != null)
		{   
			onSave();
		}
		print("<color=green>Saving Done!</color>");
    }
    
    //Load All saved objects
    public void LoadGame()
    {
		if(ES2.Exists(CurrentDateFileName()) && ES2.Exists(CurrentDateFileName() + "?tag=DateTimeSaved"))
        {
			allLoadingIsDone = false;
			print("<color=lime>LOAD</color>");
			if(onLoad != null)
			{
				onLoad();
			}
			string DateTimeSaved = ES2.Load<string>(CurrentDateFileName() + "?tag=DateTimeSaved");
			if(onDeserialized != null)
			{
				onDeserialized();
			}
			
			print("<color=lime>Loading Done!   " + DateTimeSaved + "</color>");
			StartCoroutine(FrameAfterLoadCoroutine());
        }else{
			allLoadingIsDone = true;
        	print("<color=orange>No save file exists! " + CurrentDateFileName() + "</color>");
			if(onDeserialized != null)
			{
				onDeserialized();
			}
		}
    }
    
    public void DeleteGame(int fileToDelete)
    {
		string fileName = dataFileName + fileToDelete + fileExtension;
		print("Delete " + fileName);
    	ES2.Delete(fileName);
    }
    IEnumerator FrameAfterLoadCoroutine(){
    	yield return new WaitForSeconds(1);
		print("<color=lime>first frame after load. allLoadingIsDone</color>");
		allLoadingIsDone = true;
	}
}
