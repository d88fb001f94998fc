using UnityEngine;

/// <summary>
/// Writes vertex colours once in Awake using the mesh's local y as the blend factor.
/// </summary>
public class SetGradientVertexColors : MonoBehaviour{
	// The colors get applied over the vertices from top to bottom.
	
	// The color of the top of the mesh
	public Color topGradienColor;
	// The color of the bottom of the mesh
	public Color bottomGradienColor;
	

	Mesh mesh;


	void Awake (){

	
		// Using .mesh gives this object its own mesh copy, so shared meshes stay unchanged.
		mesh = transform.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
	
		// create new colors array where the colors will be created
		Color[] colors = new Color[vertices.Length];
	
		for(int i = 0; i < vertices.Length; i++){
			// Hand the color to every vertex of the mesh
			colors[i] = Color.Lerp(bottomGradienColor, topGradienColor, vertices[i].y); 
			//									Y position -^
		}
	
		// assign the array of colors to the mesh
		mesh.colors = colors;
		
	}
}
