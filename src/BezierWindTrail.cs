/*
 * Moves a trail renderer along one of several Bezier curves, one pass at a time, with a random
 * pause of 1 to 3 seconds between passes. Awake collects the curve components from the children of
 * the curve group and records the trail's starting time and width. Update starts the delay
 * coroutine whenever no pass is running. The isActive flag stays set through both the delay and
 * the pass, so only one runs at a time, and each pass clears it when it ends so Update can queue
 * the next.
 */
using UnityEngine;
using System.Collections;

public class BezierWindTrail : MonoBehaviour {

    public Transform trailTransform;

    private TrailRenderer trailRend;

    public Transform bezierCurveGroup;
    private BezierCurve[] bezierCurveScripts;

    public AnimationCurve scaleAnimationCurve;

    private bool isActive;
    private float trailTime;
    private float trailWidth;
    /// <summary>
    /// -1 matches no curve index, so the first pick is never rejected.
    /// </summary>
    private int latestCurveIndex = -1;

    private float windSpeed = 15f;


    private void Awake () {
        bezierCurveGroup.gameObject.SetActive( true );
        bezierCurveScripts = new BezierCurve[bezierCurveGroup.childCount];
        for( int t = 0; t < bezierCurveScripts.Length; t++ ){
            bezierCurveScripts[t] = bezierCurveGroup.GetChild( t ).GetComponent<BezierCurve>();
        }

        trailRend = trailTransform.GetComponent<TrailRenderer>();
        trailTime = trailRend.time;
        trailWidth = trailRend.startWidth;
        // Gives this renderer its own material instance.
        trailRend.material = new Material( trailRend.material );
	}


    private void Update () {
        // start a new random trail
        if ( !isActive ) {
            isActive = true;
            StartCoroutine( WindRestartDelayCoroutine() );
        }
	}


    private IEnumerator WindRestartDelayCoroutine () {
        yield return new WaitForSeconds( Random.Range( 1f, 3f ) );
        StartCoroutine( StartWindTrailCoroutine() );
    }


    private IEnumerator StartWindTrailCoroutine () {
        isActive = true;

        int randomCurveIndex = PickRandomCurveIndex();

        trailRend.time = trailTime;
        float t = 0;
        // Seconds for one pass at windSpeed units per second; a curve 30 units long takes 2
        // seconds.
        float duration = bezierCurveScripts[randomCurveIndex].length / windSpeed;

        while ( t <= 1f ) {
            t += Time.deltaTime / duration;

            trailTransform.position = bezierCurveScripts[randomCurveIndex].GetPointAt( t );

            // Mathf.Lerp clamps the curve value to 0..1, so the width stays between 0 and the
            // recorded width; a curve value of 0.5 with width 2 gives 1.
            trailRend.startWidth = Mathf.Lerp( 0, trailWidth, scaleAnimationCurve.Evaluate( t ) );
            trailRend.endWidth = Mathf.Lerp( 0, trailWidth, scaleAnimationCurve.Evaluate( t ) );

            yield return null;
        }

        // A time of zero drops the trail's points; the next pass restores the recorded time before
        // moving.
        trailRend.time = 0;
        isActive = false;
    }


    private int PickRandomCurveIndex () {
        int index = 0;

        // pick random splines untill a new one is chosen
        for ( int i = 0; i < 10; i++ ) {
            index = Random.Range( 0, bezierCurveScripts.Length );
            // With only one curve every try matches the last index, so after ten tries that same
            // index is returned.
            if ( index != latestCurveIndex ) {
                latestCurveIndex = index;
                break;
            }
        }

        return index;
    }
}
