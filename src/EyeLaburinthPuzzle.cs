/*
 * Records which path the player takes through four rows of eye totems, then checks the four
 * choices against correctPuzzlePathInfo and messages either the correct or the incorrect
 * listeners. Each Path method stores a path number for its row and disables that row's path
 * triggers. EvaluatePath lowers a row's totems and disables its evaluate triggers. RestartPuzzle
 * raises all totems, re-enables all triggers and clears the choices. Only puzzleIsDone is saved,
 * and once it is true, restarting and evaluating both do nothing.
 */
using UnityEngine;

public class EyeLaburinthPuzzle : MonoBehaviour {

	//puzzle
	public bool puzzleIsDone;
	/// <summary>
	/// There is one slot per Path method, and each slot is 0 after a restart.
	/// </summary>
	int[] puzzlePathInfo = new int[4];
	public int[] correctPuzzlePathInfo;

	//objects
	public TotemRow[] totemRows;
	/// <summary>
	/// Serializable so that the rows can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class TotemRow {
		public EyeTotem[] totems;
		public Transform[] pathEvaluateTriggers;
		public Transform[] pathTriggers;
	}

	//action
	public Transform[] correctListenerObjects;
	public string[] correctFunktionNames;
	public Transform[] incorrectListenerObjects;
	public string[] incorrectFunktionNames;

	void Save (string saveId) {
		ES2.Save(puzzleIsDone, saveId + "puzzleIsDone");
	}

	void Load (string saveId) {
		if(ES2.Exists(saveId + "puzzleIsDone")) {
			puzzleIsDone = ES2.Load<bool>(saveId + "puzzleIsDone");
		}
	}

	//public
	void Path1 (int pathNumber) {
		PathHitAction(totemRows[0].pathTriggers, 0, pathNumber);
	}
	void Path2 (int pathNumber) {
		PathHitAction(totemRows[1].pathTriggers, 1, pathNumber);
	}
	void Path3 (int pathNumber) {
		PathHitAction(totemRows[2].pathTriggers, 2, pathNumber);
	}
	void Path4 (int pathNumber) {
		PathHitAction(totemRows[3].pathTriggers, 3, pathNumber);
	}
	
	void EvaluatePath (int rowNumber) {
		// rowNumber indexes totemRows directly and must be within its bounds.
		PathEvaluateAction(totemRows[rowNumber].totems, totemRows[rowNumber].pathEvaluateTriggers);
	}

	void RestartPuzzle (int value) {
		// Restart and evaluation act only when the value received is exactly 1.
		if(value == 1) {
			RestartPuzzleAction();
		}
	}

	void EvaluatePuzzle (int value) {
		if(value == 1 && puzzleIsDone == false) {
			EvaluatePuzzleAction();
		}
	}

	//private
	void PathHitAction (Transform[] triggers, int puzzlePathInfoIndex, int puzzlePathInfoValue) {
		// Turning off the row's triggers means later passes through that row send no new choice
		// until a restart.
		puzzlePathInfo[puzzlePathInfoIndex] = puzzlePathInfoValue;
		
		for(int i=0; i < triggers.Length; i++) {
			triggers[i].gameObject.SetActive(false);
		}
	}

	void PathEvaluateAction (EyeTotem[] totems, Transform[] evaluateTriggers) {
		for(int i=0; i < evaluateTriggers.Length; i++) {
			evaluateTriggers[i].gameObject.SetActive(false);
		}
		for(int i=0; i < totems.Length; i++) {
			// UpDown(false) lowers every totem in the row; totems that are already down ignore it.
			totems[i].UpDown(false);
		}
	}

	void RestartPuzzleAction () {
		if(puzzleIsDone == false) {
			for(int i=0; i < totemRows.Length; i++) {
				for(int j=0; j < totemRows[i].totems.Length; j++) {
					totemRows[i].totems[j].UpDown(true);
				}
				for(int j=0; j < totemRows[i].pathTriggers.Length; j++) {
					totemRows[i].pathTriggers[j].gameObject.SetActive(true);
				}
				for(int j=0; j < totemRows[i].pathEvaluateTriggers.Length; j++) {
					totemRows[i].pathEvaluateTriggers[j].gameObject.SetActive(true);
				}
			}
			for(int i=0; i < puzzlePathInfo.Length; i++) {
				puzzlePathInfo[i] = 0;
			}
		}
		else {
			print("puzzle already done!");
		}
	}

	void EvaluatePuzzleAction () {
		
		bool puzzleIsCorrect = true;
		// Entries are compared by index, so correctPuzzlePathInfo needs at least four. With
		// choices {2,1,3,1} against {2,1,3,2}, the loop stops at index 3 as wrong.
		for(int i=0; i < puzzlePathInfo.Length; i++) {
			if(puzzlePathInfo[i] != correctPuzzlePathInfo[i]) {
				puzzleIsCorrect = false;
				break;
			} 
		}

		if(puzzleIsCorrect == false) {
			// A wrong answer leaves puzzleIsDone false, so the puzzle can be restarted and tried
			// again.
			SendMessageToListeners(incorrectListenerObjects, incorrectFunktionNames, -1);
		}
		else {
			//do correct action
			puzzleIsDone = true;
			SendMessageToListeners(correctListenerObjects, correctFunktionNames, 1);
		}
	}

	void SendMessageToListeners (Transform[] listenerObjects, string[] funktionNames, int valueToSend) {
		for(int i=0; i < listenerObjects.Length; i++) {
			// Names are paired with listeners by index, so funktionNames needs at least as many
			// entries as listenerObjects.
			listenerObjects[i].gameObject.SendMessage(funktionNames[i], valueToSend);
		}
	}

	
	//editor
	void OnDrawGizmos () {
		// In the editor, green lines lead to the listeners for a correct answer and red lines to
		// those for a wrong answer.
		if(correctListenerObjects.Length > 0) {
			for(int i=0; i < correctListenerObjects.Length; i++) {
				if(correctListenerObjects[i] != null) {
					Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
					Gizmos.color = Color.green;
					Gizmos.DrawLine(transform.position, correctListenerObjects[i].transform.position);
				}
			}
		}
		for(int i=0; i < incorrectListenerObjects.Length; i++) {
			if(incorrectListenerObjects[i] != null) {
				Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				Gizmos.color = Color.red;
				Gizmos.DrawLine(transform.position, incorrectListenerObjects[i].transform.position);
			}
		}
	}
}
