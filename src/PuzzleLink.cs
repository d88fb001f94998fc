/*
 * Counts finished puzzle elements from PuzzleProgress messages of +1 or -1, clamped to
 * 0..PuzzleElements, and sends 1 to every listener's paired method when the count reaches the
 * total; with stayComplete set, completion is latched and saved through ES2.
 */
using UnityEngine;

public class PuzzleLink : MonoBehaviour {

	[HideInInspector]
	public int PuzzleElementsDone = 0;
	public int PuzzleElements = 0;
	public bool stayComplete = false;
	[HideInInspector]
	public bool hasBeenCompleted = false;
	/// <summary>
	/// Parallel to funktionName: listenerObject[i] receives funktionName[i], so funktionName needs
	/// at least as many entries.
	/// </summary>
	public GameObject[] listenerObject;
	public string[] funktionName;
	public string debugLinkName = string.Empty;

	void Save(string saveId){
		ES2.Save(hasBeenCompleted, saveId+"hasBeenCompleted");
	}
	
	void Load(string saveId){
		if(ES2.Exists(saveId+"hasBeenCompleted")){
			hasBeenCompleted = ES2.Load<bool>(saveId+"hasBeenCompleted");
		}
	}

	void PuzzleProgress(int elementStatus){


		// Leaving a full count sends -1 first so listeners undo the completion; with 3 of 3 done,
		// a -1 sends -1 and the count drops to 2. A latched link sends nothing.
		if(PuzzleElementsDone == PuzzleElements && !hasBeenCompleted && elementStatus == -1){
			OutPuzzleProgress(-1);		// Resend message out, if puzzle was previously completed
		}
		PuzzleElementsDone += elementStatus;
		PuzzleElementsDone = Mathf.Clamp(PuzzleElementsDone, 0, PuzzleElements);

		print ("Puzzle Elements Done = <color=magenta>"+PuzzleElementsDone+ " / "+ PuzzleElements + "</color> Link name: <color=cyan>" + debugLinkName + "</color> Message recieved: <color=yellow>"+elementStatus + "</color> Send message: <color=yellow>"+!hasBeenCompleted+"</color>");

		Debug.DrawLine(transform.position, transform.position + new Vector3(0, 100.0f, 0), Color.green, 1.0f, false);

		// Any message that leaves the count at the total, including a +1 clamped at the top, sends
		// 1 again unless stayComplete has latched it.
		if(!hasBeenCompleted && PuzzleElementsDone == PuzzleElements){

			OutPuzzleProgress(1);

			if(stayComplete && !hasBeenCompleted){
				hasBeenCompleted = true;
			}
		}
	}

	void OutPuzzleProgress(int value){
		for(int i = 0; i < listenerObject.Length; i++){
			listenerObject[i].SendMessage(funktionName[i], value);
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "PuzzleLinkGizmo.png", true);
		for(int i = 0; i < listenerObject.Length; i++){
			if(listenerObject[i] != null){
				Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}

	}
}
