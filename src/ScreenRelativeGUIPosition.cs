/*
 * Keeps an object pinned to a screen anchor, such as a corner, edge midpoint or center. It finds
 * the anchor in pixels, turns it into a world point 10 units in front of objectsCamera, and moves
 * the object along the chosen axes. It places the object in Awake and OnEnable, then again once
 * every 60 frames so it follows screen size changes.
 */
using UnityEngine;

public class ScreenRelativeGUIPosition : MonoBehaviour {
	public enum RelativeTo{TopLeft,TopCenter,TopRight,MiddleLeft,MiddleCenter,MiddleRight,BottomLeft,BottomCenter,BottomRight}
	public enum Units{Percentage,WorldUnits}
	
	public Camera objectsCamera;
	public RelativeTo relativeTo = RelativeTo.MiddleCenter ;
	public Units units;
	/// <summary>
	/// In Percentage mode, a fraction of half the screen; in WorldUnits mode, a distance added in
	/// world space.
	/// </summary>
	public Vector2 objectOffset ;
	public bool updateYPos = true ;
	public bool updateXpos = true ; 

	private Vector3 objectPosition ;
	private Vector2 relativePos ;

	private int updateInterval = 60 ;
	private int updateOnValue ;
	private int currentUpdateValue ;

	void Awake () {
		// Random.Range on ints leaves out the top value, so the phase is 0–58. Objects get
		// different phases, which spreads the work over frames.
		updateOnValue = Random.Range(0, updateInterval-1);
		StoredScreenRelativePos ();
		PositionGUI ();
	}
	
	void OnEnable () {
		StoredScreenRelativePos ();
		PositionGUI ();
	}
	
	void Update () {
		// Counts 0 to 59 and wraps, so the match comes once every 60 frames.
		currentUpdateValue = ( currentUpdateValue + 1 ) % updateInterval ;
		if ( currentUpdateValue == updateOnValue ) {
			StoredScreenRelativePos ();
			PositionGUI ();
		}
	}
	
	void PositionGUI ()	{
		switch (units) {
			case Units.Percentage :
				// Screen.width/2 is integer division: on an 800-pixel screen an x offset of 0.5
				// adds 400 * 0.5 = 200 pixels before conversion.
				objectPosition = objectsCamera.ScreenToWorldPoint( new Vector3( ( relativePos.x + Screen.width/2 * objectOffset.x ), (relativePos.y + Screen.height/2 * objectOffset.y ), 10.0f ) );
				// Each axis line rereads transform.position, so the X update keeps the Y already
				// set, and the object's own z never changes.
				if (updateYPos) transform.position =  new Vector3( transform.position.x, objectPosition.y , transform.position.z ) ;
				if (updateXpos) transform.position =  new Vector3( objectPosition.x , transform.position.y, transform.position.z ) ;
				break;
				
			case Units.WorldUnits :
				// The anchor is converted with no offset; the offset is then added in world units.
				objectPosition = objectsCamera.ScreenToWorldPoint( new Vector3( ( relativePos.x ), ( relativePos.y ), 10.0f ) );
				if (updateYPos) transform.position =  new Vector3( transform.position.x , objectPosition.y + objectOffset.y , transform.position.z ) ;
				if (updateXpos) transform.position =  new Vector3( objectPosition.x + objectOffset.x , transform.position.y , transform.position.z ) ;
				break;
		}
	}

	/// <summary>
	/// Anchor in pixels, with (0,0) at the bottom-left. Middles use integer halves, so a width of
	/// 801 gives 400.
	/// </summary>
	void StoredScreenRelativePos () {	
		switch (relativeTo) {
			case RelativeTo.TopLeft :
				relativePos = new Vector2( 0.0f, Screen.height );
				break;
			case RelativeTo.TopCenter :
				relativePos = new Vector2( Screen.width/2, Screen.height );
				break;
			case RelativeTo.TopRight :
				relativePos = new Vector2( Screen.width, Screen.height );
				break;

			case RelativeTo.MiddleLeft :
				relativePos = new Vector2( 0.0f, Screen.height/2 );
				break;
			case RelativeTo.MiddleCenter :
				relativePos = new Vector2( Screen.width/2, Screen.height/2 );
				break;
			case RelativeTo.MiddleRight :
				relativePos = new Vector2( Screen.width, Screen.height/2 );
				break;

			case RelativeTo.BottomLeft :
				relativePos = new Vector2( 0.0f, 0.0f );
				break;
			case RelativeTo.BottomCenter :
				relativePos = new Vector2( Screen.width/2, 0.0f );
				break;
			case RelativeTo.BottomRight :
				relativePos = new Vector2( Screen.width, 0.0f );
				break;
		}
	}
}
