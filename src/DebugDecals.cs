/*
 * Counts, every frame in play mode, the objects tagged "Decal" whose renderer Unity reports as
 * visible to any camera, and shows that count in an on-screen box. Update rebuilds the tag search
 * and the text each frame, and OnGUI only draws the last text Update built.
 */
using UnityEngine;

public class DebugDecals : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        countDecals = 0;
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isPlaying)
        {
            // Reset each frame so the total reflects only what is visible now, not a running sum.
            countDecals = 0;
            arrayOfDecals = GameObject.FindGameObjectsWithTag("Decal");

            foreach (var decal in arrayOfDecals)
            {
                if (decal.GetComponent<Renderer>().isVisible)
                {
                    countDecals += 1;
                }
            }

            logStr = "Decals quantity = " + countDecals;
        }

    }

    bool IsTargetVisible(GameObject go)
    {
        var planes = GeometryUtility.CalculateFrustumPlanes(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>());
        var point = go.transform.position;


        foreach (var plane in planes)
        {
            // A negative distance means the point lies outside that frustum plane; only the pivot
            // position is tested, so a large object whose pivot is off-screen counts as not
            // visible.
            if (plane.GetDistanceToPoint(point) < 0)
                return false;
        }

        return true;
    }

    void OnGUI()
    {
        GUI.Box(new Rect(10, 100, 150f, 30f), logStr);
    }

    string logStr;
    GameObject[] arrayOfDecals;
    int countDecals;
}
