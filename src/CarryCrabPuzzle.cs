/*
 * Records which carried crab finished the puzzle, saves and loads that index through ES2 under a
 * key prefixed by the save id, and after deserialization tells that crab to settle at the off-mesh
 * link's end and keeps the link switched off.
 */
using UnityEngine;

public class CarryCrabPuzzle : MonoBehaviour 
{
	public Transform carryCrabsGroup;
	private Transform[] carryCrabs;
	private int index = 0;
	public OffMeshLink offMeshLink;
	[HideInInspector]
	public int finishedCrabID = -1;

	void Awake()
	{
		// Children are stored in hierarchy order, so finishedCrabID indexes that order; -1 means
		// no crab has finished.
		carryCrabs = new Transform[carryCrabsGroup.childCount];
		foreach (Transform child in carryCrabsGroup.transform)
		{
			carryCrabs[index] = child;
			index++;
		}
	}

	void Save (string saveId) 
	{	
		ES2.Save(finishedCrabID, saveId + "finishedCrabID");	
	}
	
	void Load (string saveId) 
	{
		if (ES2.Exists(saveId + "finishedCrabID"))
		{
			finishedCrabID = ES2.Load<int>(saveId + "finishedCrabID");	
		}
	}

	void CrabMessage(int value)
	{
		finishedCrabID = value;
		offMeshLink.activated = false;
	}

	void OnDeserialized()
	{
		if (finishedCrabID != -1)
		{
			carryCrabs[finishedCrabID].SendMessage("LoadFinished", offMeshLink.endTransform.position);
			offMeshLink.activated = false;
		}
	}
}
