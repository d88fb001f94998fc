/*
 * Draws a yellow wireframe in the editor when the object is selected, spanning its X and Z scale
 * at zero height.
 */
using UnityEngine;

public class DebugFogOfWarSize : MonoBehaviour {

    void OnDrawGizmosSelected() {

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(this.transform.position, new Vector3(this.transform.localScale.x, 0f, this.transform.localScale.z));
    }
}
