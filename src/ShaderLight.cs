/*
 * Each frame, in the editor too, publishes this object's position, falloff and x scale as global
 * shader values whose names embed the object's name.
 */
using UnityEngine;

[ExecuteInEditMode]

public class ShaderLight : MonoBehaviour {
	
	public float falloff = 5;

	void Update () {
		Vector3 _pos = transform.position;
		Shader.SetGlobalVector("_"+ transform.name +"_pos", _pos);
		Shader.SetGlobalFloat("_"+ transform.name +"_falloff", falloff);
		Shader.SetGlobalFloat("_"+ transform.name +"_radius", transform.localScale.x);
	}

	void OnDrawGizmos () {
		Gizmos.DrawWireSphere(transform.position, transform.localScale.x);
	}

}
